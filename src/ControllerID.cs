/// Command send numbers!
public enum CommandSend
{
    /// <summary>
    /// CommandSend members take implicit values from 0 (KeepAlive) to 14 (LeaveRoom), so inserting
    /// a member in the middle shifts every later number.
    /// </summary>
    KeepAlive,
    JoinRoom,
    CreateRoom,
    SendInfo,
    CreateChest,
    CheckDefaultChest,
    CheckChestRefund,
    GetChestAward,
    GetAllChestData,
    GetRoomData,
    GetCustomRoomData,
    GetRoomFullStatus,
    GetChestExpireStatus,
    MarkAsRobot,
    LeaveRoom,
}

/// Command receive numbers!
public enum CommandReceive
{
    /// <summary>
    /// ConnectError is pinned at 10000 and JoinRoomError restarts at 0, so the rest count up to
    /// CreateRobot = 22 without reaching it.
    /// </summary>
    ConnectError = 10000,
    JoinRoomError = 0,
    JoinRoomSucceed,
    CreateRoomError,
    CreateRoomSucceed,
    ReceiveInfo,
    ActivateDefaultChest,
    CreateChestError,
    CreateChestSucceed,
    ReceiveNewChest,
    ReceiveChestRefund,
    ReceiveChestAward,
    ReceiveAllChestData,
    ReceiveRoomData,
    ReceiveCustomRoomData,
    ReceiveRoomFullStatus,
    OtherEnterRoom,
    OtherExitRoom,
    ReceiveChestExpireStatus,
    ReactivateDefaultChest,
    DeactivateDefaultChest,
    MarkRobotError,
    LeaveRoomSucceed,
    CreateRobot,
}
