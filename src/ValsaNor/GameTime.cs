/*
 * Wraps Unity's Time values and adds a clock synced to a time string. SetSyncDateTime records the
 * given DateTime together with realtimeSinceStartup at that moment. Later calls estimate the
 * synced now by adding the real time elapsed since then. DateTimeOffset2Sec and DateTimePassedStr
 * measure against that estimate, so they should follow SetSyncDateTime.
 */
using System;
using UnityEngine;

namespace ValsaNor
{
    public class GameTime
    {
        /// <summary>
        /// 一个unity的time.time
        /// </summary>
        public static float time
        {
            get
            {
                // Returns scaled time, which timeScale changes; realtimeSinceStartup below is not
                // affected by it.
                return UnityEngine.Time.time;
            }
        }

        public static float deltaTime
        {
            get
            {
                return UnityEngine.Time.deltaTime;
            }
        }
        /// <summary>
        /// 固定帧间隔
        /// </summary>
        public static float fixedDeltaTime
        {
            get
            {
                return UnityEngine.Time.fixedDeltaTime;
            }
            set
            {
                UnityEngine.Time.fixedDeltaTime = value;
            }
        }

        public static float realtimeSinceStartup
        {
            get
            {
                return UnityEngine.Time.realtimeSinceStartup;
            }
        }

        public static float timeScale
        {
            get
            {
                return UnityEngine.Time.timeScale;
            }
            set
            {
                UnityEngine.Time.timeScale = value;
            }
        }

        /// <summary>
        /// Before any sync, these hold local time at class load and an offset of 0, so unsynced
        /// calls measure against the local clock.
        /// </summary>
        private static DateTime syncDateTime = DateTime.Now;
        private static float syncTimeOffset;

        public static void SetSyncDateTime(string datetime)
        {
            syncTimeOffset = realtimeSinceStartup;
            // Convert.ToDateTime parses with the current culture and throws on a string it cannot
            // read.
            syncDateTime = Convert.ToDateTime(datetime);
        }

        public static float DateTimeOffset2Sec(string datetimeStr)
        {
            return DateTimeOffset2Sec(Convert.ToDateTime(datetimeStr));
        }

        /// <summary>
        /// Returns the seconds from the estimated synced now until dateTime, negative when dateTime
        /// is past. Example: synced at realtime 100, now 160, and dateTime 90 s after syncDateTime
        /// gives 90 - 60 = 30.
        /// </summary>
        public static float DateTimeOffset2Sec(DateTime dateTime)
        {
            float nowOffset = realtimeSinceStartup - syncTimeOffset;
            return (float)(dateTime - syncDateTime).TotalSeconds - nowOffset;
        }

        public static float DateTimeDeleta2Sec(DateTime endTime, DateTime startTime)
        {
            return (float)(endTime - startTime).TotalSeconds;
        }

        public static string DateTimePassedStr(DateTime dateTime)
        {
            // Negated so that a past dateTime gives positive elapsed seconds. Example: 90061 s
            // gives 1 day, 1 hour and 1 minute, dropping leftover seconds. A future time or
            // anything under 60 s gives the justNow text.
            float offset = - DateTimeOffset2Sec(dateTime);
            int secs = Mathf.FloorToInt(offset);
            int day = secs/86400;
            secs = secs%86400;
            int hour = secs/3600;
            secs = secs%3600;
            int min = secs/60;
            string res = string.Empty;
            if(day > 0)
            {
                res += day.ToString() + Language.GetStr("Time","d") + " ";
            }
            if(hour > 0)
            {
                res += hour.ToString() + Language.GetStr("Time","h") + " ";
            }
            if(min > 0)
            {
                res += min.ToString() + Language.GetStr("Time","min") + " ";
            }
            if(StringUtil.Empty(res))
            {
                res = Language.GetStr("Time","justNow");
            }
            else
            {
                // The unit labels and this suffix come from the Time page of Language, so they
                // follow the current language.
                res += Language.GetStr("Time","ago");
            }
            return res;
        }

        public static DateTime NOW
        {
            get
            {
                // Returns local machine time, not the synced estimate.
                return DateTime.Now;
            }
        }
    }
}
