using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ValsaNor
{
    /// <summary>
    /// String parsing and joining. Numbers are read in the invariant culture, and the parsers never
    /// throw: text that does not parse gives 0, false or the fallback.
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// Null, "" and text of only white space all count as empty.
        /// </summary>
        public static bool Empty(string str)
        {
            return string.IsNullOrWhiteSpace(str);
        }

        public static bool Contains(string str, string value)
        {
            return str != null && str.Contains(value);
        }

        /// <summary>
        /// A number with a fraction is cut to its whole part, so "2.5" gives 2.
        /// </summary>
        public static int ToInt(string str)
        {
            int value;
            if (int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return (int)ToDouble(str);
        }

        public static long ToLong(string str)
        {
            long value;
            if (long.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return (long)ToDouble(str);
        }

        /// <summary>
        /// White space around the number is allowed, so " 25 " gives 25.
        /// </summary>
        public static float ToFloat(string str)
        {
            return (float)ToDouble(str);
        }

        public static double ToDouble(string str)
        {
            double value;
            if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return 0d;
        }

        /// <summary>
        /// "1" and "true" (any case) are true; anything else is false.
        /// </summary>
        public static bool ToBool(string str)
        {
            if (str == null)
                return false;
            str = str.Trim();
            return str == "1" || str.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unreadable text gives the current time.
        /// </summary>
        public static DateTime ToDateTime(string str)
        {
            return ToDateTime(str, DateTime.Now);
        }

        /// <summary>
        /// Reads both DateTime.ToString() in the current culture and ToDateTimeString's
        /// "yyyy-MM-dd HH:mm:ss"; anything else gives fallback.
        /// </summary>
        public static DateTime ToDateTime(string str, DateTime fallback)
        {
            DateTime value;
            if (Empty(str))
                return fallback;
            if (DateTime.TryParse(str, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
                return value;
            if (DateTime.TryParse(str, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                return value;
            return fallback;
        }

        /// <summary>
        /// Hex colour in RRGGBBAA form, or RRGGBB for an opaque colour, with or without a leading '#'.
        /// </summary>
        public static Color ToColor(string str)
        {
            str = str == null ? string.Empty : str.Trim().TrimStart('#');
            float[] rgba = { 1f, 1f, 1f, 1f };
            for (int i = 0; i < 4 && i * 2 + 2 <= str.Length; i++)
            {
                int value;
                if (int.TryParse(str.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                    rgba[i] = value / 255f;
            }
            return new Color(rgba[0], rgba[1], rgba[2], rgba[3]);
        }

        /// <summary>
        /// Empty entries are dropped, so "" or null gives an empty array and "a  b" gives {"a","b"}.
        /// </summary>
        public static string[] Split(string str, char separator)
        {
            if (str == null)
                return new string[0];
            return str.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static int[] SplitToInt(string str, char separator)
        {
            string[] parts = Split(str, separator);
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = ToInt(parts[i]);
            return values;
        }

        public static float[] SplitToFloat(string str, char separator)
        {
            string[] parts = Split(str, separator);
            float[] values = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = ToFloat(parts[i]);
            return values;
        }

        /// <summary>
        /// Each entry is an enum code, as in config files ("7,8"), or else an enum name.
        /// </summary>
        public static T[] SplitToEnum<T>(string str, char separator)
        {
            string[] parts = Split(str, separator);
            T[] values = new T[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int code;
                string part = parts[i].Trim();
                if (int.TryParse(part, NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                    values[i] = EnumHelper.GetEnumByCode<T>(code);
                else
                    values[i] = EnumHelper.GetEnumByKey<T>(part);
            }
            return values;
        }

        /// <summary>
        /// The inverse of Split; null entries become empty text.
        /// </summary>
        public static string Join<T>(IEnumerable<T> values, string separator)
        {
            return string.Join(separator, values);
        }

        /// <summary>
        /// Pads with leading zeros, so ("5", 2) gives "05".
        /// </summary>
        public static string FillZero(string str, int length)
        {
            return (str ?? string.Empty).PadLeft(length, '0');
        }

        /// <summary>
        /// Counts each non-ASCII character as 2, like ExtensionString.GetBytes.
        /// </summary>
        public static int GetByteLength(string str)
        {
            if (str == null)
                return 0;
            int length = 0;
            for (int i = 0; i < str.Length; i++)
                length += str[i] > 127 ? 2 : 1;
            return length;
        }
    }
}
