/*
 * Reads the party creation settings from config: PartyData takes two formula strings from its XML
 * element in Init, and PartyManager returns them from the entry at index 0 of its loaded data, so
 * only the first entry is used.
 */
using System.Xml;
using Sfs2X;
using Sfs2X.Entities.Data;
using ValsaNor;

public class PartyManager : ConfigManager
{
	
    #region 自动生成数据访问接口
    public string createCostFml
    {
		get{ return (dataDict.GetValueByIndex(0) as PartyData).createCostFml;}
    }

    public string costValueFml
    {
		get{ return (dataDict.GetValueByIndex(0) as PartyData).costValueFml;}
    }

    #endregion
    
}
public class PartyData : ConfigData {
    #region 自动生成数据库访问接口
    // 创建一个派对需要的消耗数值的公式字符串
    public string createCostFml { get; private set; }

    // 创建派对时需要为每次输入的消耗值提供一个单位
    // 为字符'，'分隔的字符串
    public string costValueFml { get; private set; }
    #endregion

    public override void Init(XmlElement xml)
    {
        // Base initialisation runs before the two party fields are read.
        base.Init(xml);
        #region 自动生成解析代码
        this.createCostFml = this.GetString(xml, "create_cost_fml"); // 创建一个派对需要的消耗数值的公式字符串
        this.costValueFml = this.GetString(xml, "cost_value_fml"); // 创建派对时需要为每次输入的消耗值提供一个单位
        #endregion
    }
}
