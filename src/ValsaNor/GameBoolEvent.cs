using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Event carrying a bool. Unity needs a concrete subclass to serialize a generic UnityEvent.
    /// </summary>
    public class GameBoolEvent : UnityEvent<bool>
    {
    }
}
