/*
 * Holds one ability's settings, read from an XML element, and turns them into game state. That
 * state covers whether the ability is locked, the price to unlock it early or normally, the
 * upgrade price at its current level, and a localized description with level-dependent numbers
 * filled in. Init must run before any other member is used, because every property is set only
 * there. Status and prices combine this config with the saved level from ControlManager and the
 * garden level from Session. ModifyDescription uses the growth helpers in ControlData to compute
 * each displayed number.
 */
using System.Xml;
using UnityEngine;
using ValsaNor;

public class AbilityData : ControlData
{
	private string[] anims;
	
	public AbilityData()
	{
	}
	
	public override void Init(XmlElement xml)
	{
		base.Init(xml);
		
		controlClass = GetEnum<ControlClass>(xml, "class");
		controlIndex = GetInt(xml, "class_id");
		
		coinPerPerson = GetString(xml, "coin_person");
		person = GetString(xml, "person");
		
		skillCD = GetString(xml, "skill_cd");
		
		unlockLevel = GetInt(xml, "unlock_lv");
		unlockAheadPrice = new Price(GetEnum<Price.PriceType>(xml, "unlock_ahead_cur"), GetDouble(xml, "unlock_ahead_mini"));
		unlockAheadIncrease = GetLong(xml, "unlock_ahead_delta");
		unlockAheadMini = GetDouble(xml, "unlock_ahead_minimun");
		unlockPrice = new Price(GetEnum<Price.PriceType>(xml, "unlock_cur"), GetDouble(xml, "unlock_amnt"));
		unlockPos = GetInt(xml, "unlock_pos");
		
		upgradePrice = new Price(GetEnum<Price.PriceType>(xml, "upgrade_cur"), GetDouble(xml, "upgrade_amnt"));
		upgradeFormula = GetString(xml, "upgrade_fml");
		upgradePlus = GetString(xml, "upgrade_plus");
		upgradePerson = GetString(xml, "upgrade_person");
		upgradeCD = GetString(xml, "upgrade_cd");
		
		icon = GetString(xml, "icon");
		
		// The anim attribute holds two comma-separated parts, type then name, and parts beyond the
		// second are ignored. With fewer than two parts both are set to empty, so the ability is
		// indexed as neither an item nor an elf.
		anims = GetSplit(xml, "anim", ',');
		if(anims.Length >= 2)
		{
			animType = anims[0];
			animName = anims[1];
		}
		else
		{
			animName = animType = string.Empty;
		}
	}
	
	public override string saveId
	{ 
		get
		{
			// Used as the key for the SkillName and SkillDesc language lookups in ControlData; for
			// example, id 7 gives "Ability7".
			return "Ability" + id;
		}
	}
	
	public string skillCD
	{
		get;
		private set;
	}
	
	public int unlockLevel
	{
		get;
		private set;
	}
	
	public Price unlockAheadPrice
	{
		get;
		private set;
	}
	
	public long unlockAheadIncrease
	{
		get;
		private set;
	}
	
	public double unlockAheadMini
	{
		get;
		private set;
	}
	
	public Price unlockPrice
	{
		get;
		private set;
	}
	
	public int unlockPos
	{
		get;
		private set;
	}
	
	public Price upgradePrice
	{
		get;
		private set;
	}
	
	public string upgradeFormula
	{
		get;
		private set;
	}
	
	public string upgradeCD
	{
		get;
		private set;
	}
	
	public string icon
	{
		get;
		private set;
	}
	
	public string animType
	{
		get;
		private set;
	}
	
	public string animName
	{
		get;
		private set;
	}

	public override ControlSaveData.SkillType GetSkillType()
	{
		return ControlSaveData.SkillType.Ability;
	}

    public override string GetIcon()
    {
        return icon;
    }

    public override int GetUnlockLevel()
	{
		return unlockLevel;
	}
    
	public override ControlSaveData.Status GetStatus()
	{
		// A saved status other than Lock wins outright. Only a missing or locked record falls
		// through to the level and price checks.
		ControlSaveData data = ControlManager.GetSaveData(this);
		if (null != data && ControlSaveData.Status.Lock != data.status)
		{
			return data.status;
		}

		if(Session.gardenLevel < unlockLevel)
		{
			return ControlSaveData.Status.Lock;
		}
		else if(Price.PriceType.None == unlockPrice.priceType)
		{
			// With no unlock currency there is nothing to buy, so once the level is reached the
			// ability goes straight to the upgrade state.
			return ControlSaveData.Status.Upgrade;
		}

		return ControlSaveData.Status.UnLock;
	}
	
