using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ValsaNor
{
    /// <summary>
    /// Runs a callback once, delay seconds of frame time later. It never runs inside Call: with no
    /// delay it runs in the next scheduler step.
    /// </summary>
    public class DelayCall
    {
        private class DelayCallData
        {
            public UnityAction callBack;
            public float delay;
        }

        /// <summary>
        /// Lives on a hidden game object and counts every pending call down once per frame. It is
        /// destroyed only when the whole scene is torn down, and the pending calls go with it.
        /// </summary>
        private class DelayCallRunner : MonoBehaviour
        {
            void Update()
            {
                Tick(Time.deltaTime);
            }

            void OnDestroy()
            {
                calls.Clear();
            }
        }

        private static List<DelayCallData> calls = new List<DelayCallData>();
        private static DelayCallRunner runner;

        public static void Call(UnityAction callBack, float delay = 0)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("DelayCall");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DelayCallRunner>();
            }
            DelayCallData data = new DelayCallData();
            data.callBack = callBack;
            data.delay = delay;
            calls.Add(data);
        }

        private static void Tick(float deltaTime)
        {
            // A copy, because a callback may schedule another call; that one waits for the next step.
            List<DelayCallData> list = new List<DelayCallData>(calls);
            for (int i = 0; i < list.Count; i++)
            {
                DelayCallData data = list[i];
                data.delay -= deltaTime;
                if (data.delay > 0)
                    continue;
                calls.Remove(data);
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
}
