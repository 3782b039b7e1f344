using Sfs2X.Core;

public partial class ServerConnection
{
    /// <summary>
    /// The game learns of a joined room from the extension reply JoinRoomSucceed, which carries the
    /// room id and server time, so the SmartFox room event is only logged, like the other results.
    /// </summary>
    void OnJoinRoom(BaseEvent evt)
    {
        traceParams(evt);
    }
}
