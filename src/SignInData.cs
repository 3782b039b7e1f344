/*
 * A config row for one sign-in day, read from XML. Update chooses the reward kind in priority
 * order: a lottery, then the first listed flower the player does not own, then diamonds, then
 * coins.
 */
using UnityEngine;
using System.Xml;
using ValsaNor;
using System;

public class SignInData : ConfigData {
	public enum Type{
		Price,
		Flower,
		Lottery,
	}

	private string lottery;
	private string[] flowers;
	private double diamond;
	private double coin;

	public Type type { get; private set; }
	public Price price { get; private set; }
	public string flowerId { get; private set; }

	public override void Init(XmlElement xml)
	{
		base.Init (xml);
		lottery = GetString(xml, "lottery");
		flowers = GetSplit(xml, "flower", ',');
		diamond = GetDouble(xml, "diamond");
		coin = GetDouble (xml, "coin");
	}

	public void Update() {
		if (!StringUtil.Empty (lottery)) {
			type = Type.Lottery;
			return;
		}

		// If every listed flower is already owned, the reward falls through to the currency
		// checks.
		if (flowers.Length > 0) {
			string notOwnedFlowerId = SaveManager.mySaveData.LoadFirstNotOwnFlower (flowers);
			if (!StringUtil.Empty (notOwnedFlowerId)) {
				type = Type.Flower;
				flowerId = notOwnedFlowerId;
				return;
			}
		}

		// Example: with diamond 0 and coin 50, the reward becomes a coin price of 50.
		if (diamond > 0) {
			type = Type.Price;
			price = new Price (Price.PriceType.Diamond, diamond);
			return;
		}

		// If nothing matches, type keeps its previous value, which is initially Price with a null
		// price.
		if (coin > 0) {
			type = Type.Price;
			price = new Price (Price.PriceType.Coin, coin);
			return;
		}
	}
}
