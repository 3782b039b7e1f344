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
        return Auxiliary.FmlParse(configData.goldAwardFml,"l",gardenLevel.ToString(),"r",random.ToString());
    }
    public double GetDropDiamond() {
        string[] args = configData.dropDiamondFml.Split(',');
        int min = int.Parse(args[0]);
        int max = int.Parse(args[1]);
        double result = UnityEngine.Random.Range(min,max+1);
        return result;
    }
    public bool HasDropDiamond() {
        double probability = Auxiliary.FmlParse(configData.meetDiamondFml,"l",Session.gardenLevel.ToString());
        return UnityEngine.Random.Range(0,1f) <= probability;
    }
    public bool HasAwardFlower() {
        int ownCount = ConfigHelper.GetManager<FlowerManager>().GetOwnedIds().Count;
        double probability = Auxiliary.FmlParse(configData.meetFlowerFml,"f",ownCount.ToString(),"l",Session.gardenLevel.ToString());
        return UnityEngine.Random.Range(0,1f) <= probability;
    }
    public bool CanGetAwardFlower(int rate) {
        float random = UnityEngine.Random.Range(0,1f);
        string[] result = configData.unlockFlowerFml.Split(',');
        if(random <= float.Parse(result[rate])) {
            return true;
        }
        return false;
    }
    public string GetAwardFlowerId () {
        FlowerManager manager = ConfigHelper.GetManager<FlowerManager>();
        for(int i = 0 ; i < manager.Count ; i++) {
            FlowerData data = manager.GetDataByIndex<FlowerData>(i);
            if(data.id.Equals("0")) {
                continue;
            }
            float random1 = UnityEngine.Random.Range(0,1f);
            float need1 = (float)Auxiliary.FmlParse(configData.flowerIdFml,"i",data.id,"a",manager.Count.ToString());
            string id = data.id;
            if(random1 > need1) {
                Debuger.LogWarning(id + " " + random1 + " " + need1);
                continue;
            }
            float random2 = UnityEngine.Random.Range(0,1f);
            float need2 = (float)Auxiliary.FmlParse(configData.flowerNumberFml,"a",data.GetOwnCount().ToString());
            if(random2 <= need2) {
                Debuger.LogError(id + " " + random1 + " " + need1
                 + " " + random2 + " " + need2);
                return data.id;
            }
            Debuger.LogWarning(id + " " + random1 + " " + need1
                 + " " + random2 + " " + need2);
        }
        return null;
    }

    public int GetMinigameRate(int score) {
        int rate = -1;
        string[] results = configData.rateFml.Split(',');
        foreach(string i in results) {
            if(score >= int.Parse(i)) {
                rate ++;
            }
        }
        return rate;
    }

    public int GetMinigameGoldAward(int score) {
        int drop = (int)Auxiliary.FmlParse(configData.dropGoldFml,"s",score.ToString(),"l",Session.gardenLevel.ToString());
        return drop;
    }

    public double GetFlowerGoldAward() {
        return Auxiliary.FmlParse(configData.flowerGoldFml,"l",Session.gardenLevel.ToString());
    }

    public float GetStarCdTime() {
        return (float)Auxiliary.FmlParse(configData.starCdFml);
    }
    public float GetStarCreateDuration() {
        string[] args = configData.starCreateTimeFml.Split(',');
        float min = int.Parse(args[0]);
        float max = int.Parse(args[1]);
        float result = UnityEngine.Random.Range(min,max);
        return result;
    }
    public float GetStarLiveTime() {
        return (float)Auxiliary.FmlParse(configData.starLiveTimeFml);
    }
}
