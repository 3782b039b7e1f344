// SmartFox 2X client stand-in: SFSObject / SFSArray data containers and their JSON line encoding.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        void PutInt(string key, int value);
        void PutLong(string key, long value);
        void PutUtfString(string key, string value);
        void PutIntArray(string key, int[] value);
        void PutBoolArray(string key, bool[] value);
        void PutSFSObject(string key, ISFSObject value);
        void PutSFSArray(string key, ISFSArray value);
        int GetInt(string key);
        long GetLong(string key);
        string GetUtfString(string key);
        int[] GetIntArray(string key);
        bool[] GetBoolArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        bool ContainsKey(string key);
        string[] GetKeys();
        int Size();
        string GetDump();
    }

    public interface ISFSArray
    {
        void AddSFSObject(ISFSObject value);
        ISFSObject GetSFSObject(int index);
        int Size();
        int Count { get; }
    }

    /// <summary>Each value keeps a one-letter type tag so Int, Long and Bool survive the wire:
    /// i int, l long, s utf string, I int[], B bool[], o object, a array.</summary>
    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, KeyValuePair<string, object>> data = new Dictionary<string, KeyValuePair<string, object>>();

        public static SFSObject NewInstance() { return new SFSObject(); }

        void Put(string key, string tag, object value) { data[key] = new KeyValuePair<string, object>(tag, value); }
        object Get(string key) { return data.TryGetValue(key, out var v) ? v.Value : null; }

        public void PutInt(string key, int value) { Put(key, "i", value); }
        public void PutLong(string key, long value) { Put(key, "l", value); }
        public void PutUtfString(string key, string value) { Put(key, "s", value); }
        public void PutIntArray(string key, int[] value) { Put(key, "I", value); }
        public void PutBoolArray(string key, bool[] value) { Put(key, "B", value); }
        public void PutSFSObject(string key, ISFSObject value) { Put(key, "o", value); }
        public void PutSFSArray(string key, ISFSArray value) { Put(key, "a", value); }

        public int GetInt(string key) { var v = Get(key); return v == null ? 0 : Convert.ToInt32(v); }
        public long GetLong(string key) { var v = Get(key); return v == null ? 0 : Convert.ToInt64(v); }
        public string GetUtfString(string key) { return (string)Get(key); }
        public int[] GetIntArray(string key) { return (int[])Get(key); }
        public bool[] GetBoolArray(string key) { return (bool[])Get(key); }
        public ISFSObject GetSFSObject(string key) { return (ISFSObject)Get(key); }
        public ISFSArray GetSFSArray(string key) { return (ISFSArray)Get(key); }
        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public string[] GetKeys() { return new List<string>(data.Keys).ToArray(); }
        public int Size() { return data.Count; }

        public string GetDump()
        {
            var sb = new StringBuilder();
            Dump(sb, 0);
            return sb.ToString();
        }

        internal void Dump(StringBuilder sb, int depth)
        {
            string pad = new string(' ', depth * 2);
            foreach (var e in data)
            {
                sb.Append('\n').Append(pad).Append('(').Append(e.Value.Key).Append(") ").Append(e.Key).Append(": ");
                if (e.Value.Value is SFSObject o) o.Dump(sb, depth + 1);
                else if (e.Value.Value is SFSArray a) a.Dump(sb, depth + 1);
                else if (e.Value.Value is Array arr) sb.Append('[').Append(string.Join(", ", ToStrings(arr))).Append(']');
                else sb.Append(e.Value.Value);
            }
        }

        static IEnumerable<string> ToStrings(Array arr) { foreach (var x in arr) yield return Convert.ToString(x); }

        /// <summary>
        /// This tagged JSON form is the wire encoding that only this stub uses. The SmartFox client
        /// serializes SFSObjects in its own binary protocol.
        /// </summary>
        internal JsonObject ToJson()
        {
            var json = new JsonObject();
            foreach (var e in data) json[e.Key] = new JsonArray(e.Value.Key, ValueToJson(e.Value.Key, e.Value.Value));
            return json;
        }

        static JsonNode ValueToJson(string tag, object v)
        {
            switch (tag)
            {
                case "i": return (int)v;
                case "l": return (long)v;
                case "s": return (string)v;
                case "o": return ((SFSObject)v).ToJson();
                case "a": return ((SFSArray)v).ToJson();
                case "I": { var a = new JsonArray(); foreach (int x in (int[])v) a.Add(x); return a; }
                case "B": { var a = new JsonArray(); foreach (bool x in (bool[])v) a.Add(x); return a; }
            }
            throw new NotSupportedException(tag);
        }

        internal static SFSObject FromJson(JsonObject json)
        {
            var o = new SFSObject();
            foreach (var e in json)
            {
                var pair = e.Value.AsArray();
                string tag = (string)pair[0];
                JsonNode v = pair[1];
                switch (tag)
                {
                    case "i": o.PutInt(e.Key, (int)v); break;
                    case "l": o.PutLong(e.Key, (long)v); break;
                    case "s": o.PutUtfString(e.Key, (string)v); break;
                    case "o": o.PutSFSObject(e.Key, FromJson(v.AsObject())); break;
                    case "a": o.PutSFSArray(e.Key, SFSArray.FromJson(v.AsArray())); break;
                    case "I": { var a = v.AsArray(); var r = new int[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = (int)a[i]; o.PutIntArray(e.Key, r); break; }
                    case "B": { var a = v.AsArray(); var r = new bool[a.Count]; for (int i = 0; i < r.Length; i++) r[i] = (bool)a[i]; o.PutBoolArray(e.Key, r); break; }
                    default: throw new NotSupportedException(tag);
                }
            }
            return o;
        }

        public override string ToString() { return GetDump(); }
    }

    /// <summary>An array of SFSObjects (the only element type the game puts in arrays).</summary>
    public class SFSArray : ISFSArray
    {
        readonly List<ISFSObject> items = new List<ISFSObject>();

        public static SFSArray NewInstance() { return new SFSArray(); }

        /// <summary>
        /// Only SFSObjects can be added to this SFSArray. The SmartFox client's SFSArray also holds
        /// ints, strings, arrays and other value types through its own Add methods.
        /// </summary>
        public void AddSFSObject(ISFSObject value) { items.Add(value); }
        public ISFSObject GetSFSObject(int index) { return items[index]; }
        public int Size() { return items.Count; }
        public int Count { get { return items.Count; } }

        internal void Dump(StringBuilder sb, int depth)
        {
            for (int i = 0; i < items.Count; i++)
            {
                sb.Append('\n').Append(new string(' ', depth * 2)).Append("[").Append(i).Append("]");
                ((SFSObject)items[i]).Dump(sb, depth + 1);
            }
        }

        internal JsonArray ToJson()
        {
            var a = new JsonArray();
            foreach (var o in items) a.Add(((SFSObject)o).ToJson());
            return a;
        }

        internal static SFSArray FromJson(JsonArray json)
        {
            var a = new SFSArray();
            foreach (var n in json) a.AddSFSObject(SFSObject.FromJson(n.AsObject()));
            return a;
        }
    }
}
