using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Event carrying a string. Unity needs a concrete subclass to serialize a generic UnityEvent.
    /// </summary>
    public class GameStringEvent : UnityEvent<string>
    {
    }
}
