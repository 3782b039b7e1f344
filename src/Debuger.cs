using System;
using UnityEngine;

/// <summary>
/// Switchable front for UnityEngine.Debug. Nothing is logged until EnableLog is set, which
/// GameController does in Start.
/// </summary>
public class Debuger
{
    public static bool EnableLog = false;

    public static void Log(object message)
    {
        if (EnableLog)
            Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        if (EnableLog)
            Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        if (EnableLog)
            Debug.LogError(message);
    }

    public static void LogException(Exception exception)
    {
        if (EnableLog)
            Debug.LogException(exception);
    }
}
