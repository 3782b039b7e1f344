/*
 * Combines the skill, ability and pack config managers into one view of control items and keeps
 * each item's save record in a map keyed by saveId, which is loaded from the current save on first
 * use. Every state change (unlock, upgrade, buy, skill use) gets its record through GetSaveData,
 * changes it, writes the whole map back with Save, and then raises one or more of the static
 * events. The public RewardCoin pays coin for the time since the stored quit time. It splits that
 * span at skill start and end boundaries, sums person × coin-per-person × seconds for each piece,
 * and then applies flower buffs and the offline formula. Save needs the map to exist already,
 * through InitSaveData, Reload or an earlier GetSaveData.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System;
using ValsaNor;

public class ControlManager
{
    /// <summary>
    /// Raised after Unlock, Upgrade, Buy, EarlyUnlock and the Lock to UnLock step in
    /// CheckUnlockList, with the affected item.
    /// </summary>
    public static ControlDataEvent ControlDataStatusChanged = new ControlDataEvent();
    /// <summary>
    /// Raised only by Unlock, just before ControlDataStatusChanged for the same item.
    /// </summary>
    public static ControlDataEvent ControlDataUnlocked = new ControlDataEvent();
    /// <summary>
    /// Raised only by UseSkill, and only when the skill was actually used.
    /// </summary>
    public static ControlDataEvent SkillUsed = new ControlDataEvent();
    /// <summary>
    /// Raised only by Upgrade, after ControlDataStatusChanged.
    /// </summary>
    public static ControlDataEvent ControlDataUpgrade = new ControlDataEvent();

    /// <summary>
    /// Null until InitSaveData runs, either directly, through Reload, or lazily from GetSaveData.
    /// </summary>
    private static DictList<string, ControlSaveData> saveDataList;

    /// <summary>
    /// Concatenates this class's entries from the skill, ability and pack managers, then sorts them
    /// by ascending controlIndex. List.Sort is not stable, so entries that share an index may come
    /// back in any order.
    /// </summary>
    public static List<ControlData> GetDataList(ControlData.ControlClass controlClass)
    {
        List<ControlData> list = new List<ControlData>();

        ConfigHelper.GetManager<SkillManager>().MergeByClass(controlClass, list);
        ConfigHelper.GetManager<AbilityManager>().MergeByClass(controlClass, list);
        ConfigHelper.GetManager<PackManager>().MergeByClass(controlClass, list);

        list.Sort(delegate (ControlData a, ControlData b)
        {
            if (a.controlIndex < b.controlIndex)
                return -1;
            else if (a.controlIndex > b.controlIndex)
                return 1;
            else
                return 0;
        });

        return list;
    }

    public static ControlData GetAbilityData(string id)
    {
        return ConfigHelper.GetManager<AbilityManager>().GetData(id);
    }

    /// <summary>
    /// Replaces the whole map, so any unsaved in-memory changes are discarded. A null node list
    /// leaves an empty map.
    /// </summary>
    public static void InitSaveData(XmlNodeList nodeList)
    {
        saveDataList = new DictList<string, ControlSaveData>();

        if (nodeList != null)
        {
            for (int i = 0; i < nodeList.Count; i++)
            {
                ControlSaveData data = new ControlSaveData(nodeList[i] as XmlElement);
                saveDataList.Add(data.id, data);
            }
        }
    }

    /// <summary>
    /// Returns the existing record, or creates and registers one, so the result is never null and
    /// the next Save persists it. A new record starts at status Lock (the enum default), level 0
    /// and a use time one day in the past.
    /// </summary>
    public static ControlSaveData GetSaveData(ControlData controlData)
    {
        if (saveDataList == null)
            InitSaveData(SaveManager.currentSaveData.LoadSkillList());

        ControlSaveData csd = saveDataList.GetValueByKey(controlData.saveId);
        if (csd == null)
        {
            csd = new ControlSaveData(controlData.saveId, controlData.GetSkillType());
            saveDataList.Add(controlData.saveId, csd);
        }

        return csd;
    }

    /// <summary>
    /// Writes every record in the map, not only the ones that changed.
    /// </summary>
    public static void Save()
    {
        List<ControlSaveData> list = new List<ControlSaveData>();
        saveDataList.MergeTo(list);

        SaveManager.currentSaveData.SaveSkillList(list);
    }

    /// <summary>
    /// Drops the in-memory records and rereads them from the current save.
    /// </summary>
    public static void Reload()
    {
        InitSaveData(SaveManager.currentSaveData.LoadSkillList());
    }

    /// <summary>
    /// Walks the classes in enum order and each class in controlIndex order. It returns the first
    /// item that either has status UnLock with a coin unlock price, or status Upgrade with a coin
    /// upgrade price, where that price is strictly below the current coin. With 100 coin, a price
    /// of 100 is skipped and a price of 99 is returned. Returns null when nothing matches.
    /// </summary>
    public static ControlData GetTopAvailable()
    {
        double money = Session.myUserData.coin;
        List<ControlData.ControlClass> classList = EnumHelper.GetEnumValues<ControlData.ControlClass>();

        for (int i = 0; i < classList.Count; i++)
        {
            ControlData.ControlClass controlClass = classList[i];
            List<ControlData> dataList = GetDataList(controlClass);

            for (int j = 0; j < dataList.Count; j++)
            {
                ControlData data = dataList[j];
                switch (data.GetStatus())
                {
                    case ControlSaveData.Status.UnLock:
                        if (data.GetUnlockPrice().priceType == Price.PriceType.Coin && data.GetUnlockPrice().value < money)
                            return data;
                        break;
                    case ControlSaveData.Status.Upgrade:
                        if (data.GetUpgradePrice().priceType == Price.PriceType.Coin && data.GetUpgradePrice().value < money)
                            return data;
                        break;
                }
            }
        }

        return null;
    }

    public static List<AbilityData> GetGardenItemList()
    {
        return ConfigHelper.GetManager<AbilityManager>().GetItemList();
    }

    public static AbilityData GetGardenItem(string anim)
    {
        return ConfigHelper.GetManager<AbilityManager>().GetItemByAnim(anim);
    }

    public static List<AbilityData> GetElfList()
    {
        return ConfigHelper.GetManager<AbilityManager>().GetElfList();
    }

    public static AbilityData GetElf(string anim)
    {
        return ConfigHelper.GetManager<AbilityManager>().GetElfByAnim(anim);
    }

    /// <summary>
    /// A coin-priced item goes straight through the full Unlock (level 1). Any other item is only
    /// marked UnLock and keeps its level.
    /// </summary>
    public static void EarlyUnlock(ControlData data)
    {
        Debuger.Log("early unlock " + data.saveId);

        ControlSaveData saveData = GetSaveData(data);

        if (data.GetUnlockPrice().priceType == Price.PriceType.Coin)
            Unlock(data);
        else
        {
            saveData.status = ControlSaveData.Status.UnLock;
            Save();

            ControlDataStatusChanged.Invoke(data);
        }
    }

    /// <summary>
    /// Sets level to 1. The status becomes Buy when the upgrade price is in coin and Upgrade
    /// otherwise. The garden check compares references with the ability manager's garden entry.
    /// </summary>
    public static void Unlock(ControlData data)
    {
        Debuger.Log("unlock " + data.saveId);

        ControlSaveData saveData = GetSaveData(data);

        if (data.GetUpgradePrice().priceType == Price.PriceType.Coin)
            saveData.status = ControlSaveData.Status.Buy;
        else
            saveData.status = ControlSaveData.Status.Upgrade;

        saveData.level = 1;
        Save();

        ControlDataUnlocked.Invoke(data);
        ControlDataStatusChanged.Invoke(data);

        if (data == GetGardenData())
        {
            Session.GardenLevelChanged.Invoke();
            SDKUtil.GetInstance().SetRoleInfo("levelUp");
        }
    }

    /// <summary>
    /// Raises the level by one and sets status to Upgrade. A garden upgrade also unlocks the
    /// abilities tied to the new garden level and counts a Garden achievement. An Elf upgrade
    /// counts an ElfLevel achievement.
    /// </summary>
    public static void Upgrade(ControlData data)
    {
        Debuger.Log("upgrade " + data.saveId);

        ControlSaveData saveData = GetSaveData(data);
        saveData.status = ControlSaveData.Status.Upgrade;
        saveData.level++;

        Save();

        if (data == GetGardenData())
        {
            Session.GardenLevelChanged.Invoke();
            // Fetches the abilities tied to the garden's new level so that CheckUnlockList can
            // open them.
            List<ControlData> unlockList = ConfigHelper.GetManager<AbilityManager>().GetUnlockDatas(saveData.level);
            CheckUnlockList(unlockList);
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.Garden, 1);
            SDKUtil.GetInstance().SetRoleInfo("levelUp");
        }

        if (data.controlClass == ControlData.ControlClass.Elf)
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.ElfLevel, 1);

        ControlDataStatusChanged.Invoke(data);
        ControlDataUpgrade.Invoke(data);
    }

    /// <summary>
    /// Ignores a null list and any item whose level is already above 0. Coin-priced items are fully
    /// unlocked. Others move from Lock to UnLock, so an item that is already UnLock raises no
    /// second event.
    /// </summary>
    static void CheckUnlockList(List<ControlData> list)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                ControlData d = list[i];

                if (d.GetLevel() == 0)
                {
                    if (d.GetUnlockPrice().priceType == Price.PriceType.Coin)
                        Unlock(d);
                    else if (GetSaveData(d).status == ControlSaveData.Status.Lock)
                    {
                        // GetSaveData returns the same record that is stored in the map, so this
                        // change is included in the following Save.
                        GetSaveData(d).status = ControlSaveData.Status.UnLock;
                        Save();

                        ControlDataStatusChanged.Invoke(d);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skills go to UseSkill. A locked pack can be claimed only once: the first claim raises its
    /// level from 0 to 1, and later claims return with no reward and no event. An unlocked pack
    /// pays out on every call. The status event fires for every item that does not return early,
    /// including skills whose use was refused.
    /// </summary>
    public static void Buy(ControlData data)
    {
        if (data is SkillData)
            UseSkill(data as SkillData);
        else if (data is PackData)
        {
            PackData packData = data as PackData;

            if (packData.locked)
            {
                if (packData.GetLevel() == 0)
                {
                    // The level doubles as the marker that a locked pack has already been claimed.
                    GetSaveData(packData).level++;

                    Save();
                }
                else
                    return;
            }

            double coinCount = 0;
            double diamondNumber = 0;
            string[] flowerIds = null;

            if (packData.HasCoin())
            {
                // The coin amount comes from the pack's formula evaluated with the current
                // coin-per-person.
                coinCount = packData.GetCoin();
                Session.myUserData.AddCoin(coinCount);
            }
            if (packData.diamond > 0)
            {
                diamondNumber = packData.diamond;
                Session.myUserData.diamond += diamondNumber;
            }
            if (packData.flowers.Length > 0)
            {
                flowerIds = packData.flowers;
                FlowerManager fm = ConfigHelper.GetManager<FlowerManager>();

                // Adds one of each listed flower, so a flower id listed twice gives two.
                for (int i = 0; i < flowerIds.Length; i++)
                    fm.AddOwn(flowerIds[i], 1);
            }

            // For packs, the award panel is shown even when every reward is zero.
            ChestAwardPanel.Create(coinCount, diamondNumber, flowerIds);
        }

        ControlDataStatusChanged.Invoke(data);
    }

    /// <summary>
    /// Proceeds only when both the cooldown and the active duration are at or below zero. It then
    /// records the current time as useTime, saves, and grants the one-off coin and diamonds.
    /// Otherwise it only logs an error and changes nothing.
    /// </summary>
    public static void UseSkill(SkillData data)
    {
        Debuger.Log("use skill " + data.saveId);

        if (data.GetCD() <= 0 && data.GetSkillDuration() <= 0)
        {
            ControlSaveData saveData = GetSaveData(data);
            saveData.useTime = DateTime.Now;
            Save();

            double coinCount = 0;
            double diamondNumber = 0;

            if (!data.coinOnce.Empty())
            {
                coinCount = data.GetCoinOne();
                Session.myUserData.AddCoin(coinCount);
            }
            if (data.diamondOnce > 0)
            {
                diamondNumber = data.diamondOnce;
                Session.myUserData.diamond += diamondNumber;
            }

            SoundManager.PlayEffect("SkillClip");

            // Unlike Buy, the panel appears only when something was actually awarded.
            if (coinCount > 0 || diamondNumber > 0)
                ChestAwardPanel.Create(coinCount, diamondNumber);

            SkillUsed.Invoke(data);

            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.Skill, 1);
        }
        else
        {
            Debuger.LogError("can not use skill");
        }
    }

    public static AbilityData GetGardenData()
    {
        return ConfigHelper.GetManager<AbilityManager>().GetGardenData();
    }

    /// <summary>
    /// Pack entries are included only if they have a coin-per-person value and a level above 0.
    /// </summary>
    public static List<ControlData> GetCoinPersonAdditionList()
    {
        List<ControlData> list = new List<ControlData>();

        ConfigHelper.GetManager<SkillManager>().MergeByCoinPersonAddition(list);
        ConfigHelper.GetManager<AbilityManager>().MergeByCoinPersonAddition(list);
        ConfigHelper.GetManager<PackManager>().MergeByCoinPersonAddition(list);

        return list;
    }

    /// <summary>
    /// Packs are not part of this list, although GetPersonAddition does add their value.
    /// </summary>
    public static List<ControlData> GetPersonAdditionList()
    {
        List<ControlData> list = new List<ControlData>();

        ConfigHelper.GetManager<SkillManager>().MergeByPersonAddition(list);
        ConfigHelper.GetManager<AbilityManager>().MergeByPersonAddition(list);

        return list;
    }

    public static float GetCoinPersonAddition()
    {
        float value = 0;
        value += ConfigHelper.GetManager<SkillManager>().GetCoinPersonAddition();
        value += ConfigHelper.GetManager<AbilityManager>().GetCoinPersonAddition();
        value += ConfigHelper.GetManager<PackManager>().GetCoinPersonAddition();

        return value;
    }

    public static float GetPersonAddition()
    {
        float value = 0;
        value += ConfigHelper.GetManager<SkillManager>().GetPersonAddition();
        value += ConfigHelper.GetManager<AbilityManager>().GetPersonAddition();
        value += ConfigHelper.GetManager<PackManager>().GetPersonAddition();

        return value;
    }

    /// <summary>
    /// Ability and pack bonuses plus the garden's base coin-per-person. Skills are left out because
    /// their effect depends on the time.
    /// </summary>
    public static double GetStaticCoinPerson()
    {
        AbilityManager abilityManager = ConfigHelper.GetManager<AbilityManager>();
        PackManager packManager = ConfigHelper.GetManager<PackManager>();

        return abilityManager.GetCoinPersonAddition() + packManager.GetCoinPersonAddition() + abilityManager.GetGardenData().GetCoinPerson();
    }

    /// <summary>
    /// Adds the skill contribution that is active at this moment.
    /// </summary>
    public static double GetCoinPersonNow()
    {
        return GetStaticCoinPerson() + ConfigHelper.GetManager<SkillManager>().GetCoinPerson(DateTime.Now);
    }

    /// <summary>
    /// 发放回合离线奖励
    /// </summary>
    public static void RewardCoin()
    {
        // A garden at level 0 earns nothing, and the quit time is not updated in that case.
        AbilityData gardenData = GetGardenData();
        if (gardenData.GetLevel() == 0)
            return;

        DateTime preTime = SaveManager.mySaveData.LoadQuitTime();
        DateTime currentTime = DateTime.Now;

        // A quit time at or after now, such as after a clock change, pays nothing.
        if (currentTime <= preTime)
            return;

        OfflineData od = null;
        bool useLimit = false;

        // Under 10 seconds returns before SaveQuitTime, so those seconds carry over to the next
        // call.
        float timeDeleta = GameTime.DateTimeDeleta2Sec(currentTime, preTime);
        if (timeDeleta < 10)
            return;

        // 离线时间超过5分钟才会操作离线奖励加成
        if (timeDeleta > 300)
        {
            // Beyond 300 seconds the offline config is used. Elapsed time above its timeLimit is
            // cut at timeLimit seconds, and useLimit tells the panel that this happened.
            od = ConfigHelper.GetManager<OfflineManager>().GetData();

            if (od != null && timeDeleta > od.timeLimit)
            {
                currentTime = preTime.AddSeconds(od.timeLimit);
                useLimit = true;
            }
        }
        else
        {
            // From 10 to 300 seconds only 10 seconds are paid, and od stays null, so CoinAdd is
            // shown. An elapsed time of 120 s therefore pays for 10 s.
            currentTime = preTime.AddSeconds(10);
        }

        SkillManager skillManager = ConfigHelper.GetManager<SkillManager>();
        AbilityManager abilityManager = ConfigHelper.GetManager<AbilityManager>();
        PackManager packManager = ConfigHelper.GetManager<PackManager>();

        float total = 0;
        float totalViewPerson = 0;
        // The static rates are read once at their current levels and used for the whole span.
        float abilityPerson = abilityManager.GetPersonAddition();
        float packPerson = packManager.GetPersonAddition();
        float gardenPerson = gardenData.GetPerson();
        float staticPerson = abilityPerson + packPerson + gardenPerson;

        float abilityCoin = abilityManager.GetCoinPersonAddition();
        float packCoin = packManager.GetCoinPersonAddition();
        float gardenCoin = gardenData.GetCoinPerson();
        float staticCoin = abilityCoin + packCoin + gardenCoin;

        // The planted flowers' coinBuff values are added up and later applied as total × (1 +
        // buff). With a total of 1000 and buffs of 0.1 and 0.1, the result is 1200.
        float buff = 0;
        FlowerManager flowerManager = ConfigHelper.GetManager<FlowerManager>();
        List<string> flowerList = flowerManager.GetPlantFlowers();
        for (int i = 0; i < flowerList.Count; i++)
        {
            FlowerData fData = flowerManager.GetData(flowerList[i]);
            buff += fData.coinBuff;
        }

        // Caps the loop at about 200 segments; any time after that is not paid.
        int limit = 0;

        // Each segment runs from preTime to the next skill start or end, so the skill contribution
        // is treated as constant within it.
        while (preTime < currentTime)
        {
            DateTime skillNearestStart = skillManager.GetNearestSkillStart(preTime);
            DateTime skillNearestEnd = skillManager.GetNearestSkillEnd(preTime);

            // Both boundaries are at preTime, so no skill changes remain and the rest is paid as
            // one segment.
            if (skillNearestStart == preTime && skillNearestEnd == preTime)
            {
                total += RewardCoin(preTime, currentTime, staticPerson, staticCoin, skillManager);
                totalViewPerson += GetViewPerson(preTime, currentTime, staticPerson, skillManager);
                break;
            }

            // A boundary equal to preTime means none of that kind remains, so the other one is next.
            DateTime next = skillNearestStart > preTime && (skillNearestStart < skillNearestEnd || skillNearestEnd == preTime) ? skillNearestStart : skillNearestEnd;

            // The next boundary is at or past the end, so this is the final segment.
            if (next >= currentTime)
            {
                total += RewardCoin(preTime, currentTime, staticPerson, staticCoin, skillManager);
                totalViewPerson += GetViewPerson(preTime, currentTime, staticPerson, skillManager);
                break;
            }
            else
            {
                total += RewardCoin(preTime, next, staticPerson, staticCoin, skillManager);
                totalViewPerson += GetViewPerson(preTime, next, staticPerson, skillManager);

                preTime = next;
            }

            limit++;
            if (limit > 200)
                break;
        }

        // buff还是接着计算
        total += total * buff;

        // With an offline config, the "c" variable of its formula is bound to the total, and the
        // result both replaces the total and is the amount credited.
        if (total > 0)
        {
            if (od != null)
            {
                total = (float)Auxiliary.FmlParse(od.addtionFml, new string[] { "c", total.ToString() });
                if (total > 0)
                    OfflineCoinPanel.Create(new Price(Price.PriceType.Coin, total), useLimit);
            }
            else
                CoinAdd.Create(total);

            Session.myUserData.AddCoin(total);
        }

        // Person-seconds, not buffed, are credited to the TotalPerson achievement.
        if (totalViewPerson > 0)
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.TotalPerson, totalViewPerson);

        // Stores the real current time rather than the clamped end, so the time cut off by the
        // limit is lost instead of carried over.
        SaveManager.mySaveData.SaveQuitTime(DateTime.Now);
    }

    /// <summary>
    /// 获得10分钟的收益
    /// </summary>
    public static float GetRewardCoinInTenMinutes()
    {
        // Estimates the next 600 seconds from now with the current static rates and the skills'
        // effect over that window. No flower buff or offline formula is applied.
        AbilityData gardenData = GetGardenData();
        SkillManager skillManager = ConfigHelper.GetManager<SkillManager>();
        AbilityManager abilityManager = ConfigHelper.GetManager<AbilityManager>();
        PackManager packManager = ConfigHelper.GetManager<PackManager>();

        float abilityPerson = abilityManager.GetPersonAddition();
        float packPerson = packManager.GetPersonAddition();
        float gardenPerson = gardenData.GetPerson();
        float staticPerson = abilityPerson + packPerson + gardenPerson;

        float abilityCoin = abilityManager.GetCoinPersonAddition();
        float packCoin = packManager.GetCoinPersonAddition();
        float gardenCoin = gardenData.GetCoinPerson();
        float staticCoin = abilityCoin + packCoin + gardenCoin;

        DateTime preTime = DateTime.Now;
        DateTime endTime = preTime.AddMinutes(10);

        return RewardCoin(preTime, endTime, staticPerson, staticCoin, skillManager);
    }

    /// <summary>
    /// (skill person + static person) × (skill coin-per-person + static coin) × seconds. For
    /// example, person 5, coin 2 and 60 s give 600.
    /// </summary>
    static float RewardCoin(DateTime startTime, DateTime endTime, float staticPerson, float staticCoinPerson, SkillManager skillManager)
    {
        float person = skillManager.GetPerson(startTime, endTime) + staticPerson;
        float coinPerson = skillManager.GetCoinPerson(startTime, endTime) + staticCoinPerson;
        float sec = GameTime.DateTimeDeleta2Sec(endTime, startTime);

        return person * coinPerson * sec;
    }

    /// <summary>
    /// Same as RewardCoin without the coin factor: person 5 over 60 s gives 300 person-seconds.
    /// </summary>
    static float GetViewPerson(DateTime startTime, DateTime endTime, float staticPerson, SkillManager skillManager)
    {
        float person = skillManager.GetPerson(startTime, endTime) + staticPerson;
        float sec = GameTime.DateTimeDeleta2Sec(endTime, startTime);

        return person * sec;
    }
}
