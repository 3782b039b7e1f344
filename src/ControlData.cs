/*
 * Base class for configurable controls. It looks up localized names and descriptions keyed by
 * saveId and supplies default status, level and prices that subclasses override. It also turns the
 * coin-per-person and person config strings into numbers. A plain number is a flat value that
 * grows per level; a percent is a rate that, after growth, multiplies the garden record's own
 * value. The protected helpers parse these strings and apply the upgrade formulas, both for these
 * totals and for description text.
 */
using UnityEngine.Events;
using UnityEngine;
using ValsaNor;

public class ControlData : ConfigData
{
	public enum ControlClass
	{
		Garden = 1,
		Elf,
		Magic,
		Shop,
		Promotion
	}

	public virtual string saveId
	{
		get
		{
			return string.Empty;
		}
	}

	public virtual string name
	{
		get
		{
			return Language.GetStr("SkillName", saveId);
		}
	}

	public virtual string description
	{
		get
		{
			// Offset 0 fills the description with current-level numbers; descriptionNextLevel
			// passes 1 to preview the next level.
			return ModifyDescription(Language.GetStr("SkillDesc", saveId), 0);
		}
	}

	public virtual string descriptionNextLevel
	{
		get
		{
			return ModifyDescription(Language.GetStr("SkillDesc", saveId), 1);
		}
	}

	public ControlClass controlClass
	{
		get;
		protected set;
	}
	
	public int controlIndex
	{
		get;
		protected set;
	}

    public string coinPerPerson
    {
        get;
        protected set;
    }

    public string person
    {
        get;
        protected set;
    }

	public string upgradePlus
    {
        get;
        protected set;
    }
	
	public string upgradePerson
	{
		get;
		protected set;
	}

    public virtual string GetIcon()
    {
        return string.Empty;
    }

    public virtual string GetLabel()
    {
        return string.Empty;
    }

	public virtual ControlSaveData.SkillType GetSkillType()
	{
		return ControlSaveData.SkillType.Skill;
	}

	public virtual ControlSaveData.Status GetStatus()
	{
		return ControlSaveData.Status.Lock;
	}

    public virtual ControlSaveData.BarStatus GetBarStatus()
    {
        return ControlSaveData.BarStatus.Buy;
    }

	public virtual int GetLevel()
	{
		// A missing save record counts as level 0, which GetCoinPerson and GetPerson treat as not
		// owned.
		ControlSaveData data = ControlManager.GetSaveData(this);
		if (null != data)
		{
			return data.level;
		}

		return 0;
	}
	
	public virtual int GetUnlockLevel()
	{
		return 0;
	}
	
	public virtual Price GetLockPrice()
	{
		return null;
	}

	public virtual Price GetUnlockPrice()
	{
		return null;
	}
	
	public virtual Price GetUpgradePrice()
	{
		return null;
	}

	public virtual Price BuyPrice()
	{	
		return Price.None;
	}

    public float GetCoinPerson()
    {
        if (GetLevel() == 0)
        {
            return 0f;
        }

		float r = 0f;

		float value = 0f;
		float buff = 0f;
		ValueBuffParse(out value, out buff, coinPerPerson);
		if (!value.Equals(0f))
		{
			r = value;

			// Flat growth example: coinPerPerson "10" with upgradePlus "2" at level 4 gives 10 +
			// 2*3 = 16.
			UpgradeValue(ref r, value, upgradePlus, GetLevel() - 1);

			return r;
		}
		else if (!buff.Equals(0f))
		{
			r = buff;

			UpgradeValue(ref r, upgradePlus, GetLevel() - 1);
			// Percent growth example: "5%" with upgradePlus "1%" at level 3 gives 0.05 + 0.01*2 =
			// 0.07 of the garden's coin per person.
			return ControlManager.GetGardenData().GetCoinPerson() * r;
		}

        return 0f;
    }

    public float GetPerson()
    {
        if (GetLevel() == 0)
        {
            return 0f;
        }

		float r = 0f;

		float value = 0f;
		float buff = 0f;
		ValueBuffParse(out value, out buff, person);
		if (!value.Equals(0f))
		{
			r = value;

			UpgradeValue(ref r, value, upgradePerson, GetLevel() - 1);
		}
		else if (!buff.Equals(0f))
		{
			r = buff;

			UpgradeValue(ref r, upgradePerson, GetLevel() - 1);
			return ControlManager.GetGardenData().GetPerson() * r;
		}

        // Reached with the grown flat value, or with 0 when the config parses to neither form.
        return r;
    }

	protected virtual string ModifyDescription(string desc, int offset)
	{
		return string.Empty;
	}

	protected void UpgradeUnit(ref float target, string fml)
	{
		if(fml.Contains("*"))
		{
			// Uses the text after the first separator, so a segment ending in *60 multiplies the
			// value by 60.
			target = target * float.Parse(fml.Split('*')[1]);
		}
		else if(fml.Contains("/"))
		{
			target = target / float.Parse(fml.Split('/')[1]);
		}
	}

	protected void UpgradeValue(ref float target, string fml, int offset)
	{
		if (target.Equals(0f))
		{
			return;
		}

		if (fml.Contains("%"))
		{
			// Only percent formulas apply here, with each level adding the percentage as a
			// fraction: "2%" at offset 3 adds 0.06. Plain numbers and a zero target leave the
			// value unchanged.
			target += float.Parse(fml.Replace("%", string.Empty)) / 100f * offset;
		}
	}

	protected void UpgradeValue(ref float target, float baseValue, string fml, int offset)
	{
		if (target.Equals(0f))
		{
			return;
		}

		if (string.IsNullOrEmpty(fml))
		{
			return;
		}

		if (fml.Contains("%"))
		{
			// A percent is taken relative to the base value, so base 10 with "5%" at offset 2 adds
			// 1. A plain number is added as is for each step.
			var rate = float.Parse(fml.Replace("%", string.Empty)) / 100f;
			target += baseValue * rate * offset;
		}
		else
		{
			target += float.Parse(fml) * offset;
		}
	}

	protected void UpgradeSkillCdBuff(ref float target, string fml, int offset)
	{
		if (fml.Contains("%"))
		{
			var rate = float.Parse(fml.Replace("%", string.Empty)) / 100f;

			for (int i = 0; i < offset; ++i)
			{
				// Each step closes a rate-sized share of the gap to 1. For example, 0.2 at 10%
				// over two steps gives 0.28, then 0.352. The value approaches 1 but does not reach
				// it while the rate is below 100%.
				target += (1 - target)  * rate;
			}
		}
	}

	protected void ValueBuffParse(out float value, out float buff, string str)
	{
		if (str.Contains("%"))
		{
			// "25%" becomes a buff of 0.25 with a value of 0; anything else is read as a flat
			// value with a buff of 0.
			var rate = float.Parse(str.Replace("%", string.Empty)) / 100f;
			buff = rate;
			value = 0f;
		}
		else
		{
			buff = 0f;
			value = StringUtil.ToFloat(str);
		}
	}
}

/// <summary>
/// A concrete subclass, because Unity serializes and shows in the Inspector only non-generic
/// UnityEvent types.
/// </summary>
public class ControlDataEvent : UnityEvent<ControlData> { }
