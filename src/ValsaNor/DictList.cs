/*
 * Combines a dictionary for lookup by key with two parallel lists that keep keys and values in
 * insertion order, so entries can be reached by key or by index. Every mutator updates all three
 * together, so index i in keys always matches index i in list.
 */
using System;
using System.Collections.Generic;

namespace ValsaNor
{
	public class DictList<T0,T1>
   	{
   		private  Dictionary<T0, T1> dict;
   		private List<T1> list;
   		private List<T0> keys;
   		public DictList()
   		{
   			dict = new Dictionary<T0, T1>();
   			list = new List<T1>();
   			keys = new List<T0>();
   		}

   		/// <summary>
   		/// Adding a key that already exists replaces its value through Set and keeps the entry's
   		/// position rather than moving it to the end.
   		/// </summary>
   		public void Add(T0 key, T1 value)
        {
            if (!dict.ContainsKey(key))
            {
                dict.Add(key, value);
                list.Add(value);
                keys.Add(key);
            }
            else
            {
                Set(key, value);
            }
        }

   		/// <summary>
   		/// Returns default(T1) and changes nothing when the key is absent. Because of IndexOf,
   		/// removal takes time linear in Count.
   		/// </summary>
   		public T1 Remove(T0 key)
   		{
   			T1 value = default(T1);
            if(dict.TryGetValue(key , out value))
            {
                dict.Remove(key);
    			int index = keys.IndexOf(key);
    			list.RemoveAt(index);
    			keys.RemoveAt(index);
            }
   			return value;
   		}

   		public void RemoveAt(int index)
   		{
   			T0 key= keys[index];
   			Remove(key);
   		}

   		/// <summary>
   		/// Returns the internal list itself, so adding to or removing from it breaks the alignment
   		/// with the values.
   		/// </summary>
   		public List<T0> GetKeys()
   		{
   			return keys;
   		}

        public T0 GetKeyByIndex(int index)
        {
            return keys[index];
        }

   		public bool ContainsKey(T0 key)
   		{
   			return dict.ContainsKey(key);
   		}

   		/// <summary>
   		/// Set and Add call each other only on the branch the other rejects, so neither recurses
   		/// more than once.
   		/// </summary>
   		public void Set(T0 key, T1 value)
   		{
   			if(dict.ContainsKey(key))
   			{
   				dict[key] = value;
   				int index = keys.IndexOf(key);
   				list[index] = value;
   			}
   			else
   			{
   				Add(key , value);
   			}
   		}

   		/// <summary>
   		/// A missing key gives default(T1), which is null for reference types such as
   		/// ConfigManager.
   		/// </summary>
   		public T1 GetValueByKey(T0 key)
   		{
   			T1 value = default(T1);
   			dict.TryGetValue(key, out value);
   			return value;
   		}

   		public T1 GetValueByIndex(int index)
   		{
   			return list[index];
   		}

		public void MergeTo(List<T1> list)
		{
			list.AddRange(this.list);
		}

		/// <summary>
		/// Returns a copy of the values, and out-of-range arguments throw as List.GetRange does.
		/// </summary>
		public List<T1> GetRange(int index , int count)
		{
			return list.GetRange(index , count);
		}

   		public int Count
   		{
   			get { return list.Count; }
   		}

   		public void Clear()
   		{
   			dict.Clear();
   			list.Clear();
   			keys.Clear();
		}
   	}
}
