/*
 * Wraps a SmartFox client. Connect gets the server address from URLManager, connects, then logs in
 * with the session user id. Every SmartFox callback runs only while ProcessEvents is being called.
 * A failed connect, login or room join becomes a ConnectError command sent to the response
 * callback; connect, lost-connection and login failures also rebuild the client through Reset.
 * Extension responses go to the same callback as command plus object, and SendMessage wraps
 * outgoing data in a one-element array under MessageLabel.DataArray.
 */
using UnityEngine;
using System.Collections;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Core;
using ValsaNor;

public partial class ServerConnection
{
    public enum ERROR_CODE
    {
        /// <summary>
        /// ConnectFailed is 1, so the later codes run from 2 to 5. loginResult turns these ints
        /// back into names for its log.
        /// </summary>
        ConnectFailed = 1,
        ConnectLost,
        LoginFailed,
        JoinRoomError,
        NoUserId,
    }

    /// <summary>
    /// The only command sent without a room; SendMessage sends every other command to the last
    /// joined room.
    /// </summary>
    public const string CMD_PLAZAROOM="0";
    public const string CMD_SEARCH = "Search";
    public const string CMD_READY = "Ready";
    public const string CMD_PREPARE = "Prepare";
    public const string CMD_LOST = "Lost";
    public const string CMD_QUIT = "Quit";
    public const string KEY_LAST_BATTLE_ROOM = "BattleRoom";

    SmartFox smartFox;
    MessageManager.MessageCallBackDelegate callBack;
    bool connecting = false;
    public string zone = "Garden";
    public string lobbyName = "Lobby";

    public ServerConnection()
    {
        Reset();
    }

