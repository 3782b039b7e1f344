/*
 * Builds per-type achievement groups while config entries load, restores saved progress and
 * claimed ids, and handles reward claims from the UI. AddData files each entry under its type,
 * Load pushes saved counters and the claimed list into every group, and GetReward pays out and
 * advances a group before raising AchieveAvailabled so listeners can refresh.
 */
using System.Collections.Generic;
using ValsaNor;
using System.Xml;


public class AchieveManager : ConfigManager
{
    private DictList<AchieveData.AchieveType, AchieveItemData> dictListByType;
    private List<string> gotList;
    public AchieveManager()
    {
        dictListByType = new DictList<AchieveData.AchieveType, AchieveItemData>();
    }

    public GameEvent AchieveAvailabled = new GameEvent();

    public override void InitByXML<T>(XmlDocument xml)
    {
        // Cleared before the base load re-adds entries, so reloading config does not append tiers
        // to stale groups.
        dictListByType.Clear();
        base.InitByXML<T>(xml);
    }
    protected override void AddData(ConfigData data)
    {
        base.AddData(data);
        AchieveData aData = data as AchieveData;
        if (aData != null)
        {
            var parentId = aData.parent;
            if (!StringUtil.Empty(parentId))
            {
                aData.child = GetData<AchieveData>(parentId);
            }
            // Tiers of one type land in a single group, in the order AddData sees them.
            var itemData = dictListByType.GetValueByKey(aData.achieveType);
            if (itemData == null)
            {
                itemData = new AchieveItemData(aData.achieveType);
                dictListByType.Add(itemData.achieveType, itemData);
            }
            itemData.Add(aData);
        }
    }

    public List<AchieveItemData> GetItemList()
    {
        var list = new List<AchieveItemData>();
        dictListByType.MergeTo(list);
        return list;
    }

    /// <summary>
    /// 增加成就记录值
    /// </summary>
    public void AddAchieveValue(AchieveData.AchieveType achieveType, double value)
    {
        var itemData = dictListByType.GetValueByKey(achieveType);
        if (itemData != null)
        {
            itemData.AddValue(value);
        }
    }

    /// <summary>
    /// 加载所有数据
    /// </summary>
    public void Load()
    {
        gotList = SaveManager.mySaveData.LoadAchieveGot();
        var doc = SaveManager.mySaveData.LoadAchieveData();
        // With no save document, neither saved counters nor Update are applied, so each group
        // keeps the first tier it was given.
        if (doc != null)
        {
            for (int i = 0; i < dictListByType.Count; i++)
            {
                var itemData = dictListByType.GetValueByIndex(i);
                // Only save-type groups read a counter, from the attribute named after the type;
                // live types skip it but still get their tier chosen by Update.
                if (AchieveData.IsSaveType(itemData.achieveType))
                {
                    var value = StringUtil.ToLong(doc.GetAttribute(itemData.achieveType.ToString()));
                    itemData.SetValue(value);
                }
                itemData.Update(gotList);
            }
        }
    }

    /// <summary>
    /// 领取成就
    /// </summary>
    public void GetReward(AchieveData.AchieveType achieveType)
    {
        var itemData = dictListByType.GetValueByKey(achieveType);
        if (itemData.Reward())
        {
            // The claimed list is re-read so Update sees the id Reward just saved and moves past
            // that tier.
            gotList = SaveManager.mySaveData.LoadAchieveGot();
            itemData.Update(gotList);
            ConfigHelper.GetManager<AchieveManager>().AchieveAvailabled.Invoke();
        }
    }
    /// <summary>
    /// 最靠上索引
    /// </summary>
    public int TopRewardIndex()
    {
        // Returns the position of the first group whose progress is full, or -1 when there is
        // none.
        for (int i = 0; i < dictListByType.Count; i++)
        {
            var itemData = dictListByType.GetValueByIndex(i);
            if (itemData.GetProgress() >= 1)
            {
                return i;
            }
        }
        return -1;
    }
}
