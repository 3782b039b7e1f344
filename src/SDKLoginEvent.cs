/*
 * Non-generic UnityEvent<bool, string> subclass, a form Unity can serialize.
 */
using UnityEngine.Events;

public class SDKLoginEvent : UnityEvent<bool, string>
{
}
