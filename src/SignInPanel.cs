/*
 * A daily sign-in pop-up. Create opens it only when the garden level is above 0 and now is later
 * than the last sign time on a different calendar day. OnWillShow builds one tile per config entry
 * and ticks the tiles before the saved index. Get grants that day's reward and swaps the buttons.
 * Confirm saves the time captured in Awake, then advances the index, wrapping and counting a round
 * after the last tile. Closing removes the listeners and requests mail.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using System;
using System.Linq;

public class SignInPanel : PopUpPanel {
	public Transform container;
	public Transform rotate;
	public RectTransform priceLayout;
	public Image priceIcon;
	public Text priceTxt;
	public RectTransform flowerLayout;
	public Image flowerIcon;
	public Text flowerTxt;
	public Button getBtn;
	public Text getTxt;
	public Button confirmBtn;
	public Text confirmTxt;

	private List<ConfigData> signInDatas;
	private List<SignInItem> signInItems;
	/// <summary>
	/// The index of the next unclaimed day. OnClickGet indexes the tiles with it, so it must be
	/// below the tile count.
	/// </summary>
	private int signInIndex;
	/// <summary>
	/// Captured when the panel object wakes, so the saved sign time is the opening time, not the
	/// confirm time.
	/// </summary>
	private DateTime signTime;

	#region inherit function

	private void Awake() {
		signTime = DateTime.Now;
	}

	public override void OnWillShow() {
		signInIndex = SaveManager.mySaveData.LoadSignIndex ();
		signInDatas = ConfigHelper.GetManager<SignInManager> ().GetList ();
		signInItems = new List<SignInItem> ();
		for (int i = 0; i < signInDatas.Count; i++) {
			SignInItem signInItem = SignInItem.Create (container);
			SignInData signInData = signInDatas [i] as SignInData;
			// The reward kind is chosen afresh on every opening, so a flower obtained since the
			// last opening is replaced by the next option.
			signInData.Update ();
			signInItem.Show (signInData);
			signInItems.Add (signInItem);
		}

		for (int i = 0; i < signInItems.Count; i++) {
			SignInItem signInItem = signInItems [i];
			signInItem.indexTxt.text = (i + 1).ToString ();
			// Example: an index of 3 ticks tiles 1 to 3, and the fourth tile is today's.
			if (i < signInIndex) {
				signInItem.tick.gameObject.SetActive (true);
			}
		}

		titleTxt.text = Language.GetStr ("UI", "Bb_Title");
		getTxt.text = Language.GetStr ("UI", "Bb_GetLab");
		confirmTxt.text = Language.GetStr ("UI", "Bb_ConfirmLab");

		rotate.gameObject.SetActive (false);
		priceLayout.gameObject.SetActive (false);
		flowerLayout.gameObject.SetActive (false);
		getBtn.onClick.AddListener (OnClickGet);
		confirmBtn.onClick.AddListener (OnClickConfirm);
	}
		
	public override void OnPanelClosed()
	{
		base.OnPanelClosed();
		getBtn.onClick.RemoveListener (OnClickGet);
		confirmBtn.onClick.RemoveListener (OnClickConfirm);
		MailManager.GetInstance().Request();
	}

	#endregion

	#region static function

	public static SignInPanel Create(DateTime lastSignTime) {
		DateTime now = DateTime.Now;
		// Example: a last sign at 23:50 yesterday and now at 00:05 opens the panel. Earlier the
		// same day, or a clock set before the last sign, returns null, which callers must handle.
		if (Session.gardenLevel > 0 && now > lastSignTime) {
			if (now.Year != lastSignTime.Year || now.Month != lastSignTime.Month || now.Day != lastSignTime.Day) {
				return PopUpManager.AddPopUp<SignInPanel> ("Prefab/UI/Main/SignInPanel", MainCanvas.GetTop ());	
			}
		}
        
        return null;
	}

	#endregion

	#region button callback

	public void OnClickGet() {
		// The tile's tick is shown as soon as the reward is taken.
		SignInItem signInItem = signInItems [signInIndex];
		signInItem.tick.gameObject.SetActive(true);
		SignInData signInData = signInItem.signInData;
		if (signInData.type == SignInData.Type.Price) {
			rotate.gameObject.SetActive (true);
			priceLayout.gameObject.SetActive (true);
			PriceUtil.Display (signInData.price, priceTxt, priceIcon);
			if (signInData.price.priceType == Price.PriceType.Coin) {
				// Coins go through AddCoin, while diamonds are added directly to the field.
				Session.myUserData.AddCoin (signInData.price.value);
			} else if (signInData.price.priceType == Price.PriceType.Diamond) {
				Session.myUserData.diamond += signInData.price.value;
			}
		} 
		else if (signInData.type == SignInData.Type.Flower) {
			rotate.gameObject.SetActive (true);
			flowerLayout.gameObject.SetActive (true);
			FlowerUtil.Display (signInData.flowerId, flowerIcon, flowerTxt);
			FlowerData flowerData = ConfigHelper.GetManager<FlowerManager> ().GetData (signInData.flowerId);
			flowerIcon.SetSizeDelta (flowerData.cardSize);
			// Adds one owned copy of the flower.
			ConfigHelper.GetManager<FlowerManager> ().AddOwn (flowerData.id, 1);
		}
		else if (signInData.type == SignInData.Type.Lottery) {
			// For a lottery, only another panel is opened. The tile is still ticked, and confirm
			// is still needed to advance.
			LotteryPanel.Create ();
		}

        SoundManager.PlayEffect("CurrentClip");
        // Hiding Get after one claim stops the same reward from being taken twice in one showing.
        getBtn.gameObject.SetActive (false);
		confirmBtn.gameObject.SetActive (true);
	}

	public void OnClickConfirm() {
		SaveManager.mySaveData.SaveSignTime (signTime);
		signInIndex++;
		// Example: with 7 tiles, an index of 6 becomes 7, wraps to 0 and counts one more round.
		if (signInIndex >= signInItems.Count) {
			SaveManager.mySaveData.SignRoundAdd ();
			signInIndex = 0;
		}
		// The index is saved after the wrap, so the next opening starts at the right tile.
		SaveManager.mySaveData.SaveSignIndex (signInIndex);
        SoundManager.PlayEffect("CloseClip");
		Close ();
	}

	#endregion
}
