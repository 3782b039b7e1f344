/*
 * A pop-up that lets the player pay a configured cost to spin a vertical reel of minigame names,
 * or confirm the current type and enter the minigame state. Show sets the labels and the switch
 * cost, wires the buttons and places the current type as the first reel entry. OnClickChange
 * charges the price, trims the reel back to that first entry and appends 24 random entries. Update
 * then scrolls the reel upward, easing from the maximum to the minimum speed, appends three more
 * entries, and keeps scrolling until the tracked entry reaches the mask's height. That entry's
 * type then becomes the current type and is saved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
public class ChooseMinigamePanel : PopUpPanel {
	public static ChooseMinigamePanel instance;
    /// <summary>
    /// Static, so it outlives each panel instance: it seeds the first reel entry on Show and is
    /// overwritten when a spin stops.
    /// </summary>
    public static MinigameType currentMinigameType;
	public Text title;
	public Button closeBtn;
	public Button confirmBtn;
	public Text confirmTxt;
	public Button changeBtn;
	public Text changeTxt;
	public RectTransform priceLayout;
	public Image priceImg;
	public Text priceTxt;
	public Transform containerMask;
	public Transform textContainer;

	/// <summary>
	/// The slowing phase and the stopping phase are set one after the other: Update clears
	/// speedDown before it sets stoping, and OnClickChange clears stoping before it sets speedDown.
	/// </summary>
	private bool speedDown;
	private bool stoping;
	private float speedDownTimer;
	private float speedDownDuration;
	private float minRollSpeed;
	private float maxRollSpeed;
	private float currentRollSpeed;
	/// <summary>
	/// Entries are kept in creation order, which is also their top-to-bottom order on the reel;
	/// index 0 is the one entry kept across spins.
	/// </summary>
	private List<MinigameTypeText> typeTexts = new List<MinigameTypeText> ();
	private Price price;

    public static List<MinigameType> availableMinigameTypes = new List<MinigameType>();

	#region unity function

	public override void Show() {
		base.Show ();
		instance = this;
		title.text = Language.GetStr ("UI", "AC_Title");
		confirmTxt.text = Language.GetStr ("UI", "AC_ConfirmButtonTitle");
		changeTxt.text = Language.GetStr ("UI", "AC_ChangeButtonTitle");

		// Kept so that OnClickChange charges the same cost that is displayed.
		price = ConfigHelper.GetManager<MinigameConfigManager> ().GetSwitchGameCost ();
		PriceUtil.Display(price, priceTxt, priceImg, priceLayout);
		// These listeners are added on every Show and removed in OnPanelClosed, so each showing
		// has one subscription per button.
		changeBtn.onClick.AddListener (OnClickChange);
		confirmBtn.onClick.AddListener (OnClickConfirm);
		closeBtn.onClick.AddListener (OnClickClose);

        CreateMinigameTypeText(currentMinigameType);
	}

	public override void OnPanelClosed()
	{
		base.OnPanelClosed ();
		changeBtn.onClick.RemoveListener (OnClickChange);
		confirmBtn.onClick.RemoveListener (OnClickConfirm);
		closeBtn.onClick.RemoveListener (OnClickClose);
	}

	#endregion

	#region static function

	public static ChooseMinigamePanel Create() {
		return ResourceManager.Instantiate<ChooseMinigamePanel> ("Prefab/UI/Minigame", "ChooseMinigamePanel", MainCanvas.GetMiddle ());
	}

	#endregion

	#region unity function

	private void Update() {
		if (speedDown) {
			speedDownTimer += Time.deltaTime;
			if (speedDownTimer >= speedDownDuration) {
				speedDown = false;
				stoping = true;
				currentRollSpeed = minRollSpeed;
				// These three entries are added below the reel when slowing ends, so it has
				// entries left to settle on.
				for (int i = 0; i < 3; i++) {
					CreateRandomMinigameTypeText ();
				}
			} else {
				// Example: with max 6, min 3 and a duration of 3, a timer of 1.5 gives Lerp(6, 3,
				// 0.5) = 4.5 units per second.
				currentRollSpeed = Mathf.Lerp (maxRollSpeed, minRollSpeed, speedDownTimer / speedDownDuration);
			}
			textContainer.Translate (Vector3.up * currentRollSpeed * Time.deltaTime);
		}

		if (stoping) {
			textContainer.Translate (Vector3.up * minRollSpeed * Time.deltaTime);
			// The chosen entry is compared with the mask's world y. Once it reaches or passes that
			// height, it is snapped exactly onto it.
			MinigameTypeText typeText = typeTexts.GetRear (0);
			float targetY = containerMask.transform.position.y;
			if (typeText.transform.position.y >= targetY) {
				typeText.transform.SetPositionY (targetY);
				currentMinigameType = typeText.minigameType;
				SaveManager.mySaveData.SaveCurrentMinigameType (currentMinigameType);
				stoping = false;
			}
		}
	}

	private void OnClickChange() {
		// If CheckAndPay returns false, no spin starts. The lambda handed to it closes this panel.
		if (!Session.myUserData.CheckAndPay (price, () => {
			Close();
		})) {
			return;
		}

		// All spin state is reset here, so tapping again in the middle of a spin restarts it at
		// full speed.
		stoping = false;
		speedDown = true;
		speedDownTimer = 0;
		speedDownDuration = 3;
		minRollSpeed = 3;
		maxRollSpeed = 6;
		currentRollSpeed = maxRollSpeed;
		// Putting the container back at local y 0 returns entry 0 to the top before new entries
		// are stacked below it.
		textContainer.SetLocalPositionY (0);
		// There is no increment: RemoveAt(i) shifts the list, so i stays 1 until only entry 0
		// remains.
		for (int i = 1; i < typeTexts.Count;) {
			ResourceManager.Recycle (typeTexts [i]);
			typeTexts.RemoveAt (i);
		}
		for (int i = 0; i < 24; i++) {
			CreateRandomMinigameTypeText ();
		}
        SoundManager.PlayEffect("BtnClip");
    }

	private void OnClickConfirm() {
		// The game state is switched before the panel closes.
		GameController.instance.SetState(GameController.GameState.Minigame);
		Close ();
        SoundManager.PlayEffect("BubbleClip");
    }

	private void OnClickClose() {
		Close ();
		SoundManager.PlayEffect("CloseClip");
	}

	private void CreateRandomMinigameTypeText() {
        MinigameType minigameType = availableMinigameTypes.GetRandom();
		CreateMinigameTypeText (minigameType);
	}

	private void CreateMinigameTypeText(MinigameType minigameType) {
		MinigameTypeText typeText = MinigameTypeText.Create (textContainer);
		// The new entry is already counted as a child, so the nth child is placed at -(n-1) times
		// the text height. For example, with a height of 40 the third child sits at -80.
		float y = (textContainer.childCount - 1) * -typeText.text.rectTransform.rect.height;
		typeText.transform.SetLocalPositionY (y);
		typeText.Initialize (minigameType);
		typeTexts.Add (typeText);
	}

	#endregion
}
