/*
 * Turns the formula strings held in AwardConfigData into concrete rewards and timings. AddData
 * keeps the loaded record in configData, which every other method reads, so nothing works until
 * config data has been added. Most methods feed the current garden level and sometimes a random
 * roll into Auxiliary.FmlParse. The chance methods compare a uniform roll in [0,1] against the
 * computed probability.
 */
using System;
using ValsaNor;

public class AwardConfigManager: ConfigManager {
    public AwardConfigData configData;
    protected override void AddData(ConfigData data) {
        base.AddData(data);
        configData = data as AwardConfigData;
    }
    public double GetDropGold() {
        int gardenLevel = Session.gardenLevel;
        float random = UnityEngine.Random.Range(0,1f);
        // The formula sees l as the garden level and r as a fresh roll in [0,1], so repeated calls
        // can return different amounts.
        return Auxiliary.FmlParse(configData.goldAwardFml,"l",gardenLevel.ToString(),"r",random.ToString());
    }
    public double GetDropDiamond() {
        // The value must be "min,max". The int overload of Range leaves out its upper bound, so
        // the +1 makes max reachable: "1,3" yields 1, 2 or 3.
        string[] args = configData.dropDiamondFml.Split(',');
        int min = int.Parse(args[0]);
        int max = int.Parse(args[1]);
        return UnityEngine.Random.Range(min,max+1);
    }
    public bool HasDropDiamond() {
        double probability = Auxiliary.FmlParse(configData.meetDiamondFml,"l",Session.gardenLevel.ToString());
        // A probability of 1 or more always succeeds.
        return UnityEngine.Random.Range(0,1f) <= probability;
    }
    public bool HasAwardFlower() {
        int ownCount = ConfigHelper.GetManager<FlowerManager>().GetOwnedIds().Count;
        // The chance depends on f, the number of flowers already owned, and on l, the garden
        // level.
        double probability = Auxiliary.FmlParse(configData.meetFlowerFml,"f",ownCount.ToString(),"l",Session.gardenLevel.ToString());
        return UnityEngine.Random.Range(0,1f) <= probability;
    }
    /// <summary>
    /// The rate indexes a comma-separated list of chances, so it must be between 0 and the list
    /// length minus one. For example, with "0.2,0.5,1" a rate of 1 gives a 0.5 chance, while the -1
    /// that GetMinigameRate can return would throw.
    /// </summary>
    public bool CanGetAwardFlower(int rate) {
        float random = UnityEngine.Random.Range(0,1f);
        string[] rates = configData.unlockFlowerFml.Split(',');
        if(random <= float.Parse(rates[rate])) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Walks the flowers in manager order, skipping id "0". Each flower must pass two rolls: one
    /// against the id formula (i is the id, a is the manager count) and one against the count
    /// formula (a is how many of that flower are owned). The first flower to pass both wins, so
    /// earlier flowers are favoured. Returns null when none passes.
    /// </summary>
    public string GetAwardFlowerId () {
        FlowerManager manager = ConfigHelper.GetManager<FlowerManager>();
        for(int i = 0 ; i < manager.Count ; i++) {
            FlowerData data = manager.GetDataByIndex<FlowerData>(i);
            if(data.id.Equals("0")) {
                continue;
            }
            float idRoll = UnityEngine.Random.Range(0,1f);
            float idChance = (float)Auxiliary.FmlParse(configData.flowerIdFml,"i",data.id,"a",manager.Count.ToString());
            string id = data.id;
            if(idRoll > idChance) {
                Debuger.LogWarning(id + " " + idRoll + " " + idChance);
                continue;
            }
            float countRoll = UnityEngine.Random.Range(0,1f);
            float countChance = (float)Auxiliary.FmlParse(configData.flowerNumberFml,"a",data.GetOwnCount().ToString());
            if(countRoll <= countChance) {
                Debuger.LogError(id + " " + idRoll + " " + idChance
                 + " " + countRoll + " " + countChance);
                return data.id;
            }
            Debuger.LogWarning(id + " " + idRoll + " " + idChance
                 + " " + countRoll + " " + countChance);
        }
        return null;
    }

    /// <summary>
    /// The result is the number of thresholds the score reaches, minus one. With "0,100,200" a
    /// score of 150 meets two thresholds and gives 1. A score below every threshold gives -1.
    /// </summary>
    public int GetMinigameRate(int score) {
        int rate = -1;
        string[] results = configData.rateFml.Split(',');
        foreach(string threshold in results) {
            if(score >= int.Parse(threshold)) {
                rate ++;
            }
        }
        return rate;
    }

    public int GetMinigameGoldAward(int score) {
        // The formula result is cast to int, so any fractional part is dropped.
        return (int)Auxiliary.FmlParse(configData.dropGoldFml,"s",score.ToString(),"l",Session.gardenLevel.ToString());
    }

    public double GetFlowerGoldAward() {
        return Auxiliary.FmlParse(configData.flowerGoldFml,"l",Session.gardenLevel.ToString());
    }

    public float GetStarCdTime() {
        // This formula and the star live-time formula take no variables, so they must evaluate to
        // constants.
        return (float)Auxiliary.FmlParse(configData.starCdFml);
    }
    public float GetStarCreateDuration() {
        // Both bounds go through int.Parse, so a decimal such as "1.5" throws. The float overload
        // of Range can return any value between min and max, both included.
        string[] args = configData.starCreateTimeFml.Split(',');
        float min = int.Parse(args[0]);
        float max = int.Parse(args[1]);
        return UnityEngine.Random.Range(min,max);
    }
    public float GetStarLiveTime() {
        return (float)Auxiliary.FmlParse(configData.starLiveTimeFml);
    }
}
