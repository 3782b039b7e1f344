using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Game event with no argument.
    /// </summary>
    public class GameEvent : UnityEvent
    {
    }
}
