/*
 * Keeps the most recently added VisitConfigData and answers visit questions from it, evaluating
 * formula strings with the player's garden level substituted for l.
 */
using ValsaNor;
public class VisitConfigManager : ConfigManager
{
    private VisitConfigData data;

    protected override void AddData(ConfigData data)
    {
        base.AddData(data);
        // The as cast yields null for any other ConfigData type, which leaves data null.
        this.data = data as VisitConfigData;
    }

    // 探访花费
    public double GetVisitCost()
    {
        return Auxiliary.FmlParse(data.cost, "l", Session.gardenLevel.ToString());
    }

    // CD时间
    public float GetVisitCD()
    {
        return data.cd;
    }

    // 是否大概率中奖
    public bool CanAward()
    {
        // Random.Range(0f, 1f) is compared with the rate; a rate of 0.3 returns true on roughly 30
        // percent of calls.
        return UnityEngine.Random.Range(0f, 1f) < data.awardRate;
    }

    // 可以获得金币
    public double GetAward()
    {
        int level = Session.gardenLevel;
        double max = Auxiliary.FmlParse(data.awardMax, "l", level.ToString());
        double min = Auxiliary.FmlParse(data.awardMin, "l", level.ToString());
        // Both bounds are evaluated at the current garden level and narrowed to float; the result
        // is a random value between them.
        return UnityEngine.Random.Range((float)min, (float)max);
    }
}
