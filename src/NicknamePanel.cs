/*
 * A pop-up for changing the player's nickname, with a random button that builds names from a text
 * asset. OnWillShow parses the name lists, fills in the current nick and the change cost, and
 * wires the listeners. Confirm checks the input and sends a nick request. OnNickChanged applies
 * the name and charges the price only after the server reports success.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;
using System.Linq;
using ValsaNor;

public class NicknamePanel : PopUpPanel {
	public Button closeBtn;
	public Button randomBtn;
	public InputField inputField;
	public Text inputPlaceholder;
	public RectTransform priceLayout;
	public Image priceIcon;
	public Text priceTxt;
	public Button confirmBtn;
	public Text confirmTxt;

	public List<string> firstNames;
	public List<string> lastNames;

	private Price price;

	#region inherit function

	public override void OnWillShow() {
		string[] allNames = ResourceManager.Get<TextAsset> ("XML", "Nickname").text.Split('\n');
		// The asset needs at least two lines. Only the text after each line's first '|' is used,
		// split on commas; for example "x|'A','B'" yields A and B once the quotes are stripped.
		firstNames = allNames[0].Split('|')[1].Split(',').ToList();
		lastNames = allNames[1].Split('|')[1].Split(',').ToList();

		// Single quotes are removed from every name in both lists.
		for (int i = 0; i < firstNames.Count; i++) {
			firstNames [i] = firstNames [i].Replace ("'", string.Empty);
		}

		for (int i = 0; i < lastNames.Count; i++) {
			lastNames [i] = lastNames [i].Replace ("'", string.Empty);
		}

		titleTxt.text = Language.GetStr ("UI", "T_Tit");
		confirmTxt.text = Language.GetStr ("Common","Confirm");
		// Starting from the current nick means an unchanged confirm just closes the panel.
		inputField.text = Session.myUserData.nick;
		price = new Price (Price.PriceType.Coin, ConfigHelper.GetManager<CostManager> ().ChangeNick ());
        PriceUtil.Display (price, priceTxt, priceIcon, priceLayout);
        inputField.onValueChanged.AddListener (OnInputChanged);
        randomBtn.onClick.AddListener (OnClickRandom);
		closeBtn.onClick.AddListener (OnClickClose);
		confirmBtn.onClick.AddListener (OnClickConfirm);
	}

	public override void OnPanelClosed() {
		base.OnPanelClosed ();
		inputField.onValueChanged.RemoveAllListeners ();
		randomBtn.onClick.RemoveAllListeners ();
		closeBtn.onClick.RemoveAllListeners ();
		confirmBtn.onClick.RemoveAllListeners ();
	}

	#endregion

	#region static function

	public static NicknamePanel Create() {
		return PopUpManager.AddPopUp<NicknamePanel> ("Prefab/UI/Main/NicknamePanel", null);
	}

	#endregion

	#region button callback

	/// <summary>
	/// input field value changed
	/// </summary>
	public void OnInputChanged(string value) {
	}

	/// <summary>
	/// show ramdom name
	/// </summary>
	public void OnClickRandom() {
        inputField.text = firstNames.GetRandom() + lastNames.GetRandom();
        SoundManager.PlayEffect ("CloseClip");
	}

	public void OnClickClose() {
		Close ();
	}

	/// <summary>
	/// change to new nick name
	/// </summary>
	public void OnClickConfirm () {
		// An empty input shows an alert and sends nothing.
		if (inputField.text.Empty ()) {
			AlertPanel.Show (Language.GetStr ("UI", "T_Tit"));
            SoundManager.PlayEffect("BubbleClip");
			return;
		}

		// The same name as now closes the panel without a request.
		if (inputField.text.Equals (Session.myUserData.nick)) {
			Close ();
			return;
		}
			
		// With a zero price nothing is charged, but the server still checks and stores the name.
		if (price.value.Equals (0)) {
			UserRequest.Nick (inputField.text).ResultEvent.AddListener (OnNickChanged);
			return;
		}
			
		// Check only verifies that the player can pay. Payment is taken in OnNickChanged after the
		// server accepts, and nothing is sent when the check fails.
		if (Session.myUserData.Check (price)) {
			UserRequest.Nick (inputField.text).ResultEvent.AddListener (OnNickChanged);
            SoundManager.PlayEffect("BubbleClip");
		}
	}

	#endregion

	#region private function

	/// <summary>
	/// when received server response
	/// </summary>
	private void OnNickChanged(bool success, JsonData json) {
		if (success) {
			// The local nick and the charge are both applied only in the success branch.
			Session.myUserData.nick = inputField.text;
			Session.myUserData.CheckAndPay (price);
			Close ();
		} else {
			
			// Error 2020 shows the T_RepeatName text; any other failure shows the La_Lab1 text.
			if (json.ToInt("error") == 2020) {
				AlertPanel.Show (Language.GetStr("UI","T_RepeatName"));
			}
			else{
				AlertPanel.Show (Language.GetStr("UI","La_Lab1"));
			}
		}
	}

	#endregion
}
