/*
 * Holds one skill's configuration, which Init parses from an XML element. Its state and numbers
 * come from the saved record given by ControlManager.GetSaveData, from Session.gardenLevel and
 * from the current level. The timing methods build on GetLastUseTime: the active span runs from
 * the last use for GetDuration seconds, and the cooldown follows for cd more seconds. Prices scale
 * with the levels still missing (GetLockPrice) or with the saved level through upgradeFormula
 * (GetUpgradePrice). ModifyDescription fills a bracket-delimited description with values computed
 * at the current level plus an offset.
 */
using System.Xml;
using UnityEngine;

public class SkillData : ControlData
{
    /// <summary>
    /// A positive index marks a big skill (see GetSkillType), which SkillManager keys by this
    /// index. Zero or less marks a regular skill.
    /// </summary>
    public int index { get; private set; }
    //减少技能CD时间，千分比，减少20%，值为-200
    public float reduceCD { get; private set; }
    //技能购买后金币增减，0.5，1，2
    public string coinOnce { get; private set; }
    //技能钻石立即获得
    public double diamondOnce { get; private set; }
    //减少其他技能CD，千分比，减少20%，值为-200
    public float skillCD { get; private set; }
    //技能时间
    public float duration { get; private set; }
    //技能CD
    public float cd { get; private set; }
    //解锁技能等级
    public int unlockLevel { get; private set; }
    //解锁提前购买价格
    public Price unlockAheadPrice { get; private set; }
    //解锁提前增量
    public long unlockAheadIncrease { get; private set; }
    //解锁提前最低
    public double unlockAheadMini { get; private set; }
    //解锁价格
    public Price unlockPrice { get; private set; }
    //解锁位置
    public int unlockPos { get; private set; }
    //立即使用价格
    public Price usePrice { get; private set; }
    //升级价格
    public Price upgradePrice { get; private set; }
    //升级公式
    public string upgradeFormula { get; private set; }
    //升级后金币增减，0.5，1，2
    public string upgradeCoinOnce { get; private set; }
    //升级技能时间
    public string upgradeDuration { get; private set; }
    //升级技能CD
    public float upgradeCD { get; private set; }
    //小图图片名
    public string icon { get; private set; }
    //技能动画名
    public string[] anims { get; private set; }
    //技能描述
    public string label { get; private set; }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);
        controlClass = GetEnum<ControlClass>(xml, "class");
        controlIndex = GetInt(xml, "class_id");
        index = GetInt(xml, "skill_index");
        reduceCD = GetPercent(xml, "reduct_cd");
        // coin_person, person, upgrade_plus and upgrade_person fill inherited members that
        // ModifyDescription and SkillManager read.
        coinPerPerson = GetString(xml, "coin_person");
        person = GetString(xml, "person");
        coinOnce = GetString(xml, "coin_once");
        diamondOnce = GetDouble(xml, "diamond_once");
        skillCD = GetPercent(xml, "skill_cd");
        duration = GetFloat(xml, "duration");
        cd = GetFloat(xml, "cd");
        unlockLevel = GetInt(xml, "unlock_lv");
        // The ahead-unlock base price reads unlock_ahead_mini, while unlockAheadMini reads
        // unlock_ahead_minimun; GetLockPrice adds both.
        unlockAheadPrice = new Price(GetEnum<Price.PriceType>(xml, "unlock_ahead_cur"), GetDouble(xml, "unlock_ahead_mini"));
        unlockAheadIncrease = GetLong(xml, "unlock_ahead_delta");
        unlockAheadMini = GetDouble(xml, "unlock_ahead_minimun");
        unlockPrice = new Price(GetEnum<Price.PriceType>(xml, "unlock_cur"), GetDouble(xml, "unlock_amnt"));
        unlockPos = GetInt(xml, "unlock_pos");
        usePrice = new Price(GetEnum<Price.PriceType>(xml, "use__cur"), GetDouble(xml, "use_amnt"));
        upgradePrice = new Price(GetEnum<Price.PriceType>(xml, "upgrade_cur"), GetDouble(xml, "upgrade_amnt"));
        upgradeFormula = GetString(xml, "upgrade_fml");
        upgradePlus = GetString(xml, "upgrade_plus");
        upgradePerson = GetString(xml, "upgrade_person");
        upgradeCoinOnce = GetString(xml, "upgrade_coin_once");
        upgradeDuration = GetString(xml, "upgrade_duration");
        upgradeCD = GetPercent(xml, "upgrade_cd");
        icon = GetString(xml, "icon");
        // anim holds comma-separated animation names.
        anims = GetSplit(xml, "anim", ',');
        label = GetString(xml, "label");
    }

    public override string saveId
    {
        get
        {
            // For example, id "3" saves under "Skill3".
            return "Skill" + id;
        }
    }

    public override ControlSaveData.SkillType GetSkillType()
    {
        if (index > 0)
            return ControlSaveData.SkillType.BigSkill;
        return ControlSaveData.SkillType.Skill;
    }

    public override string GetIcon()
    {
        return icon;
    }

    public override string GetLabel()
    {
        return label;
    }

    public override int GetUnlockLevel()
    {
        return unlockLevel;
    }

    //状态
    public override ControlSaveData.Status GetStatus()
    {
        // A saved status wins unless it is absent or Lock, so Lock is always recomputed from the
        // current garden level.
        var save = ControlManager.GetSaveData(this);
        if (save != null && save.status != ControlSaveData.Status.Lock)
            return save.status;
        int gardenLevel = Session.gardenLevel;
        // For example, unlockLevel 5 with garden level 3 stays Lock.
        if (gardenLevel < unlockLevel)
            return ControlSaveData.Status.Lock;
        // Without an unlock price the skill skips UnLock: it becomes Upgrade when an upgrade price
        // exists, otherwise Buy.
        if (unlockPrice.priceType == Price.PriceType.NONE)
        {
            if (upgradePrice.priceType != Price.PriceType.NONE)
                return ControlSaveData.Status.Upgrade;
            return ControlSaveData.Status.Buy;
        }
        return ControlSaveData.Status.UnLock;
    }

    public override ControlSaveData.BarStatus GetBarStatus()
    {
        // Only big skills can show Buy, and only once they are saved past Lock and UnLock; every
        // other case shows Unlock.
        if (index > 0)
        {
            var save = ControlManager.GetSaveData(this);
            if (save != null && save.status != ControlSaveData.Status.Lock && save.status != ControlSaveData.Status.UnLock)
                return ControlSaveData.BarStatus.Buy;
        }
        return ControlSaveData.BarStatus.Unlock;
    }

    //被动技能
    public bool IsContinuous()
    {
        return duration > 0;
    }

    //当前技能时间，被动技能时间
    private float GetDuration()
    {
        float value = duration;
        // The step count is GetLevel() - 1, so level 1 passes 0 steps.
        UpgradeValue(ref value, duration, upgradeDuration, GetLevel() - 1);
        return value;
    }

    //最近使用时间
    public System.DateTime GetLastUseTime()
    {
        var save = ControlManager.GetSaveData(this);
        if (save != null)
            return save.useTime;
        // Without a save record the last use is placed 20 years back, so any span computed from it
        // lies long before now.
        return System.DateTime.Now.AddYears(-20);
    }

    //最近使用结束时间
    public System.DateTime GetLastSkillEndTime()
    {
        return GetLastUseTime().AddSeconds(GetDuration());
    }

    public bool IsInDuration(System.DateTime startTime, System.DateTime endTime)
    {
        // The whole window must lie inside the last active span. With a use at 10:00 and a
        // 60-second duration, the window 10:00:30 to 10:01:30 fails because it ends after 10:01.
        return startTime >= GetLastUseTime() && endTime <= GetLastSkillEndTime();
    }

    public bool IsInDuration(System.DateTime time)
    {
        // Both ends are inclusive.
        return time >= GetLastUseTime() && time <= GetLastSkillEndTime();
    }

    //结束后剩余时间
    public float GetSkillDuration()
    {
        // Clamped at 0, so an expired or never-used skill gives 0.
        return Mathf.Max(ValsaNor.GameTime.DateTimeOffset2Sec(GetLastUseTime().AddSeconds(GetDuration())), 0f);
    }

    //CD时间
    public float GetCD()
    {
        // The cooldown runs after the effect ends: a duration of 30 and a cd of 60 put the ready
        // time 90 seconds after the last use.
        return Mathf.Max(ValsaNor.GameTime.DateTimeOffset2Sec(GetLastUseTime().AddSeconds(GetDuration() + cd)), 0f);
    }

    public override Price GetLockPrice()
    {
        int gardenLevel = Session.gardenLevel;
        // Each missing level adds unlockAheadIncrease. Base 100, increase 50, minimum 10 and three
        // levels short give 100 + 150 + 10 = 260; once the level is reached, the price is 110.
        int offset = Mathf.Max(unlockLevel - gardenLevel, 0);
        return new Price(unlockAheadPrice.priceType, unlockAheadPrice.value + unlockAheadIncrease * offset + unlockAheadMini);
    }

    public override Price GetUnlockPrice()
    {
        return unlockPrice;
    }

    public override Price GetUpgradePrice()
    {
        // A save record is required, since save.level is read directly.
        var save = ControlManager.GetSaveData(this);
        var type = upgradePrice.priceType;
        int level = 1;
        double value = upgradePrice.value;
        // The formula runs save.level - 1 times, with the previous value as a. With base 100,
        // formula a*2 and level 3, the price is 400; level 1 keeps the base.
        while (level < save.level)
        {
            value = Auxiliary.FmlParse(upgradeFormula, new string[]{ "a", value.ToString() });
            level++;
        }
        return new Price(type, value);
    }

    //技能花费价格
    public override Price BuyPrice()
    {
        return usePrice;
    }

    public double GetCoinOne()
    {
        float value = 0f;
        float delta = 0f;
        float percent = 0f;
        // coinOnce parses into a fixed value or a percent. The fixed value takes precedence, and
        // when both are 0 the result is 0.
        ValueBuffParse(out value, out percent, coinOnce);
        if (!value.Equals(0f))
        {
            delta = value;
            UpgradeValue(ref delta, value, upgradeCoinOnce, GetLevel() - 1);
        }
        else if (!percent.Equals(0f))
        {
            delta = percent;
            UpgradeValue(ref delta, upgradeCoinOnce, GetLevel() - 1);
        }
        // The upgraded amount is scaled by the session's coin per person; for example, 2 × 50 =
        // 100.
        return delta * Session.coinPerPerson;
    }

    protected override string ModifyDescription(string desc, int offset)
    {
        float value = 0f;
        float delta = 0f;
        float percent = 0f;
        // Splitting on [ and ] puts each bracketed token into its own piece. Pieces without a
        // known token are copied as they are, and the brackets never reach the output.
        var strs = desc.Split(TransferLabel.OpenChar, TransferLabel.CloseChar);
        var sb = new System.Text.StringBuilder();
        for (int i = 0; i < strs.Length; i++)
        {
            // Any piece containing lv is dropped, whether it was bracketed or not.
            if (strs[i].Contains(TransferLabel.Level))
                continue;
            if (strs[i].Contains(TransferLabel.Person))
            {
                ValueBuffParse(out value, out percent, person);
                if (!value.Equals(0f))
                {
                    delta = value;
                    // offset adds preview levels on top of the current level, GetLevel() - 1.
                    UpgradeValue(ref delta, value, upgradePerson, GetLevel() - 1 + offset);
                    UpgradeUnit(ref delta, strs[i]);
                    // A fractional part is rounded away in the text but flagged with +, so 2.4
                    // shows as 2+.
                    float decimals = delta % 1;
                    if (decimals > 0)
                        sb.Append(delta.ToString("0") + "+");
                    else
                        sb.Append(delta.ToString("0"));
                }
                else if (!percent.Equals(0f))
                {
                    delta = percent;
                    UpgradeValue(ref delta, upgradePerson, GetLevel() - 1 + offset);
                    // Percents print times 100 with no decimals, so 0.2 shows as 20%.
                    sb.Append(string.Format("{0:0}%", delta * 100));
                }
            }
            else if (strs[i].Contains(TransferLabel.Duration))
            {
                // Starts from the current-level duration, then applies offset more upgrade steps
                // on top.
                delta = GetDuration();
                UpgradeValue(ref delta, duration, upgradeDuration, offset);
                UpgradeUnit(ref delta, strs[i]);
                sb.Append(delta.ToString("0"));
            }
            else if (strs[i].Contains(TransferLabel.CoinOnce))
            {
                ValueBuffParse(out value, out percent, coinOnce);
                if (!value.Equals(0f))
                {
                    delta = value;
                    UpgradeValue(ref delta, value, upgradeCoinOnce, GetLevel() - 1 + offset);
                    // Both coin_once branches print a plain integer; the percent branch prints the
                    // raw value, not times 100.
                    sb.Append(delta.ToString("0"));
                }
                else if (!percent.Equals(0f))
                {
                    delta = percent;
                    UpgradeValue(ref delta, upgradeCoinOnce, GetLevel() - 1 + offset);
                    sb.Append(delta.ToString("0"));
                }
            }
            else if (strs[i].Contains(TransferLabel.DiamondOnce))
            {
                // The diamond amount is fixed and never scaled by level.
                sb.Append(diamondOnce.ToString("0"));
            }
            else if (strs[i].Contains(TransferLabel.CoinPerson))
            {
                // Works like the person branch but upgrades through upgrade_plus. A coin_person
                // entry that parses to neither a value nor a percent throws.
                ValueBuffParse(out value, out percent, coinPerPerson);
                if (!value.Equals(0f))
                {
                    delta = value;
                    UpgradeValue(ref delta, value, upgradePlus, GetLevel() - 1 + offset);
                    float decimals = delta % 1;
                    if (decimals > 0)
                        sb.Append(delta.ToString("0") + "+");
                    else
                        sb.Append(delta.ToString("0"));
                }
                else if (!percent.Equals(0f))
                {
                    delta = percent;
                    UpgradeValue(ref delta, upgradePlus, GetLevel() - 1 + offset);
                    sb.Append(string.Format("{0:0}%", delta * 100));
                }
                else
                    throw new System.Exception();
            }
            else
                sb.Append(strs[i]);
        }
        return sb.ToString();
    }
}
