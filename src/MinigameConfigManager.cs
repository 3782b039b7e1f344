/*
 * Holds the minigame config and turns its formula strings into prices: switch and gold cooldown
 * costs in coins from the ten-minute coin reward, and a diamond cooldown cost from the seconds
 * left.
 */
using UnityEngine;
using ValsaNor;

public class MinigameConfigManager : ConfigManager
{
    public MinigameConfigData configData;
    protected override void AddData(ConfigData data)
    {
        base.AddData(data);
        // The as cast leaves configData null for any other data type, and each call replaces the
        // previous value.
        configData = data as MinigameConfigData;
    }

    public Price GetSwitchGameCost()
    {
        var goldPerMin = ControlManager.GetRewardCoinInTenMinutes();
        var cost = Auxiliary.FmlParse(configData.switchCostFml,"i", goldPerMin.ToString()); ;
        var price = new Price(Price.PriceType.Coin, cost);
        return price;
    }

    public float GetGoldCdTime()
    {
        return configData.goldCdTime;
    }
    public Price GetGoldCdCost()
    {
        var goldPerMin = ControlManager.GetRewardCoinInTenMinutes();
        var cost = Auxiliary.FmlParse(configData.goldCdCostFml, "i", goldPerMin.ToString());
        var price = new Price(Price.PriceType.Coin, cost);
        return price;
    }
    public Price GetDiamondCdCost(float remainSeconds)
    {
        // The seconds are rounded to a whole number for the formula, e.g. 12.6 becomes "13".
        var cost = Auxiliary.FmlParse(configData.diamondCdCostFml, "s", remainSeconds.ToString("0"));
        var price = new Price(Price.PriceType.Diamond, cost);
        return price;

    }
}
