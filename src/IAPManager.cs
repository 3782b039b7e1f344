/*
 * Indexes in-app purchase entries by the skill id they belong to, so a skill can look up its store
 * item. The index is rebuilt on every XML load.
 */
using UnityEngine;
using System.Xml;
using ValsaNor;

public class IAPManager : ConfigManager
{
    DictList<string, IAPData> itemDict;

    public IAPManager()
    {
        itemDict = new DictList<string, IAPData>();
    }

    public override void InitByXML<T>(XmlDocument xml)
    {
        // Clears the index before the base class reloads, so entries from an earlier load do not
        // remain.
        itemDict.Clear();
        base.InitByXML<T>(xml);
    }

    protected override void AddData(ConfigData data)
    {
        base.AddData(data);

        IAPData iapData = data as IAPData;
        // Keyed by skillId rather than itemId.
        itemDict.Add(iapData.skillId, iapData);
    }

    public IAPData GetDataBySkillId(string skillId)
    {
        return itemDict.GetValueByKey(skillId);
    }
}
