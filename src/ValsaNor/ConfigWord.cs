/*
 * Holds one localized text entry read from an XML element. For each language in languages it reads
 * an attribute named after that language, optionally prefixed by key and an underscore, and stores
 * the value by language name. GetValue then returns the text for a given language or for
 * Language.currentLanguage.
 */
using System;
using System.Xml;
using UnityEngine;
using System.Collections.Generic;

namespace ValsaNor
{
    public class ConfigWord
    {
        /// <summary>
        /// Only these languages are read; any other language gets an empty string from GetValue.
        /// </summary>
        public static SystemLanguage[] languages = new SystemLanguage[] { SystemLanguage.English, SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional };

        Dictionary<string,string> dict;
        public ConfigWord(string key, XmlElement xml)
        {
            dict = new Dictionary<string, string>();
            Set(key, xml);
        }

        public void Set(string key, XmlElement xml)
        {
            dict.Clear();
            for (int i = 0; i < languages.Length; i++)
            {
                string lan = languages[i].ToString();
                // With key "title", English is read from the attribute "title_English"; with an
                // empty key, from "English".
                string attr = StringUtil.Empty(key) ? lan : key + "_" + lan;
                if(xml.HasAttribute(attr))
                {
                    // GetAttribute has already decoded XML entities once, so these replacements
                    // turn escape sequences still left in the text into a real newline and
                    // ampersand. The newline is replaced first, so "&amp;#xA;" ends as the literal
                    // "&#xA;" and not as a line break.
                    string value = xml.GetAttribute(attr).Replace("&#xA;", "\n").Replace("&amp;", "&");
                    dict.Add(lan, value);
                }
            }
        }

        public string GetValue()
        {
            return GetValue(Language.currentLanguage);
        }

        public string GetValue(SystemLanguage lan)
        {
            string lanStr = lan.ToString();
            string result = null;
            dict.TryGetValue(lanStr, out result);
            // A missing translation gives an empty string, with no fallback to another language.
            return result == null ? string.Empty : result;
        }

    }
}