    public void Reset()
    {
        // Listeners come off before the old client is killed, so events from it no longer reach
        // these handlers. A failing KillConnection is only logged.
        if (smartFox != null)
        {
            smartFox.RemoveAllEventListeners();
            try
            {
                smartFox.KillConnection();
            }catch(System.Exception e)
            {
                Debuger.LogException(e);
            }
        }
        // The constructor also runs this, so smartFox is set from construction on and every
        // handler is attached again to each new client.
        smartFox = new SmartFox(true);
        smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
        smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnJoinRoom);
        smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnJoinRoomError);
        smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtension);
    }


    /// <summary>
    /// 每次必须调用，SFS中所有回调的调用都是在这个方法中。
    /// </summary>
    public void ProcessEvents()
    {
        smartFox.ProcessEvents();
    }

    public int userId
    {
        get
        {
            // -1 before login, while MySelf is still null.
            return (smartFox.MySelf!=null?smartFox.MySelf.Id:-1);    
        }
    }

    public bool IsConnected
    {
        get
        {
            // Needs an open socket and a logged-in user, so a connected client that has not logged
            // in yet counts as not connected.
            return smartFox.IsConnected && smartFox.MySelf != null;
        }
    }

    public bool IsConnecting
    {
        get
        {
            // Connect sets the flag and only a failure in loginResult clears it; a successful
            // login leaves it true.
            return connecting;
        }
    }

    /// <summary>
    /// 设置响应回调
    /// </summary>
    /// <param name="callBack">CallBack.</param>
    public void SetResponseMessageCallBack(MessageManager.MessageCallBackDelegate callBack)
    {
        this.callBack=callBack;
    }

    /// <summary>
    /// 发送SFS消息。
    /// </summary>
    public void SendMessage(string cmd, Message msg)
    {
        SendMessage(cmd, msg.data);
    }

    public void SendMessage(string cmd, ISFSObject data)
    {
        // While not connected and logged in, the message is dropped with no log and no callback.
        if(!IsConnected)
        {
            return;
        }
        ISFSObject arrObj = new SFSObject();
        ISFSArray arr = new SFSArray();
        arr.AddSFSObject(data);
        arrObj.PutSFSArray(MessageLabel.DataArray, arr);
        Debuger.LogWarning("SFS Extension Send : " + cmd + "  " + arrObj.GetDump()); 
        if(cmd.Equals(CMD_PLAZAROOM))
            smartFox.Send(new ExtensionRequest(cmd, arrObj));
        else
            smartFox.Send(new ExtensionRequest(cmd, arrObj, smartFox.LastJoinedRoom));
    }


    public void Connect()
    {
        connecting = true;

        // If the socket is already open, only the login is sent again.
        if (smartFox.IsConnected)
        {
            Login();
        }
        else
        {
            URLManager.GetInstance().GetSFS((ip, port) =>
            {
                Debuger.Log("connect to " + ip + ":" + port);
                // URLManager passes an empty ip when the config request failed or had no address.
                // This reports ConnectFailed without calling Reset.
                if (ip.Empty())
                {
                    loginResult(false, (int)ERROR_CODE.ConnectFailed);
                }
                else
                {
                    smartFox.Connect(ip, port);
                }
            });
        }
    }

    #region SFS Callbacks
    void OnConnection(BaseEvent evt)
    {
        bool success = (bool)evt.Params["success"];

        if (success)
        {
            Debuger.Log("Connection successful!");
            Login();
        }
        else
        {
            Debuger.LogError("Can't connect to server!");
            loginResult(false,(int)ERROR_CODE.ConnectFailed);

            Reset();
        }
    }

    /// <summary>
    /// 只有反初始化的时候调用。应该直接调用Reset
    /// </summary>
    public void Disconnect()
    {
        smartFox.Disconnect();
    }

    public void OnConnectionLost(BaseEvent evt)
    {
        loginResult(false, (int)ERROR_CODE.ConnectLost);
        Debuger.LogError("Connection lost; reason: " + (string)evt.Params["reason"]);
        Reset();
    }

    /// <summary>
    /// Logs in with the session user id as the name, an empty password and the configured zone,
    /// which is "Garden" unless changed.
    /// </summary>
    void Login()
    {
        smartFox.Send(new LoginRequest(Session.myUserId.ToString(), string.Empty,zone));
    }

    void OnLogin(BaseEvent evt)
    {
        traceParams(evt);
        loginResult(true);
    }

    void OnLoginError(BaseEvent evt)
    {
        traceParams(evt);
        loginResult(false, (int)ERROR_CODE.LoginFailed);
        Reset();
    }

    /// <summary>
    /// Success returns at once, so connecting stays true. On failure the flag is cleared and the
    /// callback gets CommandReceive.ConnectError's hash code as text and an empty object, so a
    /// callback must already be set.
    /// </summary>
    void loginResult(bool success, int errorCode = 0)
    {
        if (success)
            return;
        connecting = false;
        Debuger.LogError(errorCode.GetEnumByCode<ERROR_CODE>());
        callBack(CommandReceive.ConnectError.GetHashCode().ToString(), new SFSObject());
    }

    //S->C 加入房间失败
    void OnJoinRoomError(BaseEvent evt)
    {
        traceParams(evt);
        // Unlike the other failures, a join error leaves the client and connection in place.
        loginResult(false, (int)ERROR_CODE.JoinRoomError);
    }

    void OnExtension(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        ISFSObject response = (ISFSObject)evt.Params["params"];

        Debuger.Log("SFS Extension Recieved : " + cmd + "  " + response.GetDump()); 
        
        // Responses that arrive before SetResponseMessageCallBack are logged and then dropped.
        if (callBack != null)
            callBack(cmd, response);
    }
    #endregion

    public void traceParams(BaseEvent evt)
    {
        Debuger.LogWarning("+++++ " + evt.Type + " +++++");
        // Logs each event parameter as "key : value" between two marker lines.
        foreach (System.Collections.DictionaryEntry entry in evt.Params)
            Debuger.Log(entry.Key + " : " + entry.Value);
        Debuger.LogWarning("-----------------");
    }
}
