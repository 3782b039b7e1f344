/*
 * Connects game code to the SmartFox server connection. Room list, room status, create and join
 * requests go into a queue of at most three, and Update sends them one per frame, attempting to
 * reconnect at most every three seconds while disconnected. Instantiate, move, clothes, chat,
 * chest and leave requests bypass that queue and are sent immediately. Responses arrive through
 * the callback registered in the constructor, have their command code mapped to a CommandReceive
 * value and are broadcast on MessageGot. GetInstance lazily creates one manager on its own game
 * object.
 */
using System;
using System.Collections.Generic;
using ValsaNor;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Events;

public class MessageManager : MonoBehaviour
{
    //消息委托
    public delegate void MessageCallBackDelegate(string cmd, ISFSObject data);
    //消息处理委托
    public delegate void MessageDealDelegate(string cmd, ISFSObject data);

    //消息队列
    private List<Message> msgQueue;
    //转发消息队列
    private List<Message> serverMsgQueue;
    /// <summary>
    /// Minimum number of seconds between connect attempts, compared against GameTime.time in
    /// DeServerMsgQueue.
    /// </summary>
    private float connectInterval = 3f;
    private float lastConnectTime;

    //房间ID
    public int roomId;

    //实例
    private static MessageManager instance;

    //事件
    public MessageEvent MessageGot = new MessageEvent();

    //构造函数
    public MessageManager()
    {
        // The constructor runs when AddComponent creates the component, so Session.connection must
        // already exist when GetInstance is first called.
        this.msgQueue = new List<Message>();
        this.serverMsgQueue = new List<Message>();
        //设置响应消息回调
        Session.connection.SetResponseMessageCallBack(new MessageCallBackDelegate(OnServerMessage));
    }

    //当前房间数据
    public PartyItemData currentItemData
    {
        get
        {
            // Read through PartyController on every access; the chest requests take their room id
            // from it.
            return PartyController.GetInstance().currentItemData;
        }
    }

    //重置
    public void Reset()
    {
        this.msgQueue.Clear();
        this.serverMsgQueue.Clear();
    }

    //发送信息
    private void Send(Message msg)
    {
        //发送请求
        Session.connection.SendMessage(ServerConnection.CMD_PLAZAROOM, msg);
    }

    private void OnServerMessage(string cmd, ISFSObject data)
    {
        // The command arrives as a string, is parsed to an int and is then mapped to the
        // CommandReceive enum before listeners are notified.
        CommandReceive key = EnumHelper.GetEnumByCode<CommandReceive>(StringUtil.ToInt(cmd));
        MessageGot.Invoke(key, new Message(data));
    }

    // 与服务器通讯
    public void DeServerMsgQueue()
    {
        // Each call sends at most one queued message, so a full queue of three drains over three
        // frames once connected.
        if (this.serverMsgQueue.Count  > 0)
        {
            // 消息队列中有需要发送的消息
            ServerConnection connection = Session.connection;
            if (connection.IsConnected)
            {
                Message msg = this.serverMsgQueue[0];
                // The message is removed before sending, so it leaves the queue once handed to the
                // connection.
                this.serverMsgQueue.RemoveAt(0);
                this.Send(msg);
                return;
            }
            // Reconnects only when no attempt is in progress and the interval has passed; for
            // example, after an attempt at time 10.0 the next can happen only after 13.0.
            if (!connection.IsConnecting && GameTime.time - this.lastConnectTime > this.connectInterval)
            {
                this.lastConnectTime = GameTime.time;
                Session.connection.Connect();
            }
        }
    }

    //收到信息
    public void ReceiveMessage(Message msg)
    {
        if (msg == null)
        {
            Debuger.LogError("Receive a null message");
            return;
        }
        this.msgQueue.Add(msg);
    }

    void Update()
    {
        this.DeServerMsgQueue();
    }

    private void EnServerQueue(Message msg)
    {
        // Once three requests are pending, further ones are dropped without any notice to the
        // caller.
        if (serverMsgQueue.Count < 3)
        {
            this.serverMsgQueue.Add(msg);
        }
    }

