/*
 * Caches each buddy's private messages and limits how often the server is asked for them. Request
 * checks a per-buddy time, fetches the messages, adds those whose timestamps are not yet cached,
 * and marks them read or unread by comparing them with a time stored in PlayerPrefs. It then fires
 * Updated with the buddy id. When any new message was found, it also updates the stored time and
 * fires NewMessageGot. GetDataList returns the cached messages newest first.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using LitJson;

public class PrivateMessageManager
{
    /// <summary>
    /// Buddy id, then the message time in ticks, then the message. Keying by ticks means two
    /// messages with the same timestamp keep only the first.
    /// </summary>
    DictList<long, DictList<long, PrivateMessageData>> cache;
    /// <summary>
    /// The GameTime.time of the last request for each buddy.
    /// </summary>
    DictList<long, float> lastRequestDict;
    float requestInterval = 60.0f; // 最少请求间隔

    static PrivateMessageManager instance;

    public GameLongEvent Updated = new GameLongEvent();
    public GameEvent NewMessageGot = new GameEvent();

    /// <summary>
    /// Shared across all buddies and reset only by ClearNew.
    /// </summary>
    bool gotNew = false;
    public PrivateMessageManager()
    {
        cache = new DictList<long, DictList<long, PrivateMessageData>>();
        lastRequestDict = new DictList<long, float>();
    }

    public void Request(long buddyId,bool forceUpdate = false)
    {
        // A second request within 60 seconds only fires Updated with the cached data. For example,
        // a request at 100 and another at 130 give 30 < 60, so no fetch happens. A request at 170
        // gives 70, so it fetches and records 170.
        if (lastRequestDict.ContainsKey(buddyId) && !forceUpdate)
        {
            if (GameTime.time - lastRequestDict.GetValueByKey(buddyId) < requestInterval)
            {
                Updated.Invoke(buddyId);
                return;
            }
            lastRequestDict.Set(buddyId, GameTime.time);
        }
        else
        {
            lastRequestDict.Add(buddyId, GameTime.time);
        }

        BuddyRequest.GetPrivateMessage(buddyId,0).ResultEvent.AddListener((bool success,JsonData json)=>{
            if(success)
            {
                var privateMessageDict = cache.GetValueByKey(buddyId);
                if (privateMessageDict == null)
                {
                    privateMessageDict = new DictList<long, PrivateMessageData>();
                    cache.Add(buddyId, privateMessageDict);
                }
                // When no time is stored yet, this is now, so the first fetch for a buddy marks
                // every message read.
                DateTime lastMsgTime = GetLastMsgTime(buddyId);
                var list = json["l"];
                for (int i = 0; i < list.Count; i++)
                {
                    var item = new PrivateMessageData(list[i]);
                    if(!privateMessageDict.ContainsKey(item.dateTime.Ticks))
                    {
                        privateMessageDict.Add(item.dateTime.Ticks, item);
                        if (item.dateTime > lastMsgTime)
                        {
                            item.state = PrivateMessageData.State.Normal;
                            gotNew = true;
                        }
                        else
                        {
                            item.state = PrivateMessageData.State.Readed;
                        }
                    }
                }
                
                Updated.Invoke(buddyId);
                if(gotNew)
                {
                    // gotNew stays true until ClearNew is called. Until then, every later
                    // successful fetch for any buddy also stores a new time and fires
                    // NewMessageGot.
                    UpdateLastMsgTime(buddyId);
                    NewMessageGot.Invoke();
                }
            }
        });
    }

    DateTime GetLastMsgTime(long buddyId)
    {
        // The key combines the player's id and the buddy's id, so each account keeps its own read
        // time per buddy.
        string key = "pm_"+Session.myUserId+"_"+buddyId;
        if(PlayerPrefsManager.HasKey(key))
        {
            string timestring = PlayerPrefsManager.GetString(key);
            // DateTime.Now is passed as the default for a stored string that cannot be parsed.
            return StringUtil.ToDateTime(timestring, DateTime.Now);
        }
        return DateTime.Now;
    }

    void UpdateLastMsgTime(long buddyId)
    {
        string key = "pm_"+Session.myUserId+"_"+buddyId;
        PlayerPrefsManager.Set(key, DateTime.Now.ToString());
    }

    /// <summary>
    /// True if any cached message for this buddy is still in the Normal (unread) state; false when
    /// the buddy has no cache.
    /// </summary>
    public bool HasNewMessage(long buddyId)
    {
        var privateMessageDict = cache.GetValueByKey(buddyId);
        if(privateMessageDict != null)
        {
            for (int i = 0; i < privateMessageDict.Count; i++)
            {
                if(privateMessageDict.GetValueByIndex(i).state == PrivateMessageData.State.Normal)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void ClearNew()
    {
        gotNew = false;
    }

    public List<PrivateMessageData> GetDataList(long buddyId)
    {
        var list = new List<PrivateMessageData>();
        if (cache.ContainsKey(buddyId))
            cache.GetValueByKey(buddyId).MergeTo(list);
        // Sorted newest first.
        list.Sort(new System.Comparison<PrivateMessageData>((a, b) =>
        {
            if (a.dateTime > b.dateTime)
                return -1;
            else if (a.dateTime < b.dateTime)
                return 1;
            else
                return 0;
        }));
        return list;
    }

    public static PrivateMessageManager GetInstance()
    {
        if (instance == null)
            instance = new PrivateMessageManager();
        return instance;
    }
}
