/*
 * A per-item progress record for ControlManager, built either fresh for an item with no saved data
 * or from one saved XML element. It holds the item's type, status, bar status, level and last use
 * time, keyed by id. When a use time is missing, it defaults to one day in the past.
 */
using System;
using System.Xml;
using ValsaNor;

public class ControlSaveData : ConfigData
{
    public enum SkillType
    {
        Skill,
        BigSkill,
        Ability,
        Pack
    }

    public enum Status
    {
        Lock,UnLock,Buy,Upgrade
    }

    public enum BarStatus
    {
        Buy, Unlock
    }

    /// <summary>
    /// XML attribute keys for reading these fields from a saved element.
    /// </summary>
    public const string ID = "ID";
    public const string TYPE = "SkillType";
    public const string STATUS = "ItemStatus";
    public const string BAR_STATUS = "BarStatus";
    public const string LEVEL = "Level";
    public const string USE_TIME = "UseTime";

    public SkillType skillType;
    public Status status;
    public BarStatus barStatus;
    public int level;
    public DateTime useTime;

    /// <summary>
    /// Only id, type and useTime are set. Status defaults to Lock, bar status to Buy and level to
    /// 0.
    /// </summary>
    public ControlSaveData(string id,SkillType skillType)
    {
        this.id = id;
        this.skillType = skillType;
        this.useTime = DateTime.Now.AddDays(-1);
    }

    public ControlSaveData(XmlElement xml)
    {
        id = GetString(xml, ID);
        skillType = GetEnumByKey<SkillType>(xml, TYPE);
        status = GetEnumByKey<Status>(xml, STATUS);
        barStatus = GetEnumByKey<BarStatus>(xml, BAR_STATUS);
        level = GetInt(xml, LEVEL);
        // An empty UseTime falls back to one day ago. Otherwise the string is parsed with
        // Convert.ToDateTime.
        string timeStr = GetString(xml, USE_TIME);
        if (timeStr.Empty())
            useTime = DateTime.Now.AddDays(-1);
        else
            useTime = Convert.ToDateTime(timeStr);
    }
}
