/*
 * Exposes the local player's profile and currencies as properties that read and write
 * SaveManager.mySaveData on each access, with no cached copy, and raise a change event after each
 * write. Check decides whether a price can be met and can show a shortfall alert, and CheckAndPay
 * then deducts the price. Praise is held only in memory.
 */
using ValsaNor;

public class UserData
{
	#region 事件

	/// <summary>
	/// The nick changed.
	/// </summary>
	public GameStringEvent NickChanged = new GameStringEvent();

	/// <summary>
	/// The coin changed.
	/// </summary>
	public GameDoubleEvent CoinChanged = new GameDoubleEvent();

	/// <summary>
	/// The diamond changed.
	/// </summary>
	public GameDoubleEvent DiamondChanged = new GameDoubleEvent();

	/// <summary>
	/// The praise changed.
	/// </summary>
	public GameIntEvent PraiseChanged = new GameIntEvent();

	/// <summary>
	/// The mobile changed.
	/// </summary>
	public GameStringEvent MobileChanged = new GameStringEvent();

	#endregion

	#region 属性

	/// <summary>
	/// 玩家id
	/// </summary>
	public long id
	{
        get
        {
            return SaveManager.mySaveData.LoadSerialNumber();
        }
	}

	/// <summary>
	/// 玩家昵称
	/// </summary>
	public string nick
	{
        get
        {
            return SaveManager.mySaveData.LoadNick();
        }
		set{
            SaveManager.mySaveData.SaveNick(value);
			// The name is also copied into PlayerManager's playerData so the two match, and
			// listeners run after both are updated.
			PlayerManager.GetInstance().playerData.nickname = value;
			NickChanged.Invoke(value);
		}
	}

	/// <summary>
	/// 玩家手机号码
	/// </summary>
	public string mobile
	{
        get
        {
            return SaveManager.mySaveData.LoadMobile();
        }
		set{
            SaveManager.mySaveData.SaveMobile(value);
			MobileChanged.Invoke(value);
		}
	}

	/// <summary>
	///-1【讨厌】0【中立】1【喜欢】
	/// </summary>
	public int praise
	{
		get
		{
			return _praise;
		}
		// Kept only in memory and starts at 1 (liked); nothing here saves it.
		set
		{
			_praise = value;
			PraiseChanged.Invoke(value);
		}
	}

	/// <summary>
	/// The _praise.
	/// </summary>
	private int _praise = 1;

    #endregion

    #region 资源

	/// <summary>
	/// 玩家当前金币
	/// </summary>
	public double coin
	{
        get
        {
            return SaveManager.mySaveData.LoadCoin();
        }
		// The setter is private, so coin changes go through AddCoin, SpendCoin or CheckAndPay.
		// Each write saves, notifies, and reports the new total as CoinHave.
		private set
		{
            SaveManager.mySaveData.SaveCoin(value);
			CoinChanged.Invoke(value);
            ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(
                AchieveData.AchieveType.CoinHave, value);
		}
	}

	/// <summary>
	/// Adds to the total but reports only the gained amount as CoinGotTotal, so with 100 coins,
	/// AddCoin(30) stores 130 and reports 30.
	/// </summary>
	public void AddCoin(double value)
	{
		coin = coin + value;
		ConfigHelper.GetManager<AchieveManager>().AddAchieveValue(AchieveData.AchieveType.CoinGotTotal, value);
	}

	/// <summary>
	/// There is no balance check here; CheckAndPay is the checked path.
	/// </summary>
	public void SpendCoin(double value)
	{
		coin = coin - value;
	}

	public double diamond
	{
        get
        {
            return SaveManager.mySaveData.LoadDiamond();
        }
		set
		{
            SaveManager.mySaveData.SaveDiamond(value);
			DiamondChanged.Invoke(value);
		}
	}

	/// <summary>
	/// None, Advertisement and Cash prices pass at once, and coin and diamond prices pass when the
	/// balance covers them. On a shortfall the alert is shown only when a callback is given, and
	/// the callback runs only after the player confirms (detail 1) and is sent to recharge. The
	/// result is still false.
	/// </summary>
	public bool Check(Price price, CallBackUtil.SimpleCallBack alertCallBack = null)
	{
		switch (price.priceType)
		{
			case Price.PriceType.None:
				return true;
			case Price.PriceType.Coin:
				if (price.value <= coin)
				{
					return true;
				}
				if (alertCallBack != null)
				{
					AlertPanel panel = AlertPanel.Show(string.Empty, Language.GetStr("Common", "ShortCoin"), Language.GetStr("Common", "NavigateCoin"), PriceUtil.GetSprite(price.priceType), (uint)AlertPanelType.CancelAndYes,
						(evt) =>
						{
							if (evt.detail == 1)
							{
								ControlPanel.ToRecharge(price);
                                if (alertCallBack != null) alertCallBack();
							}
						});
					panel.contentIcon1.SetSizeDelta(0.5f);
				}
				break;
			case Price.PriceType.Diamond:
				if (price.value <= diamond)
				{
					return true;
				}
				if (alertCallBack != null)
				{
					AlertPanel panel = AlertPanel.Show(string.Empty, Language.GetStr("Common", "ShortDiamond"), Language.GetStr("Common", "NavigateDiamond"), PriceUtil.GetSprite(price.priceType), (uint)AlertPanelType.CancelAndYes,
						(evt) =>
						{
							if (evt.detail == 1)
							{
								ControlPanel.ToRecharge(price);
                                if (alertCallBack != null) alertCallBack();
							}
						});
					panel.contentIcon1.SetSizeDelta(0.5f);
				}
				break;
			case Price.PriceType.Advertisement:
				return true;
			case Price.PriceType.Cash:
				return true;
		}

		return false;
	}

	/// <summary>
	/// Only coin and diamond prices are deducted, and other accepted types return true without
	/// changing balances. With 100 coins, a price of 30 coins leaves 70.
	/// </summary>
	public bool CheckAndPay(Price price, CallBackUtil.SimpleCallBack callBack = null)
	{
		if (Check(price, callBack))
		{
			switch (price.priceType)
			{
				case Price.PriceType.Coin:
					coin = coin - price.value;
					break;
				case Price.PriceType.Diamond:
					diamond = diamond - price.value;
					break;
			}
			return true;
		}
		return false;
	}

	#endregion
}