	public override Price GetLockPrice()
	{
		// The early-unlock cost grows with each missing level. For example, unlock level 10,
		// garden level 7, base 100, increase 20 and minimum 5 give 100 + 20*3 + 5 = 165. At or
		// above the unlock level the delta is clamped to 0, leaving base plus minimum.
		int deltaLevel = Mathf.Max(unlockLevel - Session.gardenLevel, 0);
		return new Price(unlockAheadPrice.priceType, unlockAheadPrice.value + unlockAheadIncrease * deltaLevel + unlockAheadMini);
	}

	public override Price GetUnlockPrice()
	{
		return unlockPrice;
	}

	public override Price GetUpgradePrice()
	{
		ControlSaveData data = ControlManager.GetSaveData(this);
		
		Price.PriceType priceType = upgradePrice.priceType;
		// The formula runs level - 1 times, each time with "a" replaced by the previous price.
		// Level 1 costs the configured amount, and level 3 applies the formula twice. A save
		// record must exist, because its level is read directly.
		int i = 1;
		double val = upgradePrice.value;
		for(; i < data.level; ++i)
		{
			val = Auxiliary.FmlParse(upgradeFormula, "a", val.ToString());
		}
		
		return new Price(priceType, val);
	}

	protected override string ModifyDescription(string desc, int offset)
	{
		float r = 0f;
		float value = 0f;
		float buff = 0f;

		// Splitting on both bracket characters removes them, leaving plain text and tag bodies in
		// turn. Each tag body is replaced by a computed number, and plain text is copied
		// unchanged.
		string[] splits = desc.Split(TransferLabel.OpenChar, TransferLabel.CloseChar);
		
		System.Text.StringBuilder builder = new System.Text.StringBuilder();

		for (int i = 0; i < splits.Length; ++i)
		{
			// Level tags are left out of the output entirely.
			if (splits[i].Contains(TransferLabel.Level))
			{
				continue;
			}
			else if (splits[i].Contains(TransferLabel.Person))
			{
				ValueBuffParse(out value, out buff, person);
				if (!value.Equals(0f))
				{
					r = value;

					// offset is 0 for the current level and 1 for the next, so the number of
					// growth steps is GetLevel() - 1 + offset.
					UpgradeValue(ref r, value, upgradePerson, GetLevel() - 1 + offset);
					// The tag body may end in a *n or /n suffix, which rescales the number for
					// display.
					UpgradeUnit(ref r, splits[i]);

					// A fractional result is shown rounded with a trailing "+"; for example, 12.4
					// prints as "12+".
					float decimals = r % 1;
					if (decimals > 0f)
					{
						builder.Append(r.ToString("0") + "+");
					}
					else
					{
						builder.Append(r.ToString("0"));
					}
				}
				else if (!buff.Equals(0f))
				{
					r = buff;

					UpgradeValue(ref r, upgradePerson, GetLevel() - 1 + offset);
					// Percent values are stored as fractions, so 0.15 prints as "15%".
					builder.Append(string.Format("{0:0}%", r * 100f));
				}
			}
			else if (splits[i].Contains(TransferLabel.SkillCD))
			{
				ValueBuffParse(out value, out buff, skillCD);
				if (!value.Equals(0f))
				{
					r = value;

					UpgradeValue(ref r, value, upgradeCD, GetLevel() - 1 + offset);
					UpgradeUnit(ref r, splits[i]);

					builder.Append(r.ToString("0"));
				}
				else if (!buff.Equals(0f))
				{
					r = buff;

					// Cooldown percent buffs compound toward 100% with each level instead of
					// growing linearly.
					UpgradeSkillCdBuff(ref r, upgradeCD, GetLevel() - 1 + offset);
					builder.Append(string.Format("{0:0}%", r * 100f));
				}
			}
			else if (splits[i].Contains(TransferLabel.CoinPerson))
			{
				ValueBuffParse(out value, out buff, coinPerPerson);
				if (!value.Equals(0f))
				{
					r = value;

					UpgradeValue(ref r, value, upgradePlus, GetLevel() - 1 + offset);

					float decimals = r % 1;
					if (decimals > 0f)
					{
						builder.Append(r.ToString("0") + "+");
					}
					else
					{
						builder.Append(r.ToString("0"));
					}
				}
				else if (!buff.Equals(0f))
				{
					r = buff;

					UpgradeValue(ref r, upgradePlus, GetLevel() - 1 + offset);
					builder.Append(string.Format("{0:0}%", r * 100f));
				}
				else
				{
					// A coin tag whose config parses to neither a flat value nor a percent is
					// treated as a configuration error.
					throw new System.Exception();
				}
			}
			else
			{
				builder.Append(splits[i]);
			}
		}

		return builder.ToString();
	}
}
