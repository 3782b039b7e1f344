/*
 * Loads a localization table from XML into a static dictionary keyed by "parent_name" and returns
 * strings for the current language. If Init was never called, GetStr loads the built-in
 * language_config asset on first use. Setting currentLanguage fires Changed, and Init does this
 * too, so listeners can refresh displayed text.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

namespace ValsaNor
{
    public class Language
    {
        static Dictionary<string,ConfigWord> lanDict = new Dictionary<string, ConfigWord>();
        public static bool initialized = false;

        public static string replaceLabel = "[&value&]";

        public static GameEvent Changed = new GameEvent();

        public static void Init(string xmlTxt)
        {
            initialized = true;
            // Assigning through the property raises Changed before the table below is reloaded. A
            // listener reading strings at that moment sees the previous table, or none on first
            // load.
            currentLanguage = GetSystemLanguage();
            lanDict.Clear();

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(xmlTxt);

            XmlNode xmldata = xml.SelectSingleNode("data");
            XmlNodeList xmlitemlst = xmldata.SelectNodes("item");
            for (int i = 0; i < xmlitemlst.Count; i++)
            {
                XmlElement xe = xmlitemlst[i] as XmlElement;
                string page = xe.GetAttribute("parent");
                string eng = xe.GetAttribute("name");
                // An item with parent "Time" and name "d" is stored as "Time_d", the same key
                // GetStr("Time","d") builds.
                string key = page + "_" + eng;
                // The first item with a key wins; later duplicates are logged and skipped.
                if (lanDict.ContainsKey(key))
                {
                    Debuger.LogError("Language duplicate " + key);
                    continue;
                }
                // An empty key makes ConfigWord read attributes named directly after each
                // language, such as English.
                lanDict.Add(key, new ConfigWord(string.Empty , xe));
            }
        }

        static SystemLanguage GetSystemLanguage()
        {
            // ConfigWord only knows ChineseSimplified and ChineseTraditional, so the generic
            // Chinese setting is mapped to Simplified.
            if (UnityEngine.Application.systemLanguage == SystemLanguage.Chinese)
                return SystemLanguage.ChineseSimplified;
            return UnityEngine.Application.systemLanguage;
        }

        private static SystemLanguage _currentLanguage;
        public static SystemLanguage currentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                // Fires on every assignment, even when the language stays the same.
                Changed.Invoke();
            }
        }
        /// <summary>
        /// 从工具类获取本地化字符串
        /// page:可以为空，page如果为空表示从公用语言表中读取语言
        /// id:为英语，必需存在一个英文字段
        /// </summary>
        public static string GetStr(string page, string id)
        {
            if(!initialized)
            {
                // Loads lazily, so the asset must exist at this Resources path.
                TextAsset xmltxt = Resources.Load<TextAsset>("XML/Config/language_config");
                Init(xmltxt.text);
            }
            string key = page + "_" + id;
            ConfigWord word = null;
            lanDict.TryGetValue(key, out word);
            if (word == null)
            {
                // A missing entry returns a visible placeholder such as "[Time:d]" instead of
                // null.
                string result = "["+page+":"+id+"]";
                Debuger.LogError("Can not find language : " + result);
                return result;
            }
            return word.GetValue(currentLanguage);
        }
    }

}
