/*
 * Loads every ability record and keeps extra indexes over them: by control class, by unlock level,
 * and by animation name for the Item and Elf kinds. It also keeps the record with id "1" as the
 * garden entry. The indexes are emptied at the start of each XML load and filled in AddData, and
 * the lookup and merge methods only read them. The addition methods sum the coin and person
 * bonuses of every ability except the garden entry.
 */
using System.Xml;
using System.Collections.Generic;
using ValsaNor;

public class AbilityManager : ConfigManager
{
	private DictList<ControlData.ControlClass, List<ControlData>> dictListByClass;

	private DictList<int, List<ControlData>> dictListByUnlockLevel;

	private AbilityData gardenData;

    private DictList<string, AbilityData> itemDictList;
	private DictList<string, AbilityData> elfDictList;

	public AbilityManager()
	{
		dictListByClass = new DictList<ControlData.ControlClass, List<ControlData>>();
		
		dictListByUnlockLevel = new DictList<int, List<ControlData>>();

        itemDictList = new DictList<string, AbilityData>();
		elfDictList = new DictList<string, AbilityData>();
	}

	public override void InitByXML<T>(XmlDocument xml)
	{
		// Emptied before the base load so that records from an earlier load do not stay alongside
		// the new ones.
		dictListByClass.Clear();
		
		dictListByUnlockLevel.Clear();

        itemDictList.Clear();
		elfDictList.Clear();
		
		base.InitByXML<T>(xml);
	}

	protected override void AddData(ConfigData data)
	{
		base.AddData(data);
		
		ControlData controlData = data as ControlData;
		if(null != controlData)
		{
			// A list is created the first time each key appears. Each class and each unlock level
			// then maps to every record that has it, in the order they were added.
			List<ControlData> list = dictListByClass.GetValueByKey(controlData.controlClass);
			if(null == list)
			{
				list = new List<ControlData>();
				dictListByClass.Add(controlData.controlClass, list);
			}
			list.Add(controlData);
			
			list = dictListByUnlockLevel.GetValueByKey(controlData.GetUnlockLevel());
			if(null == list)
			{
				list = new List<ControlData>();
				dictListByUnlockLevel.Add(controlData.GetUnlockLevel(), list);
			}
			list.Add(controlData);

			// The record with id "1" is kept separately as the garden entry, and the merge and
			// addition methods below skip it.
			if(controlData.id.Equals("1"))
			{
				gardenData = controlData as AbilityData;
			}

			// Only the Item and Elf animation types are indexed, keyed by animation name. Records
			// with any other type, or an empty one, appear in neither list.
			AbilityData ability = controlData as AbilityData;
			if(ability.animType.Equals("Item"))
			{
				itemDictList.Add(ability.animName, ability);
			}
			else if(ability.animType.Equals("Elf"))
			{
				elfDictList.Add(ability.animName, ability);
			}
		}
	}

	public AbilityData GetData(string id)
	{
		return GetData<AbilityData>(id);
	}

	public List<ControlData> GetUnlockDatas(int level)
	{
		// Returns null when no record unlocks at that level, as the null checks in AddData expect.
		return dictListByUnlockLevel.GetValueByKey(level);
	}

	public void MergeByClass(ControlData.ControlClass controlClass, List<ControlData> list)
	{
		List<ControlData> datas = dictListByClass.GetValueByKey(controlClass);
		if(null != datas)
		{
			// Appends to the caller's list instead of returning a new one; an unknown class leaves
			// the list unchanged.
			list.AddRange(datas);
		}
	}

	public void MergeByCoinPersonAddition(List<ControlData> list)
	{
		for(int i = 0; i < dataDict.Count; ++i)
		{
			AbilityData d = dataDict.GetValueByIndex(i) as AbilityData;
			if(d == gardenData || StringUtil.Empty(d.coinPerPerson))
			{
				continue;
			}
			
			// Only abilities the player holds at level 1 or above are merged.
			if(d.GetLevel() <= 0)
			{
				continue;
			}

			list.Add(d);
		}
	}

	public void MergeByPersonAddition(List<ControlData> list)
	{
		for(int i = 0; i < dataDict.Count; ++i)
		{
			AbilityData d = dataDict.GetValueByIndex(i) as AbilityData;
			if(d == gardenData || StringUtil.Empty(d.person))
			{
				continue;
			}

			if(d.GetLevel() <= 0)
			{
				continue;
			}

			list.Add(d);
		}
	}

	public float GetCoinPersonAddition()
    {
        float add = 0f;
        
		for(int i = 0; i < dataDict.Count; ++i)
		{
			AbilityData d = dataDict.GetValueByIndex(i) as AbilityData;
			if(d == gardenData || StringUtil.Empty(d.coinPerPerson))
			{
				continue;
			}

            // Level-0 abilities contribute 0 through GetCoinPerson, so no level check is needed
            // here. Percent-based abilities contribute their rate times the garden's coin value.
            add += d.GetCoinPerson();
		}

        return add;
    }

    public float GetPersonAddition()
    {
        float add = 0f;

        for (int i = 0; i < dataDict.Count; ++i)
        {
            AbilityData d = dataDict.GetValueByIndex(i) as AbilityData;
			if(d == gardenData || StringUtil.Empty(d.person))
			{
				continue;
			}

            add += d.GetPerson();
        }

        return add;
    }

	public AbilityData GetGardenData()
	{
		return gardenData;
	}

    public List<AbilityData> GetItemList()
    {
        // A new list is built on every call, so callers can add to or remove from it without
        // changing the index.
        List <AbilityData> list = new List<AbilityData>();
        itemDictList.MergeTo(list);
        return list;
    }

    public AbilityData GetItemByAnim(string anim)
    {
        return itemDictList.GetValueByKey(anim);
    }

	public List<AbilityData> GetElfList()
    {
        List <AbilityData> list = new List<AbilityData>();
        elfDictList.MergeTo(list);
        return list;
    }

    public AbilityData GetElfByAnim(string anim)
    {
        return elfDictList.GetValueByKey(anim);
    }
}
