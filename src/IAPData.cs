using UnityEngine;
using System.Xml;
using ValsaNor;

public class IAPData : ConfigData
{
    public IAPData()
    {

    }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);

        itemId = GetString(xml, "item_id");
        // The config price is in whole currency units and is stored here in cents: 6 becomes 600.
        price = GetInt(xml, "price") * 100;
        // Comma-separated reward entries from the config, split on ','.
        rewards = GetSplit(xml, "reward", ',');
        desc = GetString(xml, "desc");
        skillId = GetString(xml, "skill_id");
    }

    /// <summary>
    /// 商品ID
    /// </summary>
    /// <value>The item identifier.</value>
    public string itemId { get; private set; }
    /// <summary>
    /// 金钱(分)
    /// </summary>
    /// <value>The price.</value>
    public int price { get; private set; }
    /// <summary>
    /// 奖励列表
    /// </summary>
    /// <value>The reward.</value>
    public string[] rewards { get; private set; }
    /// <summary>
    /// 描述
    /// </summary>
    /// <value>The desc.</value>
    public string desc { get; private set; }
    /// <summary>
    /// 技能表ID
    /// </summary>
    /// <value>The skill identifier.</value>
    public string skillId { get; private set; }
}
