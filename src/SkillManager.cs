/*
 * Loads skill config and builds three indexes as entries are added: entries by control class, big
 * skills by index, and the remaining skills in a list. InitByXML rebuilds them. The Merge methods
 * append qualifying skills to a caller's list. The addition, GetPerson and GetCoinPerson methods
 * sum per-skill values, counting timed skills only while their active span applies.
 * GetNearestSkillStart and GetNearestSkillEnd search only the non-big skills for the next boundary
 * after a given moment.
 */
using ValsaNor;
using System.Collections.Generic;
using System.Xml;

public class SkillManager : ConfigManager
{
    /// <summary>
    /// Config entries grouped by controlClass, in load order.
    /// </summary>
    private DictList<ControlData.ControlClass, List<ControlData>> dictListByClass;
    /// <summary>
    /// Big skills (index &gt; 0), keyed by their index.
    /// </summary>
    private DictList<int, SkillData> activeSkillDictList;
    /// <summary>
    /// Skills with index 0 or less. The split is by index, not by IsContinuous, which tests
    /// duration &gt; 0.
    /// </summary>
    private List<SkillData> continuousSkillList;

    public SkillManager()
    {
        dictListByClass = new DictList<ControlData.ControlClass, List<ControlData>>();
        activeSkillDictList = new DictList<int, SkillData>();
        continuousSkillList = new List<SkillData>();
    }

    public override void InitByXML<T>(XmlDocument xml)
    {
        // The indexes are cleared before reloading so that entries from an earlier load are not
        // kept beside the new ones.
        dictListByClass.Clear();
        activeSkillDictList.Clear();
        continuousSkillList.Clear();
        base.InitByXML<T>(xml);
    }

    protected override void AddData(ConfigData data)
    {
        // Besides base storage, each entry is filed into its class group and, for skills, into one
        // of the two skill collections.
        base.AddData(data);
        var control = data as ControlData;
        if (control != null)
        {
            // A group list is created the first time its class appears.
            List<ControlData> list = dictListByClass.GetValueByKey(control.controlClass);
            if (list == null)
            {
                list = new List<ControlData>();
                dictListByClass.Add(control.controlClass, list);
            }
            list.Add(control);
        }
        var skill = data as SkillData;
        if (skill != null)
        {
            if (skill.index > 0)
                activeSkillDictList.Add(skill.index, skill);
            else
                continuousSkillList.Add(skill);
        }
    }

    public SkillData GetData(string id)
    {
        return GetData<SkillData>(id);
    }

    //根据关联类型控制数据列表
    public void MergeByClass(ControlData.ControlClass controlClass, List<ControlData> list)
    {
        List<ControlData> controlList = dictListByClass.GetValueByKey(controlClass);
        if (controlList != null)
            list.AddRange(controlList);
    }

    public void MergeByCoinPersonAddition(List<ControlData> list)
    {
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            // A skill is included only if it has a coin_person entry and is at least level 1, and,
            // for big skills, only while it still has time left.
            if (StringUtil.Empty(data.coinPerPerson))
                continue;
            if (data.GetLevel() <= 0)
                continue;
            if (data.GetSkillType() == ControlSaveData.SkillType.BigSkill && data.GetSkillDuration() <= 0)
                continue;
            list.Add(data);
        }
    }

    public void MergeByPersonAddition(List<ControlData> list)
    {
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.person))
                continue;
            if (data.GetLevel() <= 0)
                continue;
            if (data.GetSkillType() == ControlSaveData.SkillType.BigSkill && data.GetSkillDuration() <= 0)
                continue;
            list.Add(data);
        }
    }

    public float GetCoinPersonAddition()
    {
        float addition = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.coinPerPerson))
                continue;
            // Continuous skills (duration > 0) count only while their time remains; the others
            // always count.
            if (data.IsContinuous() && data.GetSkillDuration() <= 0)
                continue;
            addition = addition + data.GetCoinPerson();
        }
        return addition;
    }

    public float GetPersonAddition()
    {
        float addition = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.person))
                continue;
            if (data.IsContinuous() && data.GetSkillDuration() <= 0)
                continue;
            addition = addition + data.GetPerson();
        }
        return addition;
    }

    /// <summary>
    /// The earliest last use strictly after startTime, or startTime itself when there is none.
    /// </summary>
    public System.DateTime GetNearestSkillStart(System.DateTime startTime)
    {
        // nearestTime still equal to startTime means nothing has been found yet. For example,
        // start 10:00 with uses at 9:55, 10:04 and 10:02 gives 10:02.
        var nearestTime = startTime;
        for (int i = 0; i < continuousSkillList.Count; i++)
        {
            var data = continuousSkillList[i];
            var skillLastUseTime = data.GetLastUseTime();
            if (skillLastUseTime > startTime && (nearestTime == startTime || skillLastUseTime < nearestTime))
                nearestTime = skillLastUseTime;
        }
        return nearestTime;
    }

    /// <summary>
    /// Runs the same scan as GetNearestSkillStart over end times: it returns the earliest end
    /// strictly after startTime, or startTime when there is none.
    /// </summary>
    public System.DateTime GetNearestSkillEnd(System.DateTime startTime)
    {
        var nearestTime = startTime;
        for (int i = 0; i < continuousSkillList.Count; i++)
        {
            var data = continuousSkillList[i];
            System.DateTime skillLastEndTime = data.GetLastSkillEndTime();
            if (skillLastEndTime > startTime && (nearestTime == startTime || skillLastEndTime < nearestTime))
                nearestTime = skillLastEndTime;
        }
        return nearestTime;
    }

    public float GetPerson(System.DateTime startTime, System.DateTime endTime)
    {
        float addition = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.person))
                continue;
            // A continuous skill counts only if the whole window lies inside its last active span;
            // skills without a duration always count.
            if (data.IsContinuous() && !data.IsInDuration(startTime, endTime))
                continue;
            addition = addition + data.GetPerson();
        }
        return addition;
    }

    public float GetCoinPerson(System.DateTime startTime, System.DateTime endTime)
    {
        float addition = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.coinPerPerson))
                continue;
            if (data.IsContinuous() && !data.IsInDuration(startTime, endTime))
                continue;
            addition = addition + data.GetCoinPerson();
        }
        return addition;
    }

    public float GetCoinPerson(System.DateTime time)
    {
        float addition = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = dataDict.GetValueByIndex(i) as SkillData;
            if (StringUtil.Empty(data.coinPerPerson))
                continue;
            // This single-moment version requires the time to fall within the span, ends
            // inclusive.
            if (data.IsContinuous() && !data.IsInDuration(time))
                continue;
            addition = addition + data.GetCoinPerson();
        }
        return addition;
    }

    /// <summary>
    /// Returns the big skills gathered from activeSkillDictList through MergeTo.
    /// </summary>
    public List<SkillData> GetActiveSkills()
    {
        var list = new List<SkillData>();
        activeSkillDictList.MergeTo(list);
        return list;
    }
}
