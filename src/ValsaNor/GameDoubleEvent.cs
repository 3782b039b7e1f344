using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Event carrying a double. Unity needs a concrete subclass to serialize a generic UnityEvent.
    /// </summary>
    public class GameDoubleEvent : UnityEvent<double>
    {
    }
}
