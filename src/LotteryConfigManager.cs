/*
 * Picks lottery configs: one at random, weighted by rate, and then two others drawn without
 * repeats.
 */
using ValsaNor;
using System.Collections.Generic;
using UnityEngine;

public class LotteryConfigManager : ConfigManager
{
    public LotteryConfigData GetRamdon()
    {
        // Example: with rates 0.5, 0.3 and 0.2 and a roll of 0.65, the running sums are 0.5 and
        // then 0.8, so the second entry wins. If the rates never pass the roll, the first entry is
        // returned.
        var roll = Random.Range(0, 1f);
        var rateSum = 0f;
        for (int i = 0; i < dataDict.Count; i++)
        {
            var data = GetDataByIndex<LotteryConfigData>(i);
            rateSum += data.rate;
            if (rateSum > roll)
            {
                return data;
            }
        }
        return GetDataByIndex<LotteryConfigData>(0);
    }

    public List<LotteryConfigData> GetOthers(LotteryConfigData data)
    {
        // All configs are copied, the chosen one is removed, and each pick is removed from the
        // copy, so the two results differ from each other and from data.
        List<ConfigData> list = new List<ConfigData>();
        dataDict.MergeTo(list);
        list.Remove(data);
        List<LotteryConfigData> result = new List<LotteryConfigData>();
        for (int i = 0; i < 2; i++)
        {
            var index = Random.Range(0, list.Count);
            result.Add(list[index] as LotteryConfigData);
            list.RemoveAt(index);
        }
        return result;
    }
}
