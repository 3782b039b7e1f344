/*
 * One private message between two players, read from a JSON object. Parse sets the ids, sender
 * name, text and time, but not state, which is left to the message manager.
 */
using LitJson;
using ValsaNor;
using System;

public class PrivateMessageData
{
    public enum State
    {
        Normal,//未读
        Readed,//已读
    }
    public long receiverId;
    public long senderId;
    public string senderName;
    public string content;
    public State state;
    public DateTime dateTime;

    public PrivateMessageData()
    {

    }

    public PrivateMessageData(JsonData json)
    {
        Parse(json);
    }

    public void Parse(JsonData json)
    {
        receiverId = JsonUtil.ToLong(json, "u");
        senderId = JsonUtil.ToLong(json, "s");
        senderName = JsonUtil.ToString(json, "n");
        content = JsonUtil.ToString(json, "c");
        dateTime = JsonUtil.ToDateTime(json, "t");
    }

    public string GetPassedTime()
    {
        // Formats the seconds between now and the message time using FriendData's elapsed-time
        // text.
        return FriendData.GetTimePassed(GameTime.DateTimeDeleta2Sec(DateTime.Now, dateTime));
    }
}
