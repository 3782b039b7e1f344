/*
 * Loads pack entries and indexes the visible ones by control class for ControlManager.GetDataList.
 * It also sums the packs' coin-per-person and person bonuses. The sums and the addition list go
 * through dataDict rather than the class index, so they are not limited by visibility.
 */
using System.Collections.Generic;
using System.Xml;
using ValsaNor;

public class PackManager : ConfigManager
{
    DictList<ControlData.ControlClass, List<ControlData>> dictListByClass;

    public PackManager()
    {
        dictListByClass = new DictList<ControlData.ControlClass, List<ControlData>>();
    }

    public override void InitByXML<T>(XmlDocument xml)
    {
        // Clears the class index before the base reload, so a second load does not add duplicates.
        dictListByClass.Clear();

        base.InitByXML<T>(xml);
    }

    protected override void AddData(ConfigData data)
    {
        // The base call runs before the visibility check, so hidden packs are still handed to the
        // base class.
        base.AddData(data);

        ControlData checkData = data as ControlData;

        if (checkData != null)
        {
            PackData pd = data as PackData;
            if (!pd.visible)
                return;

            // The first pack of a class creates that class's list. Later ones are appended in load
            // order.
            List<ControlData> dataList = dictListByClass.GetValueByKey(checkData.controlClass);

            if (dataList == null)
            {
                dataList = new List<ControlData>();
                dictListByClass.Add(checkData.controlClass, dataList);
            }

            dataList.Add(checkData);
        }
    }

    public PackData GetData(string id)
    {
        return GetData<PackData>(id);
    }

    /// <summary>
    /// Appends this class's packs to the caller's list. An unknown class adds nothing.
    /// </summary>
    public void MergeByClass(ControlData.ControlClass controlClass, List<ControlData> list)
    {
        List<ControlData> controlList = dictListByClass.GetValueByKey(controlClass);

        if (controlList != null)
            list.AddRange(controlList);
    }

    /// <summary>
    /// Only packs that have a coin-per-person value and a level above 0 are added.
    /// </summary>
    public void MergeByCoinPersonAddition(List<ControlData> list)
    {
        for (int i = 0; i < dataDict.Count; i++)
        {
            PackData data = dataDict.GetValueByIndex(i) as PackData;

            if (data.coinPerPerson.Empty())
                continue;

            if (data.GetLevel() <= 0)
                continue;

            list.Add(data);
        }
    }

    /// <summary>
    /// Adds up every pack that has a coin-per-person value, with no level filter, unlike
    /// MergeByCoinPersonAddition.
    /// </summary>
    public float GetCoinPersonAddition()
    {
        float total = 0;

        for (int i = 0; i < dataDict.Count; i++)
        {
            PackData data = dataDict.GetValueByIndex(i) as PackData;

            if (data.coinPerPerson.Empty())
                continue;

            total += data.GetCoinPerson();
        }

        return total;
    }

    /// <summary>
    /// Adds up every pack that has a person value.
    /// </summary>
    public float GetPersonAddition()
    {
        float total = 0;

        for (int i = 0; i < dataDict.Count; i++)
        {
            PackData data = dataDict.GetValueByIndex(i) as PackData;

            if (data.person.Empty())
                continue;

            total += data.GetPerson();
        }

        return total;
    }
}
