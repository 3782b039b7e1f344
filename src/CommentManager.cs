/*
 * Caches comments per target player, with each target's comments keyed by their timestamp ticks.
 * After every request it raises Updated with the target id, so listeners can ignore other targets.
 * Each target has its own 60-second fetch throttle, which force bypasses. gotNew is set when a
 * fetch adds a comment on the player's own target and stays set until ClearNew.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using UnityEngine.Events;

public class CommentManager
{
	public GameLongEvent Updated = new GameLongEvent();

	private DictList<long, DictList<long, CommentData>> cache;

	private DictList<long, float> lastRequestTime;

	private const float interval = 60f;

	private bool gotNew;

	private static CommentManager instance;

	public CommentManager()
	{
		cache = new DictList<long, DictList<long, CommentData>>();
		lastRequestTime = new DictList<long, float>();
	}

	public void Request(long targetId, int page, bool force = false)
	{
		// Within 60 seconds of the last fetch for this target, and without force, only the cached
		// comments are announced again.
		if (lastRequestTime.ContainsKey(targetId) && !force)
		{
			if (GameTime.time - lastRequestTime.GetValueByKey(targetId) < interval)
			{
				Updated.Invoke(targetId);
				return;
			}
			lastRequestTime.Set(targetId, GameTime.time);
		}
		else
		{
			// The time is recorded before the response arrives, so a failed fetch still counts
			// towards the interval.
			lastRequestTime.Add(targetId, GameTime.time);
		}
		BuddyRequest.GetComment(targetId, page, BuddyRequest.CommentType.Garden).ResultEvent.AddListener(delegate(bool success, LitJson.JsonData json)
		{
			if (success)
			{
				DictList<long, CommentData> comments = cache.GetValueByKey(targetId);
				if (comments == null)
				{
					comments = new DictList<long, CommentData>();
					cache.Add(targetId, comments);
				}
				LitJson.JsonData jsonData = json["l"];
				for (int i = 0; i < jsonData.Count; i++)
				{
					CommentData commentData = new CommentData(jsonData[i]);
					// Keying by ticks skips comments already held, so pages and repeated fetches
					// merge. Of two comments with identical timestamps, only the first is kept.
					if (!comments.ContainsKey(commentData.time.Ticks))
					{
						comments.Add(commentData.time.Ticks, commentData);
						if (targetId == Session.myUserId)
						{
							gotNew = true;
						}
					}
				}
			}
			// Raised even on failure, so waiting panels redraw from the cache.
			Updated.Invoke(targetId);
		});
	}

	public bool HasNew()
	{
		return gotNew;
	}

	public void ClearNew()
	{
		gotNew = false;
	}

	public List<CommentData> GetDataList(long targetId)
	{
		List<CommentData> list = new List<CommentData>();
		DictList<long, CommentData> comments = cache.GetValueByKey(targetId);
		if (comments != null)
		{
			comments.MergeTo(list);
			// Sorts newest first: the comparer returns -1 when a is the later comment.
			list.Sort((CommentData a, CommentData b) => (a.time > b.time) ? (-1) : ((a.time < b.time) ? 1 : 0));
		}
		return list;
	}

	public static CommentManager GetInstance()
	{
		if (instance == null)
		{
			instance = new CommentManager();
		}
		return instance;
	}

}
