/*
 * A chat row for one private message. Assigning data sets the sender name and the text. A
 * one-second timer started in Awake keeps the elapsed-time label current.
 */
using UnityEngine;
using ValsaNor;
using UnityEngine.UI;

public class PrivateMessageItem : ItemRenderer
{
    public Text sendername;
    public Text content;
    public Text time;

    void Awake()
    {
        // The time label is set only here, by the timer, and not by the data setter, so it keeps
        // updating while the row is alive.
        Timer.Add(this.gameObject,UpdateTime,1f);
    }

    public override object data
    {
        get
        {
            return base.data;
        }

        set
        {
            base.data = value;
            PrivateMessageData privateMessageData = value as PrivateMessageData;
            if (privateMessageData != null)
            {
                // The player's own messages show a localized "Me" label in green instead of their
                // own name.
                if (privateMessageData.senderId == Session.myUserId)
                {
                    sendername.text = "<color=#6fc643ff>" + Language.GetStr("CommentItem", "Me") + "</color>";
                }
                else
                {
                    sendername.text = privateMessageData.senderName;
                }
                content.text = privateMessageData.content;
            }
        }
    }

    void UpdateTime()
    {
         PrivateMessageData privateMessageData = data as PrivateMessageData;
         if(privateMessageData != null)
         {
             time.text = privateMessageData.GetPassedTime();
         }
    }
}
