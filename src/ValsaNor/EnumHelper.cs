/*
 * Finds enum members of T by numeric code or by name, and lists all members; a lookup with no
 * match returns default(T).
 */
using System;
using System.Collections.Generic;

namespace ValsaNor
{
    public class EnumHelper
    {
        public static T GetEnumByCode<T>(int code)
        {
            var arr = Enum.GetValues(typeof(T));
            for (int i = 0; i < arr.Length; i++)
            {
                T e = (T)arr.GetValue(i);
                // Compares against GetHashCode, the same value JsonUtil.EnumListToJson writes, so
                // codes written there map back to the same members.
                if (e.GetHashCode() == code)
                    return e;
            }
            // default(T) is the enum's zero value, whether or not a member is defined for it.
            return default(T);
        }

        public static List<T> GetEnumValues<T>()
        {
            var arr = Enum.GetValues(typeof(T));
            var list = new List<T>();
            for (int i = 0; i < arr.Length; i++)
            {
                list.Add((T)arr.GetValue(i));
            }
            return list;
        }

        public static T GetEnumByKey<T>(string key)
        {
            var arr = Enum.GetValues(typeof(T));
            for (int i = 0; i < arr.Length; i++)
            {
                T e = (T)arr.GetValue(i);
                // The name match is exact and case-sensitive.
                if (e.ToString().Equals(key))
                    return e;
            }

            return default(T);
        }

    }
}
