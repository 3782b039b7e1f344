/// <summary>
/// Ten label keys, SenderID 0 through JoinedTime 9, numbered by declaration order.
/// </summary>
public enum InfoLabel
{
    SenderID,
    Message,
    Destination,
    Close,
    Position,
    PlayerDirection,
    NickName,
    Expression,
    SerialNumber,
    JoinedTime
}
