/// <summary>
/// Four info kinds, ReceivePublicMessage 0 through ReceiveExpression 3, numbered by declaration
/// order.
/// </summary>
public enum InfoID
{
    ReceivePublicMessage,
    Synchronize,
    Instantiate,
    ReceiveExpression
}
