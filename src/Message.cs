/*
 * Wraps one SmartFoxServer ISFSObject payload so it can be queued and passed around.
 */
using Sfs2X.Entities.Data;
using UnityEngine;

public class Message
{
    public ISFSObject data;

    //构造方法
    public Message(ISFSObject data)
    {
        this.data = data;
    }
}
