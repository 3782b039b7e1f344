/*
 * Loads XML config tables and language text through AssetBundleManager from one shared folder, and
 * tracks which managers are still waiting. Load registers the manager in loadDict before the load
 * starts, and the callback removes it after InitByXML. IsLoading therefore stays true until every
 * requested table has arrived.
 */
using ValsaNor;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class ConfigLoadHelper
{
    public const string PATH = "xml/config/";

    /// <summary>
    /// 读取配置表
    /// </summary>
    public static void Load<TManager, TData>(string name) where TManager : ConfigManager, new()
                                                          where TData : ConfigData, new()
    {
        loadDict.Add(ConfigHelper.GetManager<TManager>(), true);
        AssetBundleManager.LoadText(PATH + name, name, (str) =>
        {
            TManager mgr = ConfigHelper.GetManager<TManager>();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(str);
            mgr.InitByXML<TData>(doc);
            loadDict.Remove(mgr);
        });
    }

    public static void LoadLanguage(string name)
    {
        AssetBundleManager.LoadText(PATH + name, name, (str) =>
        {
            Language.Init(str);
        });
    }

    public static bool IsLoading()
    {
        return loadDict.Count>0;
    }
    private static DictList<ConfigManager, bool> loadDict = new DictList<ConfigManager, bool>();
}
