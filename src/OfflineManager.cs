/*
 * Loads the offline reward configuration and keeps a single entry from it.
 * ControlManager.RewardCoin reads that entry for its time cap and its reward formula. If the XML
 * holds several rows, each one overwrites the previous one, so the last row loaded is kept.
 */
using UnityEngine;
using System.Xml;
using ValsaNor;

# region 离线收益加成

public class OfflineManager : ConfigManager
{
    OfflineData data;

    public OfflineManager()
    {

    }

    protected override void AddData(ConfigData data)
    {
        base.AddData(data);

        // Each added row replaces the stored one.
        this.data = data as OfflineData;
    }

    public OfflineData GetData()
    {
        return data;
    }
}

public class OfflineData : ConfigData
{
    public OfflineData()
    {

    }

    public override void Init(XmlElement xml)
    {
        base.Init(xml);

        addtionFml = GetString(xml, "addtion_fml");
        coinLimit = GetString(xml, "coin_lmt");
        // Read as seconds: RewardCoin compares it with the elapsed seconds and passes it to
        // AddSeconds.
        timeLimit = GetFloat(xml, "time_lmt");
    }

    /// <summary>
    /// 加成公式
    /// </summary>
    /// <value>The addtion fml.</value>
    public string addtionFml { get; private set; }
    /// <summary>
    /// 金币上限
    /// </summary>
    /// <value>The coin limit.</value>
    public string coinLimit { get; private set; }
    /// <summary>
    /// 触发上限时间
    /// </summary>
    /// <value>The time limit.</value>
    public float timeLimit { get; private set; }
}

#endregion
