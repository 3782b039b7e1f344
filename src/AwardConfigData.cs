/*
 * Holds the reward and timing formulas for the award system, each read as a raw string from one
 * XML config entry. Nothing is evaluated here: AwardConfigManager later splits or parses these
 * strings with its own variables. Init must run before any formula is read, since the fields stay
 * null until then.
 */
using System.Xml;
using ValsaNor;

public class AwardConfigData: ControlData {
    public string dropGoldFml;
    public string dropDiamondFml;
    public string meetDiamondFml;
    public string meetFlowerFml;
    public string unlockFlowerFml;
    public string rateFml;
    public string goldAwardFml;
    public string flowerGoldFml;
    public string starCdFml;
    public string starCreateTimeFml;
    public string starLiveTimeFml;
    public string flowerIdFml;
    public string flowerNumberFml;
    public override void Init(XmlElement xml) {
        base.Init(xml);
        // Field names and XML keys do not match one to one (dropGoldFml reads "coin", goldAwardFml
        // reads "coin_drop"), so check this mapping before renaming either side.
        dropGoldFml = GetString(xml,"coin");
        dropDiamondFml = GetString(xml,"diamond");
        meetDiamondFml = GetString(xml,"diamond_drop");
        meetFlowerFml = GetString(xml,"flower_drop");
        unlockFlowerFml = GetString(xml,"flower_rate_based");
        rateFml = GetString(xml,"rate");
        goldAwardFml = GetString(xml,"coin_drop");
        flowerGoldFml = GetString(xml,"flower_coin");
        starCdFml = GetString(xml,"star_cd");
        starCreateTimeFml = GetString(xml,"star_time");
        starLiveTimeFml = GetString(xml,"star_duration");
        flowerIdFml = GetString(xml,"flowerID_rate_fml");
        flowerNumberFml = GetString(xml,"flowerAmt_rate_fml");
    }
}
