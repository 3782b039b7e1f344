using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Event carrying a long. Unity needs a concrete subclass to serialize a generic UnityEvent.
    /// </summary>
    public class GameLongEvent : UnityEvent<long>
    {
    }
}
