/*
 * Provides math and formatting helpers: angle conversion and stepping, clamping, distances, time
 * and percentage text, thousand separators, rounding and random seeds. The time text helpers take
 * their unit labels from Language, so they depend on its table being loaded.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace ValsaNor
{
    public class NumberUtil
    {
        /// <summary>
        /// angle角度转弧度值
        /// </summary>
        public static float angleToRadian(float angle)
        {
            // For example, 90 gives π/2.
            return angle / 180 * Mathf.PI;
        }

        /// <summary>
        /// radian弧度值转角度
        /// </summary>
        public static float radianToAngle(float radian)
        {
            return radian / Mathf.PI * 180;
        }

        /// <summary>
        /// 已知目标点目标和起点求目标弧度值
        /// targetX目标点X轴
        /// targetY目标点Y轴
        /// originX起点X轴
        /// originY起点Y轴
        /// </summary>
        public static float getRadianByATan(float targetX, float targetY, float originX, float originY)
        {
            float deltaX = targetX - originX;
            float deltaY = targetY - originY;
            // Atan2 takes y first and returns radians in [-π, π], so target (0,1) from origin
            // (0,0) gives π/2.
            return Mathf.Atan2(deltaY, deltaX);
        }

        /// <summary>
        /// 强制指定值在某个范围内
        /// </summary>
        public static float forceBetween(float origin, float min, float max)
        {
            // Assumes min <= max, since min is checked first.
            if (origin < min) return min;
            if (origin > max) return max;
            return origin;
        }

        /// <summary>
        /// 强制指定值在某个范围内
        /// </summary>
        public static int forceBetween(int origin, int min, int max)
        {
            if (origin < min) return min;
            if (origin > max) return max;
            return origin;
        }

        /// <summary>
        /// 计算当前origin角度以step的步幅往target方向靠近
        /// </summary>
        public static float getCloseToTargetAngle(float origin, float target, float step)
        {
            // Brings both angles into [-180, 180] so the difference below is at most 360.
            origin = corverAngleBetween(origin, -180, 180);
            target = corverAngleBetween(target, -180, 180);
            float delta = Mathf.Abs(target - origin);
            // Snaps to target when it is within one step, either directly or across the ±180 seam.
            // Example: origin 178, target -179 and step 5 give delta 357 >= 355, so the result is
            // -179.
            if (delta <= step || delta >= 360 - step)
            {
                origin = target;
            }
            else if (target > origin)
            {
                // A gap over 180 means the shorter way wraps around, so the step goes the other
                // way: origin -170 with target 170 moves to -175.
                if (target - origin > 180)
                {
                    origin -= step;
                }
                else
                {
                    origin += step;
                }
            }
            else
            {
                // Mirrors the branch above: origin 170 with target -170 moves to 175. A result
                // outside [-180, 180] is normalized again on the next call.
                if (origin - target > 180)
                {
                    origin += step;
                }
                else
                {
                    origin -= step;
                }
            }
            return origin;
        }

        /// <summary>
        /// 修正执行角度值为一定范围，如最小不小于-180度最大不大于180度
        /// </summary>
        public static float corverAngleBetween(float angle, float min, float max)
        {
            if (angle < min)
            {
                // Shifts by whole turns, so 370 in [-180, 180] becomes 10 and -200 becomes 160.
                // The result lands inside only when max - min is at least 360.
                for (; angle < min; angle += 360) ;
            }
            else if (angle > max)
            {
                for (; angle > max; angle -= 360) ;
            }
            return angle;
        }

        public static float distanceVector2(Vector2 origin, Vector2 target)
        {
            return Vector2.Distance(origin, target);
        }

        public static float distanceVector3(Vector3 origin, Vector3 target, bool ignoreY = false)
        {
            if (ignoreY)
            {
                // Vector3 is a struct, so zeroing y here leaves the caller's vectors unchanged.
                origin.y = target.y = 0;
            }
            return Vector3.Distance(origin, target);
        }

        /// <summary>
        /// 时间转换为"20:30""20:30:20"格式
        /// </summary>
        /// <returns>The time string.</returns>
        public static string GetTimeString(float seconds, bool enableHour = true)
        {
            bool minus = false;
            if (seconds < 0)
            {
                minus = true;
                seconds = -seconds;
            }
            // Example: 3725.9 floors to 3725, giving 1 h, 2 min and 5 s, or "01:02:05". With
            // enableHour false the minutes do not wrap, giving "62:05".
            int t = Mathf.FloorToInt(seconds);
            int h = enableHour ? t / 3600 : 0;
            t = enableHour ? t % 3600 : t;
            int m = t / 60;
            t = t % 60;
            int s = t;
            // Hours of 100 or more print all their digits, since "00" sets only a minimum width.
            string hs = enableHour? h.ToString("00") : string.Empty;
            string ms = m.ToString("00");
            // Prefixing "00" and keeping the last two characters pads seconds to two digits, so 5
            // becomes "05".
            string ss = "00" + s;
            string ts = string.Empty;
            if (enableHour)
                ts = hs + ":" + ms + ":" + ss.Substring(ss.Length - 2, 2);
            else
                ts = ms + ":" + ss.Substring(ss.Length - 2, 2);
            // Negative input keeps the same digits with a leading minus, so -65 with enableHour
            // false gives "-01:05".
            if (minus)
            {
                ts = "-" + ts;
            }
            return ts;
        }

        public static string GetDateTimeString(float seconds)
        {
            // Zero or negative input leaves every part at zero or below, so the result is an empty
            // string. 3661 gives 1 hour, 1 minute and 1 second with localized labels.
            int secs = Mathf.FloorToInt(seconds);
            int day = secs / 86400;
            secs = secs % 86400;
            int hour = secs / 3600;
            secs = secs % 3600;
            int min = secs / 60;
            int sec = secs % 60;
            string res = string.Empty;
            if (day > 0)
            {
                res += day.ToString() + Language.GetStr("Time", "d") + " ";
            }
            if (hour > 0)
            {
                res += hour.ToString() + Language.GetStr("Time", "h") + " ";
            }
            if (min > 0)
            {
                res += min.ToString() + Language.GetStr("Time", "min") + " ";
            }
            if (sec > 0)
            {
                res += StringUtil.FillZero(sec.ToString(), 2) + Language.GetStr("Time", "sec");
            }
            return res;
        }

        public static string GetPercentText(double value, int digits)
        {
            // Math.Round rounds midpoints to even by default. 0.12345 with digits 1 gives "12.3%".
            return Math.Round(value * 100, digits).ToString() + "%";
        }

        public static string AddThousandSplit(long value)
        {
            // N0 groups digits with the current culture's separator, and only commas are replaced,
            // so 1234567 gives "1 234 567" where that separator is a comma.
            return string.Format("{0:N0}", value).Replace(",", " ");
        }

        public static string AddThousandSplit(float value, int acc = 0)
        {
            return string.Format("{0:N" + acc + "}", value).Replace(",", " ");
        }

        public static float Round(float f, int acc)
        {
            // 3.14159 with acc 2 scales to 314.159, rounds to 314 and gives 3.14.
            return Mathf.Round(f * Mathf.Pow(10, acc)) / Mathf.Pow(10, acc);
        }

        /// <summary>
        /// 创建随机数种子
        /// </summary>
        /// <param name="count">要创建的种子数量</param>
        /// <returns></returns>
        public static int[] CreateRandoms(int count)
        {
            List<int> list = new List<int>();
            for (int i = 0; i < count; i++)
            {
                // The integer upper bound is exclusive, so each value is from 0 to 999, and a
                // count of 0 or less gives an empty array.
                list.Add(UnityEngine.Random.Range(0, 1000));
            }
            return list.ToArray();
        }
    }
}
