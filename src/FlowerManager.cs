/*
 * Tracks the player's flowers against the flower config. It keeps two stores: owned counts by
 * flower id, and planted flower ids by slot index. LoadMyFlowers fills both from SaveManager.
 * Every change saves the whole changed list at once. The list methods walk the config in order and
 * filter by the show flag and by owned count. GetRandomData and GetLottery draw config entries at
 * random.
 */
using ValsaNor;
using System.Collections.Generic;

public class FlowerManager : ConfigManager
{
    /// <summary>
    /// Owned counts by flower id. An entry exists from the first time a flower is added, even if
    /// its count later falls to 0.
    /// </summary>
    private DictList<string, int> myFlowerDictList;
    /// <summary>
    /// Planted flowers by slot index; each slot holds one id, and the same id may fill several
    /// slots.
    /// </summary>
    private DictList<int, string> myPlantDictList;

    public FlowerManager()
    {
        myFlowerDictList = new DictList<string, int>();
        myPlantDictList = new DictList<int, string>();
    }

    public void LoadMyFlowers()
    {
        SaveManager.mySaveData.LoadFlowerList(myFlowerDictList);
        SaveManager.mySaveData.LoadPlantList(myPlantDictList);
    }

    public FlowerData GetData(string id)
    {
        if (dataDict.ContainsKey(id))
            return dataDict.GetValueByKey(id) as FlowerData;
        // Unknown ids fall back to the config entry with id "0".
        return dataDict.GetValueByKey("0") as FlowerData;
    }

    public bool HasOwn(string id)
    {
        return myFlowerDictList.ContainsKey(id);
    }

    public int GetOwnCount(string id)
    {
        if (myFlowerDictList.ContainsKey(id))
            return myFlowerDictList.GetValueByKey(id);
        return 0;
    }

    public void AddOwn(string id, int value)
    {
        // Ids missing from the config are ignored.
        if (!dataDict.ContainsKey(id))
            return;
        if (myFlowerDictList.ContainsKey(id))
        {
            // value is added as given, so a negative value lowers the count.
            int count = myFlowerDictList.GetValueByKey(id);
            count = count + value;
            myFlowerDictList.Set(id, count);
            SaveManager.mySaveData.SaveFlowerList(myFlowerDictList);
        }
        else
        {
            myFlowerDictList.Add(id, value);
            SaveManager.mySaveData.SaveFlowerList(myFlowerDictList);
            // The FlowerType achievement rises only when an id is owned for the first time.
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.FlowerType, 1);
        }
    }

    public List<string> GetOwnedIds()
    {
        List<string> list = new List<string>();
        for (int i = 0; i < Count; i++)
        {
            FlowerData data = GetDataByIndex<FlowerData>(i);
            if (!data.show)
                continue;
            if (data.GetOwnCount() == 0)
                continue;
            list.Add(data.id);
        }
        return list;
    }

    public List<string> GetPlantFlowers()
    {
        List<string> idList = new List<string>();
        myPlantDictList.MergeTo(idList);
        return idList;
    }

    /// <summary>
    /// Linear scan over the slots. For example, slots {0:"2", 3:"2", 5:"4"} give 2 for "2".
    /// </summary>
    public int GetPlantCount(string id)
    {
        int count = 0;
        for (int i = 0; i < myPlantDictList.Count; i++)
        {
            if (id.Equals(myPlantDictList.GetValueByIndex(i)))
                count++;
        }
        return count;
    }

    public void AddPlant(string id, int index)
    {
        // An occupied slot is left unchanged; RemovePlant must run first to replace its flower.
        if (!myPlantDictList.ContainsKey(index))
        {
            myPlantDictList.Add(index, id);
            SaveManager.mySaveData.SavePlantList(myPlantDictList);
        }
    }

    public void RemovePlant(int index)
    {
        if (myPlantDictList.ContainsKey(index))
        {
            myPlantDictList.Remove(index);
            SaveManager.mySaveData.SavePlantList(myPlantDictList);
        }
    }

    public void RemoveAllPlanted()
    {
        // Saving is skipped when nothing is planted.
        if (myPlantDictList.Count > 0)
        {
            myPlantDictList.Clear();
            SaveManager.mySaveData.SavePlantList(myPlantDictList);
        }
    }
    public FlowerData GetRandomData()
    {
        FlowerData data = null;
        // Makes up to eleven random picks, skipping the entry with id "0". If every pick hits that
        // entry, the last pick is returned. The "1" lookup is used only when a pick yields null.
        for (int i = 10; i >= 0; i--)
        {
            int index = UnityEngine.Random.Range(0, Count);
            data = GetDataByIndex<FlowerData>(index);
            if (data.id.Equals("0"))
                continue;
            else
                break;
        }
        if (data == null)
            data = GetData<FlowerData>("1");
        return data;
    }

    public List<FlowerData> GetAvailableDatas()
    {
        List<FlowerData> list = new List<FlowerData>();
        for (int i = 0; i < Count; i++)
        {
            FlowerData data = GetDataByIndex<FlowerData>(i);
            if (!data.show)
                continue;
            list.Add(data);
        }
        return list;
    }

    public int GetUnlockedDataNumber()
    {
        int count = 0;
        for (int i = 0; i < myFlowerDictList.Count; i++)
        {
            // Counts entries with a positive count, unlike HasOwn, which also accepts entries left
            // at 0.
            if (myFlowerDictList.GetValueByIndex(i) > 0)
                count++;
        }
        return count;
    }

    public string GetLottery(LotteryConfigData data)
    {
        List<FlowerData> list = new List<FlowerData>();
        // Ids are compared as integers within inclusive bounds: borders 1 and 5 admit ids 1
        // through 5, and one of them is drawn uniformly.
        int left = StringUtil.ToInt(data.leftBorder);
        int right = StringUtil.ToInt(data.rightBorder);
        for (int i = 0; i < dataDict.Count; i++)
        {
            FlowerData flower = dataDict.GetValueByIndex(i) as FlowerData;
            int id = StringUtil.ToInt(flower.id);
            if (id >= left && id <= right)
                list.Add(flower);
        }
        int index = UnityEngine.Random.Range(0, list.Count);
        return list[index].id;
    }
}