    //获取房间列表
    public void SendRoomList(int index)
    {
        SFSObject sfsObject = new SFSObject();
        // The enum's hash code is used as the numeric command code written into the message.
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.GetRoomData.GetHashCode());
        sfsObject.PutInt(MessageLabel.Data, index);
        EnServerQueue(new Message(sfsObject));
    }

    //获取我的房间列表
    public void SendMyRoomList(int index)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.GetCustomRoomData.GetHashCode());
        sfsObject.PutInt(MessageLabel.Data, index);
        sfsObject.PutLong(MessageLabel.UserID, Session.myUserId);
        EnServerQueue(new Message(sfsObject));
    }

    //获取房间满员状态
    public void SendRoomFullStatus(List<int> ids)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.GetRoomFullStatus.GetHashCode());
        sfsObject.PutIntArray(MessageLabel.DataArray, ids.ToArray());
        EnServerQueue(new Message(sfsObject));
    }

    //创建房间
    public void SendCreateRoom(string roomName, int duration, int maxPlayer, int value)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutUtfString(MessageLabel.RoomName, roomName);
        sfsObject.PutLong(MessageLabel.UserID, Session.myUserId);
        sfsObject.PutInt(MessageRoomLabel.Duration, duration);
        sfsObject.PutInt(MessageRoomLabel.MaxPlayer, maxPlayer);
        sfsObject.PutInt(MessageLabel.ChestValue, value);
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.CreateRoom.GetHashCode());
        this.EnServerQueue(new Message(sfsObject));
    }

    //加入房间
    public void SendJoinRomm(int roomId)
    {
        ISFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.JoinRoom.GetHashCode());
        sfsObject.PutInt(MessageLabel.DatabaseRoomID, roomId);
        EnServerQueue(new Message(sfsObject));
    }

    //实例化
    public void SendInstantiate(PartyPlayerData playerData, int receiverId)
    {
        int[] clothes = Player.PackClothes(playerData.avatarData);
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.InfoID, InfoID.Instantiate.GetHashCode());
        // Info payload keys are the numeric InfoLabel code converted to a string, not the short
        // MessageLabel strings.
        sfsObject.PutInt(InfoLabel.SenderID.GetHashCode().ToString(), Session.connection.userId);
        //序列化浓缩衣服
        sfsObject.PutIntArray(InfoLabel.Close.GetHashCode().ToString(), clothes);
        //序列化位置
        sfsObject.PutUtfString(InfoLabel.Position.GetHashCode().ToString(), Player.PackVector3(playerData.position));
        //方向
        sfsObject.PutInt(InfoLabel.PlayerDirection.GetHashCode().ToString(), 0);

        sfsObject.PutUtfString(InfoLabel.NickName.GetHashCode().ToString(), Session.myUserData.nick);
        sfsObject.PutUtfString(InfoLabel.SerialNumber.GetHashCode().ToString(), Session.myUserId.ToString());

        sfsObject.PutLong(InfoLabel.JoinedTime.GetHashCode().ToString(), playerData.createTime.Ticks);

        // Wrapped as a SendInfo request addressed to receiverId and sent directly instead of
        // through the queue.
        Send(new Message(WrapInfoRequest(this.roomId, receiverId, sfsObject)));

    }


    //转发移动信息
    public void SendMove(Vector3 position)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.InfoID, InfoID.Synchronize.GetHashCode());
        sfsObject.PutInt(InfoLabel.SenderID.GetHashCode().ToString(), Session.connection.userId);
        //序列化位置
        sfsObject.PutUtfString(InfoLabel.Destination.GetHashCode().ToString(), Player.PackVector3(position));
        // Uses -1 as the target rather than a specific user id, unlike SendInstantiate.
        Send(new Message(WrapInfoRequest(this.roomId, -1, sfsObject)));
    }

    //发送衣服
    public void SendClothes()
    {
        var avatar = ValsaNor.ConfigHelper.GetManager<DressManager>().currentAvatar;
        var clothes = Player.PackClothes(avatar);

        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.InfoID, InfoID.Synchronize.GetHashCode());
        sfsObject.PutInt(InfoLabel.SenderID.GetHashCode().ToString(), Session.connection.userId);
        //序列化浓缩衣服
        sfsObject.PutIntArray(InfoLabel.Close.GetHashCode().ToString(), clothes);
        //发送消息
        Send(new Message(WrapInfoRequest(this.roomId, -1, sfsObject)));
    }

    //聊天消息
    public void SendChat(PartyMessageData msg)
    {
        //如果是表情
        if (msg.content == null)
        {
            // A message with null content is treated as an expression and sends the emoji code
            // instead of text.
            SFSObject sfsObject = new SFSObject();
            sfsObject.PutInt(MessageLabel.InfoID, InfoID.ReceiveExpression.GetHashCode());
            sfsObject.PutInt(InfoLabel.SenderID.GetHashCode().ToString(), Session.connection.userId);
            //序列化表情信息
            sfsObject.PutInt(InfoLabel.Expression.GetHashCode().ToString(), msg.emoj.GetHashCode());
            Send(new Message(WrapInfoRequest(this.roomId, -1, sfsObject)));
            return;
        }
        //如果是文字
        SFSObject textObject = new SFSObject();
        textObject.PutInt(MessageLabel.InfoID, InfoID.ReceivePublicMessage.GetHashCode());
        textObject.PutInt(InfoLabel.SenderID.GetHashCode().ToString(), Session.connection.userId);
        //序列化文字消息
        textObject.PutUtfString(InfoLabel.Message.GetHashCode().ToString(), msg.content);
        this.Send(new Message(WrapInfoRequest(this.roomId, -1, textObject)));
    }

    // 创建宝箱
    public void SendCreateChest(int round, int value, PartyChest.Type type, Vector3 position)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.CreateChest.GetHashCode());
        sfsObject.PutInt(MessageChestLabel.Round, round);
        sfsObject.PutInt(MessageChestLabel.Value, value);
        sfsObject.PutInt(MessageChestLabel.Type, type.GetHashCode());
        // Requires PartyController to hold current room data, as do SendGetAllChest and
        // SendCheckDefaultChest.
        sfsObject.PutInt(MessageLabel.DatabaseRoomID, this.currentItemData.roomId);
        sfsObject.PutLong(MessageLabel.UserID, Session.myUserId);
        sfsObject.PutUtfString(MessageChestLabel.Position, Player.PackVector3(position));
        this.Send(new Message(sfsObject));
    }

    //获取所有保存的宝箱
    public void SendGetAllChest()
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.GetAllChestData.GetHashCode());
        sfsObject.PutInt(MessageLabel.DatabaseRoomID, this.currentItemData.roomId);
        Send(new Message(sfsObject));
    }

    //获取自己的宝箱
    public void SendChestAward(long chestId)
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.GetChestAward.GetHashCode());
        sfsObject.PutLong(MessageChestLabel.ID, chestId);
        this.Send(new Message(sfsObject));
    }

    //如果房间没有宝箱，检查默认宝箱
    public void SendCheckDefaultChest()
    {
        var sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.CheckDefaultChest.GetHashCode());
        sfsObject.PutInt(MessageLabel.DatabaseRoomID, this.currentItemData.roomId);
        this.Send(new Message(sfsObject));
    }

    //如果大厅退款
    public void SendChestRefund(List<int> dbRoomIds)
    {
        // An empty list sends nothing.
        if(dbRoomIds.Count==0)
        {
            return;
        }
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.CheckChestRefund.GetHashCode());
        sfsObject.PutLong(MessageLabel.UserID, Session.myUserId);
        sfsObject.PutIntArray(MessageLabel.DataArray, dbRoomIds.ToArray());
        this.Send(new Message(sfsObject));
    }

    //离开房间
    public void SendLeave()
    {
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.LeaveRoom.GetHashCode());
        sfsObject.PutInt(MessageLabel.RoomID, this.roomId);
        this.Send(new Message(sfsObject));
    }

    //封装信息请求消息
    public static SFSObject WrapInfoRequest(int roomID, int targetUserID, SFSObject parameter)
    {
        // Nests the payload under the Data key of a SendInfo command that also carries the room
        // and target user ids.
        SFSObject sfsObject = new SFSObject();
        sfsObject.PutInt(MessageLabel.CommandID, CommandSend.SendInfo.GetHashCode());
        sfsObject.PutInt(MessageLabel.RoomID, roomID);
        sfsObject.PutInt(MessageLabel.TargetUserID, targetUserID);
        sfsObject.PutSFSObject(MessageLabel.Data, parameter);
        return sfsObject;
    }

    //获取实例
    public static MessageManager GetInstance()
    {
        // Lazily creates the manager on a new game object named MessageManager the first time it
        // is requested.
        if (instance == null)
        {
            instance = new GameObject("MessageManager").AddComponent<MessageManager>();
        }
        return instance;
    }

}

/// <summary>
/// Gives the two-argument UnityEvent a concrete named type for the MessageGot field.
/// </summary>
public class MessageEvent : UnityEvent<CommandReceive, Message>
{
}
