/*
 * Caches the player's friend list by id and raises Updated after every fetch attempt or deletion.
 * The list is fetched at most once per 60 seconds unless ResetRequestTime clears the throttle.
 * Other classes check IsFriend and IsFull against this cache, so their answers depend on the last
 * fetch.
 */
using System.Collections.Generic;
using ValsaNor;
using LitJson;
using UnityEngine.Events;

public class FriendManager
{
	/// <summary>
	/// IsFull compares the cached count against this limit; once it is reached, AttempAddFriend
	/// refuses to send requests.
	/// </summary>
	public static int maxFriends = 25;

	public GameEvent Updated = new GameEvent();

	private DictList<long, FriendData> cache;

	private float lastRequestTime;

	private static FriendManager instance;

	public FriendManager()
	{
		cache = new DictList<long, FriendData>();
		lastRequestTime = float.MinValue;
	}

	public void RequestFriendList()
	{
		if (GameTime.time - lastRequestTime < 60f)
		{
			Updated.Invoke();
			return;
		}
		lastRequestTime = GameTime.time;
		BuddyRequest.GetBuddyList().ResultEvent.AddListener(delegate(bool success, JsonData json)
		{
			if (success)
			{
				JsonData jsonData = json["l"];
				for (int i = 0; i < jsonData.Count; i++)
				{
					FriendData friendData = new FriendData(jsonData[i]);
					// Fetches only add new ids; cached entries are neither replaced nor removed
					// here.
					if (!cache.ContainsKey(friendData.id))
					{
						cache.Add(friendData.id, friendData);
					}
				}
			}
			Updated.Invoke();
		});
	}

	public void ResetRequestTime()
	{
		lastRequestTime = float.MinValue;
	}

	public List<FriendData> GetDataList()
	{
		List<FriendData> list = new List<FriendData>();
		cache.MergeTo(list);
		return list;
	}

	public void Delete(long id)
	{
		// The local entry is removed right away, without waiting for the server's reply.
		BuddyRequest.DeleteBuddy(id);
		cache.Remove(id);
		Updated.Invoke();
	}

	public bool IsFriend(long id)
	{
		return cache.ContainsKey(id);
	}

	public bool IsFull()
	{
		return cache.Count >= maxFriends;
	}

	public static FriendManager GetInstance()
	{
		if (instance == null)
		{
			instance = new FriendManager();
		}
		return instance;
	}

}
