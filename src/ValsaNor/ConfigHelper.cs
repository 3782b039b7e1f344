/*
 * Keeps one lazily created ConfigManager per manager type for the whole process, keyed by the
 * type's name, and lets Reset reach every manager created so far. Managers come back empty and are
 * filled through ConfigManager's InitBy methods.
 */
using UnityEngine;

namespace ValsaNor
{
    public class ConfigHelper
    {
        /// <summary>
        /// Stays null until the first GetManager call, and Reset checks for that and does nothing
        /// before then.
        /// </summary>
        private static DictList<string, ConfigManager> dataManagerDict = null;

        public static T GetManager<T>() where T : ConfigManager, new()
        {
            if(dataManagerDict == null)
            {
                dataManagerDict = new DictList<string, ConfigManager>();
            }

            // Type.ToString gives the full type name, so each subclass gets its own slot.
            string key = typeof(T).ToString();
            ConfigManager manager = dataManagerDict.GetValueByKey(key);
            if(manager == null)
            {
                // The new() constraint lets the helper build the manager itself, and this happens
                // at most once per type.
                manager = new T();
                dataManagerDict.Add(key, manager);
            }

            return manager as T;
        }

        public static void Reset()
        {
            if (dataManagerDict == null)
                return;

            // Visits managers in creation order, because DictList keeps insertion order.
            for (int i = 0; i < dataManagerDict.Count; i++)
            {
                ConfigManager cfg = dataManagerDict.GetValueByIndex(i);
                cfg.Reset();
            }
        }

    }
}
