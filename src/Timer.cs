using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Repeating callbacks bound to a game object. Each one runs every interval seconds of frame time
/// until Remove is called for its owner or the owner is destroyed. Adding the same callback twice
/// makes it run twice per interval.
/// </summary>
public class Timer
{
    private class TimerData
    {
        public GameObject owner;
        public UnityAction callBack;
        public float interval;
        public float elapsed;
        public bool removed;
    }

    /// <summary>
    /// Lives on a hidden game object and advances every timer once per frame. It is destroyed only
    /// when the whole scene is torn down, and the timers go with it.
    /// </summary>
    private class TimerRunner : MonoBehaviour
    {
        void Update()
        {
            Tick(Time.deltaTime);
        }

        void OnDestroy()
        {
            timers.Clear();
        }
    }

    private static List<TimerData> timers = new List<TimerData>();
    private static TimerRunner runner;

    public static void Add(GameObject owner, UnityAction callBack, float interval)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("Timer");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<TimerRunner>();
        }
        TimerData data = new TimerData();
        data.owner = owner;
        data.callBack = callBack;
        data.interval = interval;
        timers.Add(data);
    }

    /// <summary>
    /// Drops every timer bound to owner.
    /// </summary>
    public static void Remove(GameObject owner)
    {
        for (int i = timers.Count - 1; i >= 0; i--)
        {
            if (timers[i].owner == owner)
            {
                timers[i].removed = true;
                timers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A long frame runs a callback at most once; the rest of the time carries over to the next
    /// frames.
    /// </summary>
    private static void Tick(float deltaTime)
    {
        // A copy, because callbacks may add or remove timers.
        List<TimerData> list = new List<TimerData>(timers);
        for (int i = 0; i < list.Count; i++)
        {
            TimerData data = list[i];
            if (data.removed)
                continue;
            if (data.owner == null)
            {
                data.removed = true;
                timers.Remove(data);
                continue;
            }
            data.elapsed += deltaTime;
            if (data.elapsed < data.interval)
                continue;
            data.elapsed -= data.interval;
            try
            {
                data.callBack();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
