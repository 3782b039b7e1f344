/*
 * Holds one achievement tier read from an XML config element: its goal value, diamond and coin
 * rewards, icon and an optional link to another entry by id. IsSaveType splits the kinds whose
 * progress is kept in save data from the four kinds whose progress is read live from game state.
 */
using ValsaNor;
using System.Xml;

public class AchieveData : ConfigData
{
    public enum AchieveType
    {
        Garden = 1, // 花园
        CoinHave = 2, // 金币拥有
        CoinGotTotal = 3, // 累积获得精灵金币
        ElfLevel = 4, // 等级
        FlowerType = 5, // 图纸收集
        TotalPerson = 6, // 养花成就值
        Skill = 7, // 使用技能次数（暂无）
        AD = 8, // 看广告次数
        Sign = 9, // 签到天数
        Share = 10, // 分享次数
        MiniGame = 11, // 游戏次数
        FlowerCoin = 12, // 单次掘宝
        CostDiamond = 13, // 钻石消费数
        Clothes = 14, // 领取时装
        CreateRoomAmt = 15, // 创建房间个数
        CreateChestAmt = 16, // 创建宝箱个数
        CreateLuckyChestAmt = 17, // 创建赌运个数
        CreateGuessColorChestAmt = 18, // 创建猜颜色
        CreateGuessNumberChestAmt = 19, // 创建猜数字
        GetChestAwardAmt = 20, // 获得猜宝箱奖励
    }
    public int index { get; private set; }
    public AchieveType achieveType { get; private set; }
    public long value { get; private set; }
    public string parent { get; private set; }
    public bool delete { get; private set; }
    public long diamond { get; private set; }
    public long coin { get; private set; }
    public float person { get; private set; }
    public string icon { get; private set; }

    /// <summary>
    /// Filled by AchieveManager.AddData with the entry whose id equals parent; stays null when
    /// parent is empty.
    /// </summary>
    public AchieveData child;

    public override void Init(XmlElement xml)
    {
        base.Init(xml);
        index = GetInt(xml, "index");
        // The type is looked up by code from the same index attribute, so index doubles as the
        // numeric AchieveType, e.g. index 9 maps to Sign.
        achieveType = EnumHelper.GetEnumByCode<AchieveType>(index);
        value = GetLong(xml, "value");
        parent = GetString(xml, "parent");
        // Any del value above zero marks the tier as skippable once claimed;
        // AchieveItemData.Update applies that rule.
        delete = GetInt(xml, "del") > 0;
        diamond = GetLong(xml, "diamond_once");
        coin = GetLong(xml, "coin_person");
        person = GetFloat(xml, "person");
        icon = GetString(xml, "icon");
    }

    public bool IsSaveType()
    {
        return IsSaveType(achieveType);
    }

    /// <summary>
    /// Also called statically by AchieveManager.Load and AchieveItemData to decide which counters
    /// are read from or written to save data.
    /// </summary>
    public static bool IsSaveType(AchieveType achieveType)
    {
        switch (achieveType)
        {
            case AchieveType.Garden:
            case AchieveType.CoinHave:
            case AchieveType.FlowerType:
            case AchieveData.AchieveType.Clothes:
                return false;
        }
        return true;
    }
}
