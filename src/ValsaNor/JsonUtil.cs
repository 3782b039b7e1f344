/*
 * Reads typed values from LitJson data leniently, without throwing on missing or mismatched input.
 * Each getter returns 0, false, an empty string or array, or Vector3.zero when data is null, is
 * not an object, lacks the key or holds an unhandled type. Values stored as strings are converted
 * through StringUtil. A few helpers go the other way, turning enum lists, string lists and vectors
 * into JsonData that the matching readers accept.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace ValsaNor
{
    public class JsonUtil
    {
        public static bool ContainKey(JsonData data, string key)
        {
            // Only objects hold keys, so an array or scalar here makes every keyed getter return
            // its default.
            if (data == null || !data.IsObject)
                return false;
            return data.ContainsKey(key);
        }

        public static int ToInt(JsonData data)
        {
            if (data == null)
                return 0;
            // Numbers stored as strings are parsed, so "42" and 42 both work.
            if (data.IsString)
                return StringUtil.ToInt((string)data);
            if (data.IsInt)
                return (int)data;
            return 0;
        }

        public static int ToInt(JsonData data, string key)
        {
            if (ContainKey(data, key))
                return ToInt(data[key]);
            return 0;
        }

        public static T ToEnum<T>(JsonData data, string key)
        {
            int code = ToInt(data, key);
            // A missing key gives code 0, so the enum's zero value comes back.
            return EnumHelper.GetEnumByCode<T>(code);
        }

        public static List<T> ToEnumList<T>(JsonData data, string key)
        {
            List<T> listEnum = new List<T>();
            if (ContainKey(data, key))
            {
                JsonData json = data[key];
                // Expects the value under key to be an array of codes.
                for (int i = 0; i < json.Count; i++)
                {
                    int code = ToInt(json[i]);
                    listEnum.Add(EnumHelper.GetEnumByCode<T>(code));
                }
            }
            return listEnum;
        }

        public static JsonData EnumListToJson<T>(List<T> list)
        {
            // Starts from a parsed empty array, so the result is an array even when list is empty.
            JsonData json = JsonMapper.ToObject("[]");
            for (int i = 0; i < list.Count; i++)
            {
                // Writes each member's GetHashCode, the code EnumHelper.GetEnumByCode matches when
                // reading back.
                json.Add(list[i].GetHashCode());
            }
            return json;
        }

        public static long ToLong(JsonData data)
        {
            if (data == null)
                return 0;
            if (data.IsString)
                return StringUtil.ToLong((string)data);
            if (data.IsInt)
                return (long)data;
            if (data.IsLong)
                return (long)data;
            return 0;
        }

        public static long ToLong(JsonData data, string key)
        {
            if (ContainKey(data, key))
                return ToLong(data[key]);
            return 0;
        }

        public static float ToFloat(JsonData data)
        {
            if (data == null)
                return 0;

            return (float)ToDouble(data);
        }

        public static float ToFloat(JsonData data, string key)
        {
            if (ContainKey(data, key))
                return ToFloat(data[key]);
            return 0f;
        }

        public static double ToDouble(JsonData data)
        {
            if (data == null)
                return 0;
            if (data.IsString)
                return StringUtil.ToDouble((string)data);
            if (data.IsDouble || data.IsInt || data.IsLong)
                return (double)data;
            return 0d;
        }

        public static double ToDouble(JsonData data, string key)
        {
            if (ContainKey(data, key))
                return ToDouble(data[key]);
            return 0d;
        }

        public static bool ToBool(JsonData data)
        {
            if (data == null)
                return false;
            if (data.IsString)
                return StringUtil.ToBool((string)data);
            if (data.IsBoolean)
                return (bool)data;
            return false;
        }

        public static bool ToBool(JsonData data, string key)
        {
            if (ContainKey(data, key))
                return ToBool(data[key]);
            return false;
        }

        public static string ToString(JsonData data, string key)
        {
            // A key that is present but holds a null value also gives an empty string.
            if (ContainKey(data, key) == true && data[key] != null)
                return data[key].ToString();
            return string.Empty;
        }

        public static string[] ToStringArr(JsonData data, string key)
        {
            if (ContainKey(data, key))
            {
                JsonData sub = data[key];
                // Expects an array under key and turns each element into text with ToString.
                string[] arr = new string[sub.Count];
                for (int i = 0; i < sub.Count; i++)
                    arr[i] = sub[i].ToString();
                return arr;
            }
            return new string[0];
        }

        public static List<string> ToStringList(JsonData data, string key)
        {
            List<string> list = new List<string>();
            if (ContainKey(data, key))
            {
                JsonData sub = data[key];
                for (int i = 0; i < sub.Count; i++)
                    list.Add(sub[i].ToString());
            }
            return list;
        }

        public static JsonData StringListToJson(List<string> list)
        {
            JsonData json = JsonMapper.ToObject("[]");
            for (int i = 0; i < list.Count; i++)
                json.Add(list[i]);
            return json;
        }

        /// <summary>
        /// Any missing x, y or z component defaults to 0, so {"x":1} gives (1, 0, 0).
        /// </summary>
        public static Vector3 ToVector3(JsonData data, string key)
        {
            if (ContainKey(data, key))
            {
                JsonData sub = data[key];
                return new Vector3(JsonUtil.ToFloat(sub, "x"), JsonUtil.ToFloat(sub, "y"), JsonUtil.ToFloat(sub, "z"));
            }
            return Vector3.zero;
        }

        public static JsonData Vector3dToJson(Vector3 value)
        {
            JsonData json = JsonMapper.ToObject("{}");
            json["x"] = (double)value.x;
            json["y"] = (double)value.y;
            json["z"] = (double)value.z;
            return json;
        }

        public static DateTime ToDateTime(JsonData data , string key)
        {
            // A missing key passes an empty string to StringUtil.ToDateTime, with DateTime.Now as
            // the second argument.
            return StringUtil.ToDateTime(ToString(data, key), DateTime.Now);
        }
    }
}
