/*
 * Caches the player's incoming friend applications, keyed by applicant id, and raises Updated
 * whenever callers should redraw. Fetches from the server are throttled to one per 60 seconds;
 * inside that window a request only re-raises Updated with the cached data. gotNew records whether
 * a fetch brought an applicant the previous cache lacked, and it stays set until ClearNew.
 */
using System.Collections.Generic;
using ValsaNor;
using LitJson;
using UnityEngine.Events;

public class ApplicantManager
{
	public GameEvent Updated = new GameEvent();

	private DictList<long, FriendData> cache;

	private float lastRequestTime;

	private bool gotNew;

	private static ApplicantManager instance;

	public ApplicantManager()
	{
		cache = new DictList<long, FriendData>();
		// float.MinValue makes the first RequestApplicant always fetch.
		lastRequestTime = float.MinValue;
	}

	public void RequestApplicant()
	{
		if (GameTime.time - lastRequestTime < 60f)
		{
			Updated.Invoke();
		}
		else
		{
			// The timestamp is set before the response arrives, so a failed fetch still blocks
			// retries for 60 seconds and leaves the cache empty.
			lastRequestTime = GameTime.time;
			// Clears before the fetch, so until the response arrives the cache is empty; only an
			// application not held before the fetch sets gotNew.
			DictList<long, FriendData> seen = cache;
			cache = new DictList<long, FriendData>();
			BuddyRequest.GetApplyList().ResultEvent.AddListener(delegate(bool success, JsonData json)
			{
				if (success && JsonUtil.ContainKey(json, "l"))
				{
					JsonData jsonData = json["l"];
					for (int i = 0; i < jsonData.Count; i++)
					{
						FriendData friendData = new FriendData(jsonData[i]);
						// When one response repeats an id, the first entry is kept.
						if (!cache.ContainsKey(friendData.id))
						{
							gotNew |= !seen.ContainsKey(friendData.id);
							cache.Add(friendData.id, friendData);
						}
					}
				}
				Updated.Invoke();
			});
		}
	}

	public bool HasNew()
	{
		return gotNew;
	}

	public void ClearNew()
	{
		gotNew = false;
	}

	public List<FriendData> GetDataList()
	{
		List<FriendData> list = new List<FriendData>();
		cache.MergeTo(list);
		return list;
	}

	public void AcceptAll()
	{
		// Accept is called without removeData so the loop's indices stay valid, and the cache is
		// emptied once afterwards. The requests are sent without waiting for their results.
		for (int i = 0; i < cache.Count; i++)
		{
			Accept(cache.GetValueByIndex(i).id, false);
		}
		cache.Clear();
		Updated.Invoke();
	}

	public void Accept(long id, bool removeData = false)
	{
		BuddyRequest.AgreeBuddy(id).ResultEvent.AddListener(delegate(bool success, JsonData json)
		{
			if (success)
			{
				// Lets the next friend list request go to the server, so the new friend shows up.
				FriendManager.GetInstance().ResetRequestTime();
			}
		});
		if (removeData)
		{
			cache.Remove(id);
			Updated.Invoke();
		}
	}

	/// <summary>
	/// Only removes the applicant from the local cache and notifies listeners; no server request is
	/// sent here.
	/// </summary>
	public void Delete(long id)
	{
		cache.Remove(id);
		Updated.Invoke();
	}

	public static ApplicantManager GetInstance()
	{
		if (instance == null)
		{
			instance = new ApplicantManager();
		}
		return instance;
	}

}
