/*
 * A pop-up that offers three ways to shorten the minigame entry cooldown: gold, diamonds or
 * watching an ad. FixedUpdate reprices the gold and diamond options every tick, and the diamond
 * cost depends on the entry button's remaining timer. Confirm pays for whichever toggle is on and
 * reports an amount of cooldown time through onUseCool, which the opener must assign. Listeners
 * are added in Show and removed on close.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
public class CoolMinigamePanel : PopUpPanel {
	public Toggle goldToggle;
	public Toggle diamondToggle;
	public Toggle adsToggle;
	public RectTransform goldLayout;
	public Image goldImg;
	public Text goldTxt;
	public Text goldDesc;
	public RectTransform diamondLayout;
	public Image diamondImg;
	public Text diamondTxt;
	public Text diamondDesc;
	public Text adsTxt;
	public Text adsDesc;
	public Button closeBtn;
	public Button confirmBtn;
	public Text confirmTxt;

	public float goldCdTime;
	public Price goldCost;
	public Price diamondCost;

	/// <summary>
	/// This is invoked with no null check, so it must be set before confirm. It receives
	/// goldCdTime, the button's cdDuration or adsCD.
	/// </summary>
	public System.Action<float> onUseCool;

	/// <summary>
	/// The same value is shown in the ad description and passed to onUseCool after a completed ad.
	/// </summary>
	private float adsCD = 120;

	#region unity function

	public override void Show() {
		base.Show ();
		goldCdTime = ConfigHelper.GetManager<MinigameConfigManager> ().GetGoldCdTime ();
		titleTxt.text = Language.GetStr ("UI", "AD_Title");
		goldDesc.text = Language.GetStr ("UI", "AD_CoinCDDescription").Replace (Language.replaceLabel, goldCdTime.ToString ());
		diamondDesc.text = Language.GetStr ("UI", "AD_DiamondCDDescription");
		adsTxt.text = Language.GetStr ("UI", "AD_AdsView");
		// The ad text reuses the coin cooldown template, filled with adsCD.
		adsDesc.text = Language.GetStr ("UI", "AD_CoinCDDescription").Replace (Language.replaceLabel, adsCD.ToString ());
		confirmTxt.text = Language.GetStr ("UI", "AD_ComfirmButtonTitle");
		goldToggle.onValueChanged.AddListener (OnGoldToggleChange);
		diamondToggle.onValueChanged.AddListener (OnDiamondToggleChange);
		confirmBtn.onClick.AddListener (OnClickConfirm);
		closeBtn.onClick.AddListener (OnClickClose);
	}

	public override void OnPanelClosed() {
		base.OnPanelClosed ();
		goldToggle.onValueChanged.RemoveListener (OnGoldToggleChange);
		diamondToggle.onValueChanged.RemoveListener (OnDiamondToggleChange);
		confirmBtn.onClick.RemoveListener (OnClickConfirm);
		closeBtn.onClick.RemoveListener (OnClickClose);
	}

	#endregion

	#region static function

	public static CoolMinigamePanel Create() {
		return ResourceManager.Instantiate<CoolMinigamePanel> ("Prefab/UI/Minigame", "CoolMinigamePanel", MainCanvas.GetMiddle ());
	}

	#endregion

	#region unity function

	private void FixedUpdate() {
		// Without the entry button, the prices keep their last values.
		if (EnterMinigameButton.instance == null) {
			return;
		}
		// A negative remaining time is clamped to 0 before the diamond cost is looked up.
		float cdTimer = Mathf.Max (EnterMinigameButton.instance.cdTimer, 0);
		goldCost = ConfigHelper.GetManager<MinigameConfigManager> ().GetGoldCdCost ();
		diamondCost = ConfigHelper.GetManager<MinigameConfigManager> ().GetDiamondCdCost (cdTimer);
		// The "0" format rounds to a whole number for display.
		goldTxt.text = goldCost.value.ToString ("0");
		diamondTxt.text = diamondCost.value.ToString ("0");
	}

	private void OnGoldToggleChange(bool value) {
        SoundManager.PlayEffect("BtnClip");
    }

	private void OnDiamondToggleChange(bool value) {
        SoundManager.PlayEffect("BtnClip");
    }

	private void OnClickConfirm() {
		if (goldToggle.isOn) {
			if (Session.myUserData.CheckAndPay (goldCost, () => {
				// Unity's equality check reports a destroyed object as null, so this skips closing
				// if the panel is already gone when the callback runs.
				if (this != null) {
					Close ();
				}
			})) {
				onUseCool (goldCdTime);
			}
		} else if (diamondToggle.isOn) {
			if (Session.myUserData.CheckAndPay (diamondCost, () => {
				if (this != null) {
					Close ();
				}
			})) {
				// Diamonds pass the button's full cdDuration, while gold passes the configured
				// goldCdTime.
				onUseCool (EnterMinigameButton.instance.cdDuration);
			}
		} else if (adsToggle.isOn) {
			// The ad path is asynchronous: the reward is granted only if ShowAd reports true, and
			// an alert is shown when no ad is ready.
			AdsManager.GetInstance ().IsReady (hasAds => {
				if (hasAds) {
					AdsManager.GetInstance ().ShowAd (value => {
						if(value){
							onUseCool(adsCD);
						}
						if (this != null) {
							Close ();
						}
					});
				}
                else
                {
                    AlertPanel.Show(Language.GetStr("IAP", "LoadAd"));
				}
			});
		}

		// This runs on every confirm, whichever toggle is on and whether or not the ad callbacks
		// have run yet. The later callbacks therefore rely on their own null checks.
		if (this != null) {
			Close ();
		}
	}

	private void OnClickClose() {
		Close ();
	}

	#endregion
}
