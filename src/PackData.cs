/*
 * A gift pack entry read from XML. It grants a formula-based coin amount, diamonds and flowers
 * through ControlManager.Buy, and its status always reports Buy. Its description template is
 * rendered from the pack's own values instead of level data. Save records use the id with a "Pack"
 * prefix, and visibility decides whether PackManager lists it by class.
 */
using System.Xml;
using ValsaNor;

public class PackData : ControlData
{
    public PackData()
    {

    }

    /// <summary>
    /// Save records share one map keyed by saveId, and the prefix keeps pack entries apart from
    /// other items with the same raw id.
    /// </summary>
    public override string saveId { get { return "Pack" + id; } }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);

        controlClass = GetEnum<ControlClass>(xml, "class");
        controlIndex = GetInt(xml, "class_id");
        coinPerPerson = GetString(xml, "coin_person");
        person = GetString(xml, "person");
        skillCD = GetPercent(xml, "skill_cd");
        coin = GetString(xml, "coin");
        diamond = GetDouble(xml, "diamond");
        flowers = GetSplit(xml, "flower", ',');
        useLevels = GetSplitInt(xml, "user_lv", ',');
        usePrice = new Price(GetEnum<Price.PriceType>(xml, "use_cur"), GetDouble(xml, "use_amnt"));
        icon = GetString(xml, "icon");
        anims = GetSplit(xml, "anim", ',');
        label = GetString(xml, "label");
        // Any lock value above 0 makes the pack locked. Visibility is inverted: a visible
        // attribute of 0 means shown.
        locked = GetInt(xml, "lock") > 0;
        visible = GetInt(xml, "visible") == 0;

        // Packs have no upgrade values, so both are set to empty.
        upgradePlus = string.Empty;
        upgradePerson = string.Empty;
    }

    /// <summary>
    /// A coin formula string, evaluated in GetCoin and ModifyDescription.
    /// </summary>
    private string coin;

    /// <summary>
    /// 技能CD(0.01，百分比)
    /// </summary>
    /// <value>The skill cd.</value>
    public float skillCD { get; private set; }
    /// <summary>
    /// 钻石数量
    /// </summary>
    /// <value>The diamond.</value>
    public double diamond { get; private set; }
    /// <summary>
    /// 花卉ID
    /// </summary>
    /// <value>The flower.</value>
    public string[] flowers { get; private set; }
    /// <summary>
    /// 有效等级
    /// </summary>
    /// <value>The use levels.</value>
    public int[] useLevels { get; private set; }
    /// <summary>
    /// 使用价格
    /// </summary>
    /// <value>The use price.</value>
    public Price usePrice { get; private set; }
    /// <summary>
    /// 图标
    /// </summary>
    /// <value>The icon.</value>
    public string icon { get; private set; }
    /// <summary>
    /// 动画
    /// </summary>
    /// <value>The anim.</value>
    public string[] anims { get; private set; }
    /// <summary>
    /// 说明
    /// </summary>
    /// <value>The label.</value>
    public string label { get; private set; }
    /// <summary>
    /// 是否解锁(1是，0否)
    /// </summary>
    /// <value>The locked.</value>
    public bool locked { get; private set; }

    public bool visible { get; private set; }

    public bool HasCoin()
    {
        return !coin.Empty();
    }

    /// <summary>
    /// 礼包的金币数
    /// </summary>
    /// <returns>The coin.</returns>
    public double GetCoin()
    {
        // Binds only the variable "c" to the session's coin-per-person and returns 0 when there is
        // no formula.
        if (HasCoin()) 
        {
            return Auxiliary.FmlParse(coin, new string[] { "c", Session.coinPerPerson.ToString() });
        }

        return 0;
    }

    public override string GetLabel()
    {
        return this.label;
    }

    public override string GetIcon()
    {
        return this.icon;
    }

    public override ControlSaveData.SkillType GetSkillType()
    {
        return ControlSaveData.SkillType.Pack;
    }

    /// <summary>
    /// Always returns Buy, whatever the save record says, so GetTopAvailable never picks a pack.
    /// </summary>
    public override ControlSaveData.Status GetStatus()
    {
        return ControlSaveData.Status.Buy;
    }

    public override Price BuyPrice()
    {
        return usePrice;
    }

    /// <summary>
    /// Splitting on the open and close tag characters makes the pieces alternate between plain text
    /// and tag names. Each piece that contains a known tag is replaced by a value or dropped, and
    /// other pieces are copied as they are. The checks run in order and the first match wins. A
    /// value that is absent (empty coin, no flowers, zero diamonds) removes the tag piece.
    /// </summary>
    protected override string ModifyDescription(string desc, int offset)
    {
        string[] parts = desc.Split(new char[]{ TransferLabel.OpenChar, TransferLabel.CloseChar });
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i];

            // Level tags are removed for packs.
            if (part.Contains(TransferLabel.Level))
            {
                // 礼包不需要显示等级
                continue;
            }
            else if (part.Contains(TransferLabel.Coin))
            {
                if (!string.IsNullOrEmpty(coin))
                {
                    // Here the formula gets both "l" (garden level) and "c" (coin-per-person with
                    // three decimals). The result is printed rounded to a whole number.
                    sb.Append(Auxiliary.FmlParse(coin, new string[] {
                        "l", 
                        Session.gardenLevel.ToString(), 
                        "c", 
                        Session.coinPerPerson.ToString("0.000") }).ToString("0"));
                }
                else
                    continue;
            }
            else if (part.Contains(TransferLabel.Flower))
            {
                if (flowers.Length > 0)
                {
                    // Flower names are joined with a full-width comma, with none after the last
                    // one.
                    for (int j = 0; j < flowers.Length; j++)
                    {
                        FlowerData fd = ConfigHelper.GetManager<FlowerManager>().GetData(flowers[j]);
                        sb.Append(FlowerUtil.GetName(fd.id));

                        if ((j + 1) != flowers.Length)
                            sb.Append("，");
                    }
                }
                else
                    continue;
            }
            else if (part.Contains(TransferLabel.Replace))
            {
                // Replace tags are removed.
                continue;
            }
            else if (part.Contains(TransferLabel.Diamond))
            {
                if (!this.diamond.Equals(0))
                {
                    sb.Append(diamond.ToString("0"));
                }
                else
                    continue;
            }
            else if (part.Contains(TransferLabel.CoinPerson))
            {
                float plus;
                float per;

                // Splits coinPerPerson into a flat part and a percentage part. The percentage wins
                // when non-zero: a per of 0.25 prints "25%". Otherwise the flat value prints with
                // no decimals.
                ValueBuffParse(out plus, out per, coinPerPerson);

                if (!per.Equals(0))
                {
                    sb.Append(string.Format("{0:0}%", per * 100));
                }
                else if (!plus.Equals(0))
                    sb.Append(plus.ToString("0"));
                else
                    continue;
            }
            else
                sb.Append(part);
        }

        return sb.ToString();
    }
}
