/*
 * Groups every config tier of one achievement type and tracks which tier is current and how far
 * the player has got toward it. Tiers are appended in load order. Update moves the current tier
 * past claimed ones, AddValue raises progress and persists it, and Reward pays out the current
 * tier once its goal is met.
 */
using System.Collections.Generic;
using ValsaNor;
using UnityEngine.UI;
using UnityEngine;

public class AchieveItemData
{
    public AchieveData.AchieveType achieveType { get; private set; }
    private List<AchieveData> dataList;
    /// <summary>
    /// Starts as the first tier added and is reset by Update; most methods dereference it, so at
    /// least one tier must be added before use.
    /// </summary>
    private AchieveData currentData;
    private double _currentValue;
    public AchieveItemData(AchieveData.AchieveType achieveType)
    {
        this.achieveType = achieveType;
        dataList = new List<AchieveData>();
    }

    public void Add(AchieveData achieveData)
    {
        dataList.Add(achieveData);
        if (currentData == null)
        {
            currentData = achieveData;
        }
    }

    private double currentValue
    {
        get
        {
            // For Garden, CoinHave, FlowerType and Clothes the getter returns a live figure, so
            // whatever is written to _currentValue is never read back for them.
            if (!AchieveData.IsSaveType(achieveType))
            {
                switch (achieveType)
                {
                    case AchieveData.AchieveType.Garden:
                        return Session.gardenLevel;
                    case AchieveData.AchieveType.CoinHave:
                        return (long)Session.myUserData.coin;
                    case AchieveData.AchieveType.FlowerType:
                        return ConfigHelper.GetManager<FlowerManager>().GetUnlockedDataNumber(); 
                    case AchieveData.AchieveType.Clothes:
                        return ConfigHelper.GetManager<DressManager>().GetPossessedCount();
                    default:                        
                        break;
                }               
            }
            return _currentValue;
        }
        set
        {
            _currentValue = value;
        }
    }

    public void SetValue(long value)
    {
        currentValue = value;   
    }

    public void AddValue(double value)
    {
        var before = GetProgress();
        currentValue += value;
        if (currentData.IsSaveType())
        {
            SaveManager.mySaveData.SaveAchieveData(achieveType.ToString(), ((long)currentValue).ToString());
        }
        var after = GetProgress();

        // Fires only on the call that changes progress and lands exactly on full, e.g. 0.9 to 1;
        // adding more while already at 1 leaves before equal to after.
        if (!before.Equals(after))
        {
            if (after.Equals(1f))
            {
                ConfigHelper.GetManager<AchieveManager>().AchieveAvailabled.Invoke();
            }
        }
    }

    /// <summary>
    /// 构建进度
    /// </summary>
    public void Update(List<string> gotList)
    {
        currentData = null;
        for (int i = 0; i < dataList.Count; i++)
        {
            var achieve = dataList[i];
            // Skips a tier only when it is claimed, flagged delete and not last, so the last tier
            // stays current even after being claimed. With tiers A, B, C and A claimed and
            // deletable, B becomes current; if A is claimed but not deletable, A stays.
            if (gotList.Contains(achieve.id) && achieve.delete && i < dataList.Count - 1)
            {
                continue;
            }
            currentData = achieve;
            break;
        }
    }

    public bool Reward()
    {
        if (currentValue >= currentData.value)
        {
            // No diamonds or coins are added when SaveAchieveGot returns false.
            if (SaveManager.mySaveData.SaveAchieveGot(currentData.id))
            {
                Session.myUserData.diamond += currentData.diamond;
                Session.myUserData.AddCoin(currentData.coin);
                SoundManager.PlayEffect("CurrentClip", 1f);
                return true;
            }
        }
        return false;
    }

    public float GetProgress()
    {
        // Ratio of progress to the tier goal, clamped to 0..1: 30 of 50 gives 0.6, and 80 of 50
        // gives 1.
        return Mathf.Clamp01((float)currentValue / currentData.value);
    }

    public string GetName()
    {
        return Language.GetStr("AchieveName", "Achieve" + currentData.id);
    }

    public string GetDescription()
    {
        return Language.GetStr("AchieveDesc", "Achieve" + currentData.id).Replace("[&value&]", currentData.value.ToString());
    }

    public long GetDiamond()
    {
        return currentData.diamond;
    }

    public long GetCoin()
    {
        return currentData.coin;
    }

    public void SetIcon(Image img)
    {
        SpriteCache.GetSprite("Sprite/Icon/" + currentData.icon, currentData.icon, delegate (Sprite sprite)
        {
            img.sprite = sprite;
        });
    }
}
