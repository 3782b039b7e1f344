/*
 * Holds visit settings read from one XML element in Init. Probabilities and the cooldown are
 * stored as floats, while award bounds and cost stay as formula strings for VisitConfigManager to
 * evaluate per garden level. Every property has a private setter, so only Init fills them.
 */
using System.Xml;
using ValsaNor;
public class VisitConfigData : ConfigData
{
    // 中奖概率
    public float awardRate { get; private set; }

    // 奖励金额下限
    public string awardMin { get; private set; }

    // 奖励金额上限
    public string awardMax { get; private set; }

    // CD时间
    public float cd { get; private set; }

    // 花费公式
    public string cost { get; private set; }

    // 创建
    public float createRate { get; private set; }

    // 精美
    public float fancyRate { get; private set; }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);
        this.awardRate = GetFloat(xml, "award_rate");
        this.awardMin = GetString(xml, "award_min");
        this.awardMax = GetString(xml, "award_max");
        this.cd = GetFloat(xml, "cool_time");
        this.cost = GetString(xml, "cost");
        this.createRate = GetFloat(xml, "create");
        this.fancyRate = GetFloat(xml, "fancy");
    }
}
