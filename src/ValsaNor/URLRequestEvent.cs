using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Carries the result of a URLRequest. Unity needs a concrete subclass to serialize a generic
    /// UnityEvent.
    /// </summary>
    public class URLRequestEvent : UnityEvent<URLRequestResult>
    {
    }
}
