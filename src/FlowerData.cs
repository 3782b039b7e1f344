/*
 * Holds one flower's config, read by Init from an XML element: unlock price, icon, animation, coin
 * buff, display sizes and a show flag. The count methods forward this entry's id to FlowerManager,
 * which stores what is owned and what is planted.
 */
using System.Xml;
using UnityEngine;
using ValsaNor;

public class FlowerData : ControlData
{
    public Price unlockPrice;
    public string icon;
    public string anim;

    public float coinBuff;

    public float manageSize;
    public float cardSize;
    public float minigameSize;
    /// <summary>
    /// FlowerManager skips entries whose show flag is false when it lists owned or available
    /// flowers.
    /// </summary>
    public bool show;

    public override void Init(XmlElement xml)
    {
        base.Init(xml);
        unlockPrice = new Price(base.GetEnum<Price.PriceType>(xml, "unlock_ahead_cur"), GetDouble(xml, "unlock_ahead"));
        icon = GetString(xml, "icon");
        anim = GetString(xml, "anim");
        coinBuff = GetFloat(xml, "flower_coin_buff");

        manageSize = GetFloat(xml, "itemSize");
        cardSize = GetFloat(xml, "flowerCardSize");
        minigameSize = GetFloat(xml, "minigameSize");
        show = GetBool(xml, "show");
    }

    /// <summary>
    /// The result is not clamped: owning 3 with 1 planted gives 2, and more planted than owned
    /// gives a negative number.
    /// </summary>
    public int GetCanPlantNumber()
    {
        int ownCount = GetOwnCount();
        int plantCount = GetPlantedCount();
        return ownCount - plantCount;
    }

    //花朵拥有数量
    public int GetOwnCount()
    {
        return ConfigHelper.GetManager<FlowerManager>().GetOwnCount(id);
    }

    //增加花朵数量
    public void AddOwn(int value)
    {
        Debug.LogError(id);
        ConfigHelper.GetManager<FlowerManager>().AddOwn(id, value);
    }

    //花朵已种植数量
    public int GetPlantedCount()
    {
        return ConfigHelper.GetManager<FlowerManager>().GetPlantCount(id);
    }
}
