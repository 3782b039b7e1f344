/*
 * Reads minigame switch and cooldown settings from one XML element, keeping the cost entries as
 * formula strings and the gold cooldown time as a float.
 */
using System.Xml;
using ValsaNor;
public class MinigameConfigData : ControlData
{
	public string switchCostFml;
	public float goldCdTime;
	public string goldCdCostFml;
	public string diamondCdCostFml;

	/// <summary>
	/// Calls the base Init before reading its own attributes.
	/// </summary>
	public override void Init(XmlElement xml)
	{
		base.Init(xml);
		this.switchCostFml = base.GetString(xml, "switch_minigame_cost_fml");
		this.goldCdTime = base.GetFloat(xml, "coin_cd_minigame_time");
		this.goldCdCostFml = base.GetString(xml, "coin_cd_minigame_cost_fml");
		this.diamondCdCostFml = base.GetString(xml, "diamond_cd_minigame_cost_fml");
	}
}
