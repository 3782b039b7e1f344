/*
 * Holds one comment parsed from a server JSON object. Every parse marks it Normal (unread), and
 * CommentPanel switches it to Readed when the list is rebuilt.
 */
using System;
using ValsaNor;
using LitJson;

public class CommentData
{
	public enum State
	{
		Normal,
		Readed
	}

	public long senderId;

	public string senderName;

	public string content;

	public DateTime time;

	public State state;

	public CommentData()
	{
	}

	public CommentData(JsonData json)
	{
		Parse(json);
	}

	public void Parse(JsonData json)
	{
		senderId = JsonUtil.ToLong(json, "s");
		senderName = JsonUtil.ToString(json, "n");
		content = JsonUtil.ToString(json, "c");
		time = JsonUtil.ToDateTime(json, "t");
		state = State.Normal;
	}
}
