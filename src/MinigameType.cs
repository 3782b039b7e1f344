/// <summary>
/// Five minigame kinds, FindMatch 0 through Punch 4, numbered by declaration order.
/// </summary>
public enum MinigameType
{
    FindMatch,
    FindDifferent,
    FindMissing,
    RememberOrder,
    Punch
}
