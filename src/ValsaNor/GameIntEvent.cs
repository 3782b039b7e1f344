using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Event carrying an int. Unity needs a concrete subclass to serialize a generic UnityEvent.
    /// </summary>
    public class GameIntEvent : UnityEvent<int>
    {
    }
}
