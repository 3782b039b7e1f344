/*
 * Loads rows of configuration into a DictList keyed by each row's id. The rows can come from an
 * XML asset under Resources, from an XmlDocument or from a JSON array. Each row is built with new
 * T() and fills itself through ConfigData.Init, and AddData then stores it, logging duplicate ids
 * and keeping the first. Rows are read back by id or by load index, and subclasses may override
 * Reset, the loaders or AddData.
 */
using System.Xml;
using UnityEngine;
using LitJson;

namespace ValsaNor
{
    /// <summary>
    /// 配置管理器，包括配置表、文本语言等都由该类管理
    /// 本身不做任何处理，方便界面需要单独写
    /// </summary>
    public class ConfigManager
    {
        /// <summary>
        /// Keeps rows in load order, so GetDataByIndex(0) returns the first item read.
        /// </summary>
        protected DictList<string, ConfigData> dataDict;

        public ConfigManager()
        {
            dataDict = new DictList<string, ConfigData>();
        }

        public virtual void Reset()
        {

        }

        public virtual void InitByXML<T>(string xmlPath) where T : ConfigData, new()
        {
            Debuger.Log(xmlPath);
            // The asset must exist at xmlPath under a Resources folder and load as a TextAsset;
            // otherwise xmlTxt is null and reading .text throws.
            TextAsset xmlTxt = Resources.Load(xmlPath) as TextAsset;
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(xmlTxt.text);
            InitByXML<T>(xml);
        }

        public virtual void InitByXML<T>(XmlDocument xml) where T : ConfigData, new()
        {
            // Clears old rows so a reload replaces them. InitByJson has no such step and appends
            // instead.
            dataDict.Clear();
            // Expects a root element named data, and each of its direct item children becomes one
            // row.
            XmlNode xmldata = xml.SelectSingleNode("data");
            XmlNodeList xmlitemlst = xmldata.SelectNodes("item");
            for (int i = 0; i < xmlitemlst.Count; i++)
            {
                T cfg = new T();
                cfg.Init(xmlitemlst[i] as XmlElement);
                AddData(cfg);
            }
        }

        public virtual void InitByJson<T>(JsonData json) where T : ConfigData, new()
        {
            // json must be an array with one row per element, and calling this again with the same
            // data logs every id as a duplicate.
            for (int i = 0; i < json.Count; i++)
            {
                T cfg = new T();
                cfg.Init(json[i]);
                AddData(cfg);
            }
        }

        protected virtual void AddData(ConfigData data)
        {
            // A duplicate id is logged and the later row is dropped, so the first definition wins.
            if (dataDict.ContainsKey(data.id) == false)
            {
                dataDict.Add(data.id, data);
            }
            else
            {
                Debuger.LogError(data.GetType().ToString() + " : " + data.id + " has duplicate");
            }
        }

        public int Count { get { return dataDict.Count; } }

        public T GetData<T>(string id) where T : ConfigData
        {
            // Returns null both when the id is missing and when the stored row is not a T.
            return dataDict.GetValueByKey(id) as T;
        }

        public T GetDataByIndex<T>(int index) where T : ConfigData
        {
            return dataDict.GetValueByIndex(index) as T;
        }
    }
}
