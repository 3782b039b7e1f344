/*
 * Holds one player entry (id, nickname, like count, robot flag and last-online time) parsed from
 * short JSON keys. It also formats how long ago the player was online as a localized phrase.
 */
using System;
using ValsaNor;
using LitJson;
using UnityEngine;

public class FriendData
{
	public long id;

	public string nick;

	public int like;

	public bool robot;

	public DateTime lastonline;

	public FriendData()
	{
	}

	public FriendData(JsonData json)
	{
		Parse(json);
	}

	public void Parse(JsonData json)
	{
		id = JsonUtil.ToLong(json, "i");
		nick = JsonUtil.ToString(json, "n");
		like = JsonUtil.ToInt(json, "p");
		// Any positive value counts as a robot.
		robot = (JsonUtil.ToInt(json, "r") > 0);
		lastonline = JsonUtil.ToDateTime(json, "t");
	}

	public string GetLastOnline()
	{
		return GetTimePassed(GameTime.DateTimeDeleta2Sec(DateTime.Now, lastonline));
	}

	/// <summary>
	/// Picks seconds, minutes, hours or days by threshold and rounds up: 90 seconds gives 2
	/// minutes, 3599 gives 60 minutes, and 90000 gives 2 days because 90000 / 3600 / 24 is about
	/// 1.04. The number replaces Language.replaceLabel in the localized text.
	/// </summary>
	public static string GetTimePassed(float deltaTime)
	{
		if (deltaTime < 60f)
		{
			return Language.GetStr("ApplicantItem", "SecondsAgo").Replace(Language.replaceLabel, Mathf.CeilToInt(deltaTime).ToString());
		}
		if (deltaTime < 3600f)
		{
			return Language.GetStr("ApplicantItem", "MinutesAgo").Replace(Language.replaceLabel, Mathf.CeilToInt(deltaTime / 60f).ToString());
		}
		if (deltaTime < 86400f)
		{
			return Language.GetStr("ApplicantItem", "HoursAgo").Replace(Language.replaceLabel, Mathf.CeilToInt(deltaTime / 3600f).ToString());
		}
		return Language.GetStr("ApplicantItem", "DaysAgo").Replace(Language.replaceLabel, Mathf.CeilToInt(deltaTime / 3600f / 24f).ToString());
	}
}
