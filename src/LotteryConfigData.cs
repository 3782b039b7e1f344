/// <summary>
/// Reads one lottery prize entry from XML and turns it into a concrete prize: coin and diamond
/// amounts are random picks between two bounds, while flower and clothes entries hand themselves to
/// FlowerManager or DressManager to choose an id.
/// </summary>
public class LotteryConfigData 
	: ControlData
{
	public enum LotteryType
	{		
		None,
		Coin,
		Diamond,
		Flower,
		Clothes,
	}

	public LotteryType lotteryType { get; private set; }
	public float rate { get; private set; }
	public string leftBorder { get; private set; }
	public string rightBorder { get; private set; }

	public override void Init (System.Xml.XmlElement xml)
	{
		base.Init (xml);
		lotteryType = GetEnum<LotteryType> (xml, "type");
		rate = GetFloat (xml, "rate");
		leftBorder = GetString (xml, "left_border");
		rightBorder = GetString (xml, "right_border");
	}

	/// <summary>
	/// Both border strings go through Auxiliary.FmlParse with "l" paired to the level, so each
	/// bound can vary with level; the float pick is widened to double.
	/// </summary>
	public double GetCoin(int level)
	{
		float left = (float)Auxiliary.FmlParse (leftBorder, new string[] {
			"l",
			level.ToString()
		});

		float right = (float)Auxiliary.FmlParse (rightBorder, new string[] {
			"l",
			level.ToString()
		});

		return UnityEngine.Random.Range (left, right);
	}

	public double GetDiamond()
	{
		float left = ValsaNor.StringUtil.ToFloat (leftBorder);
		float right = ValsaNor.StringUtil.ToFloat (rightBorder);
		return UnityEngine.Random.Range (left, right);
	}

	public string GetFlower()
	{
		return ValsaNor.ConfigHelper.GetManager<FlowerManager> ().GetLottery (this);
	}

	public string GetClothes()
	{
		return ValsaNor.ConfigHelper.GetManager<DressManager> ().GetLottery (this);
	}
}
