/*
 * Drives the main HUD in two modes sharing one prefab: ShowHome for the player's own garden and
 * ShowVisit for someone else's. Each mode sets which buttons are visible, wires click handlers and
 * fills labels. Home mode also subscribes to coin, nickname, garden level and achievement events,
 * calling each handler once so the labels start current. Either entry point stores the panel in
 * the static instance. OnPanelClosed removes every button and model listener either mode may have
 * added, then recycles the visit button and, after a visit, the tip box. Most click handlers open
 * another panel or change GameController state, then play a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using ValsaNor;

public class MainPanel 
	: PopUpPanel
{
	/// <summary>
	/// Set by ShowHome and ShowVisit; it is not cleared when the panel closes, so it keeps pointing
	/// at the last panel shown.
	/// </summary>
	public static MainPanel instance;

	public Transform leftTopContainer;
	public Transform rightTopContainer;
	public Transform rightMiddleContainer;
	public Transform rightBottomContainer;

	public Transform leftTopContainerOpenAnchor;
	public Transform leftTopContainerCloseAnchor;
	public Transform rightTopContainerOpenAnchor;
	public Transform rightTopContainerCloseAnchor;
	public Transform rightMiddleContainerOpenAnchor;
	public Transform rightMiddleContainerCloseAnchor;
	public Transform rightBottomContainerOpenAnchor;
	public Transform rightBottomContainerCloseAnchor;

	public Button wifiOnBtn;
	public Button wifiOffBtn;

	public Button nicknameBtn;
	public Text nicknameTxt;

	public Transform commentContainer;
	public Button commentBtn;

	public Button praiseBtn;
	public Text praiseTxt;

	public Button announceBtn;

	public Button friendBtn;
	public Transform newMessageFlag;
	public Text newMessageTxt;

	public Button leftTopOpenBtn;
	public Button leftTopCloseBtn;

	public Button rightOpenBtn;
	public Button rightCloseBtn;

	public RectTransform statusLayout;
	public Image statusIcon;
	public Text statusTxt;
	public Button manageBtn;

	public Text levelTxt;

	public Button achieveBtn;

	public Button settingBtn;

	public Button dressRoomBtn;

	public Button dressShowBtn;

	public Button addFriendBtn;

	public Button partyBtn;

	public Button returnBtn;

	public Transform visitBtnContainer;
	public Text visitTxt;
	public CanvasGroup visitCanvas;

	/// <summary>
	/// Within this class only ShowHome sets gardenData and only ShowVisit sets visitData;
	/// CheckPraise relies on visitData to know it is in visit mode.
	/// </summary>
	public GardenData gardenData;
	public VisitData visitData;

	public VisitButton visitBtn;
	public EnterMinigameButton enterMinigameButton;

	public GardenTipBox gardenTipBox;

	public void ShowHome(GardenData gardenData)
	{
		instance = this;
		this.gardenData = gardenData;

		// visitBtn is created in both modes and placed first among its siblings; OnPanelClosed
		// recycles it unconditionally, so one of the two entry points must run before closing.
		visitBtn = VisitButton.Create (visitBtnContainer);
		visitBtn.transform.SetAsFirstSibling ();
		visitBtn.Show ();

		// Only home mode creates this button; Close checks it for null because visit mode leaves
		// it unset.
		enterMinigameButton = EnterMinigameButton.Create ();
		enterMinigameButton.Show ();

		Show ();

		leftTopOpenBtn.gameObject.SetActive (false);
		leftTopCloseBtn.gameObject.SetActive (true);

		announceBtn.gameObject.SetActive (true);
		friendBtn.gameObject.SetActive (true);

		rightOpenBtn.gameObject.SetActive (false);
		rightCloseBtn.gameObject.SetActive (true);
		statusIcon.gameObject.SetActive (true);
		rightMiddleContainer.gameObject.SetActive (true);

		returnBtn.gameObject.SetActive (false);

		addFriendBtn.gameObject.SetActive (false);

		partyBtn.gameObject.SetActive (true);

		dressShowBtn.gameObject.SetActive (true);

		// Both wifi buttons start hidden; OnWifiChange, scheduled at the end through Timer.Add
		// with 2f, shows exactly one of them.
		wifiOnBtn.gameObject.SetActive (false);
		wifiOffBtn.gameObject.SetActive (false);

		visitTxt.gameObject.SetActive (false);

		// Praise is disabled on the player's own garden, and home mode adds no praise handler.
		praiseBtn.interactable = false;

		leftTopOpenBtn.onClick.AddListener (OnClickLeftTopOpen);
		leftTopCloseBtn.onClick.AddListener (OnClickLeftTopClose);
		rightOpenBtn.onClick.AddListener (OnClickRightOpen);
		rightCloseBtn.onClick.AddListener (OnClickRightClose);
		nicknameBtn.onClick.AddListener (OnClickNickname);
		commentBtn.onClick.AddListener (OnClickComment);
		announceBtn.onClick.AddListener (OnClickAnnouce);
		friendBtn.onClick.AddListener (OnClickFriend);
		manageBtn.onClick.AddListener (OnClickManage);
		achieveBtn.onClick.AddListener (OnClickAchieve);
		settingBtn.onClick.AddListener (OnClickSetting);
		dressRoomBtn.onClick.AddListener (OnClickDressRoom);
		partyBtn.onClick.AddListener (OnClickParty);
		dressShowBtn.onClick.AddListener (OnClickDressShow);
		visitBtn.button.onClick.AddListener (OnClickVisit);
		returnBtn.onClick.AddListener (OnClickReturn);
		wifiOnBtn.onClick.AddListener (OnClickWifi);
		wifiOffBtn.onClick.AddListener (OnClickWifi);

		// Initial value
		newMessageTxt.text = Language.GetStr ("UI", "AH_NewMessage");

		statusIcon.sprite = ResourceManager.Get<Sprite> ("Sprite/Icon", "Gold");
		// Forces the layout to recompute now, so the status row fits the new icon in the same
		// frame rather than the next.
		LayoutRebuilder.ForceRebuildLayoutImmediate (statusLayout);

		praiseTxt.text = Session.myUserData.praise.ToString ();

		// The visit canvas is reset to interactable, and the countdown animation is replayed only
		// while MainPanelVisitCountDownAnim.isCD is set.
		visitCanvas.interactable = true;
		if (MainPanelVisitCountDownAnim.isCD) {
			MainPanelVisitCountDownAnim.Play (visitTxt, visitCanvas);
		}

		// Add Listener
		Session.myUserData.CoinChanged.AddListener (OnGoldChanged);
		// Each handler is called once right after subscribing, so the labels show current values
		// without waiting for the first change event.
		OnGoldChanged (Session.myUserData.coin);

		Session.myUserData.NickChanged.AddListener (OnMyNickChanged);
		OnMyNickChanged (Session.myUserData.nick);

		Session.GardenLevelChanged.AddListener (OnGardenLevelChanged);
		OnGardenLevelChanged ();

		ConfigHelper.GetManager<AchieveManager> ().AchieveAvailabled.AddListener (OnAchieveValueUpdated);
		OnAchieveValueUpdated ();

		Timer.Add (gameObject, OnWifiChange, 2f);
	}

	void OnMyNickChanged(string value)
	{
		nicknameTxt.text = value;
	}

	void OnGardenLevelChanged()
	{
		levelTxt.text = Language.GetStr ("UI", "C_GardenLab") + Session.gardenLevel.ToString();
	}

	void OnAchieveValueUpdated()
	{
		// An index of zero or more plays the Outline animation; a negative one, such as -1, plays
		// Idle.
		if (ConfigHelper.GetManager<AchieveManager> ().TopRewardIndex () >= 0) {
			achieveBtn.GetComponent<Animator>().Play ("Outline");
		} else {
			achieveBtn.GetComponent<Animator>().Play ("Idle");
		}
	}

	public void ShowVisit(VisitData visitData)
	{
		instance = this;
		this.visitData = visitData;

		visitBtn = VisitButton.Create (visitBtnContainer);
		visitBtn.transform.SetAsFirstSibling ();
		visitBtn.Show (Color.white);

		gardenTipBox = GardenTipBox.Create ();
		gardenTipBox.Show ();

		Show ();

		leftTopOpenBtn.gameObject.SetActive (false);
		// In visit mode both collapse toggles and the right middle container are hidden, so the
		// side containers cannot be toggled.
		leftTopCloseBtn.gameObject.SetActive (false);

		announceBtn.gameObject.SetActive (false);
		friendBtn.gameObject.SetActive (false);

		rightOpenBtn.gameObject.SetActive (false);
		rightCloseBtn.gameObject.SetActive (false);
		statusIcon.gameObject.SetActive (false);
		rightMiddleContainer.gameObject.SetActive (false);

		returnBtn.gameObject.SetActive (true);

		// The add-friend button is shown only when the visited user is not yet a friend.
		addFriendBtn.gameObject.SetActive (!FriendManager.GetInstance().IsFriend(visitData.userId));

		partyBtn.gameObject.SetActive (false);

		dressShowBtn.gameObject.SetActive (false);

		wifiOnBtn.gameObject.SetActive (false);
		wifiOffBtn.gameObject.SetActive (false);

		visitTxt.gameObject.SetActive (false);

		visitBtn.button.onClick.AddListener (OnClickVisit);
		returnBtn.onClick.AddListener (OnClickReturn);
		praiseBtn.onClick.AddListener (OnClickPraise);
		commentBtn.onClick.AddListener (OnClickComment);

		addFriendBtn.onClick.AddListener (OnClickAddFriend);

		// Labels come from visitData, not Session; statusTxt shows the visited garden's level
		// instead of a coin total, because this mode adds no CoinChanged listener.
		nicknameTxt.text = visitData.gardenData.playerData.nickname;
		praiseTxt.text = visitData.praise.ToString ();
		statusTxt.text = Language.GetStr ("UI", "C_GardenLab") + visitData.gardenData.level.ToString();
		LayoutRebuilder.ForceRebuildLayoutImmediate (statusLayout);

		visitCanvas.interactable = true;
		if (MainPanelVisitCountDownAnim.isCD) {
			MainPanelVisitCountDownAnim.Play (visitTxt, visitCanvas);
		}

		// Praise stays disabled until CheckPraise's reply says the visited user has not been
		// praised yet.
		praiseBtn.interactable = false;
		CheckPraise ();
	}

	public override void Close ()
	{
		base.Close ();

		// Only home mode creates enterMinigameButton; clearing the field after closing keeps a
		// second Close from closing it again.
		if (enterMinigameButton != null) {
			enterMinigameButton.Close ();
			enterMinigameButton = null;
		}
	}

	public override void OnPanelClosed ()
	{
		base.OnPanelClosed ();

		// Listeners are removed for both modes at once; removing a UnityEvent listener that was
		// never added has no effect, so this works whichever entry point ran.
		leftTopOpenBtn.onClick.RemoveListener (OnClickLeftTopOpen);
		leftTopCloseBtn.onClick.RemoveListener (OnClickLeftTopClose);
		rightOpenBtn.onClick.RemoveListener (OnClickRightOpen);
		rightCloseBtn.onClick.RemoveListener (OnClickRightClose);
		nicknameBtn.onClick.RemoveListener (OnClickNickname);
		commentBtn.onClick.RemoveListener (OnClickComment);
		announceBtn.onClick.RemoveListener (OnClickAnnouce);
		friendBtn.onClick.RemoveListener (OnClickFriend);
		manageBtn.onClick.RemoveListener (OnClickManage);
		achieveBtn.onClick.RemoveListener (OnClickAchieve);
		settingBtn.onClick.RemoveListener (OnClickSetting);
		dressRoomBtn.onClick.RemoveListener (OnClickDressRoom);
		partyBtn.onClick.RemoveListener (OnClickParty);
		dressShowBtn.onClick.RemoveListener (OnClickDressShow);
		visitBtn.button.onClick.RemoveListener (OnClickVisit);
		returnBtn.onClick.RemoveListener (OnClickReturn);
		wifiOnBtn.onClick.RemoveListener (OnClickWifi);
		wifiOffBtn.onClick.RemoveListener (OnClickWifi);
		praiseBtn.onClick.RemoveListener (OnClickPraise);
		addFriendBtn.onClick.RemoveListener (OnClickAddFriend);

		// The model events belong to Session and its data, so they must be unsubscribed here or
		// they may keep calling this panel's handlers.
		Session.myUserData.CoinChanged.RemoveListener (OnGoldChanged);
		Session.myUserData.NickChanged.RemoveListener (OnMyNickChanged);
		Session.GardenLevelChanged.RemoveListener (OnGardenLevelChanged);
		ConfigHelper.GetManager<AchieveManager> ().AchieveAvailabled.RemoveListener (OnAchieveValueUpdated);

		// gardenTipBox exists only after ShowVisit, hence the null check; visitBtn is created by
		// both modes and recycled without one.
		if (gardenTipBox != null) {
			ResourceManager.Recycle (gardenTipBox);
		}
		ResourceManager.Recycle (visitBtn);
	}

	public static MainPanel Create()
	{
		return ResourceManager.Instantiate<MainPanel> ("Prefab/UI/Main", "MainPanel", MainCanvas.GetMiddle ());
	}

	public void OnGoldChanged(double value)
	{
		// The manage button outlines whenever ControlManager.GetTopAvailable returns an entry, so
		// any coin change can set or clear the highlight.
		statusTxt.text = UnitUtil.RoundToString (value, 1);

		ControlData available = ControlManager.GetTopAvailable ();
		if (available != null) {
			manageBtn.GetComponent<Animator>().Play ("Outline");
		} else {
			manageBtn.GetComponent<Animator>().Play ("Idle");
		}
	}

	public void OnClickLeftTopOpen()
	{
		leftTopOpenBtn.gameObject.SetActive (false);
		leftTopCloseBtn.gameObject.SetActive (true);
		// Opening passes the container as the second argument; closing passes the close button's
		// transform instead.
		MainPanelContainerAnim.Play (leftTopContainer, leftTopContainer, leftTopContainerOpenAnchor);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickLeftTopClose()
	{
		leftTopOpenBtn.gameObject.SetActive (true);
		leftTopCloseBtn.gameObject.SetActive (false);
		MainPanelContainerAnim.Play (leftTopContainer, leftTopCloseBtn.transform, leftTopContainerCloseAnchor);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickRightOpen()
	{
		rightOpenBtn.gameObject.SetActive (false);
		rightCloseBtn.gameObject.SetActive (true);
		MainPanelContainerAnim.Play (rightTopContainer, rightTopContainer, rightTopContainerOpenAnchor);
		MainPanelContainerAnim.Play (rightMiddleContainer, rightMiddleContainer, rightMiddleContainerOpenAnchor);
		MainPanelContainerAnim.Play (rightBottomContainer, rightBottomContainer, rightBottomContainerOpenAnchor);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickRightClose()
	{
		rightOpenBtn.gameObject.SetActive (true);
		rightCloseBtn.gameObject.SetActive (false);
		MainPanelContainerAnim.Play (rightTopContainer, rightCloseBtn.transform, rightTopContainerCloseAnchor);
		MainPanelContainerAnim.Play (rightMiddleContainer, rightMiddleContainer, rightMiddleContainerCloseAnchor);
		MainPanelContainerAnim.Play (rightBottomContainer, rightBottomContainer, rightBottomContainerCloseAnchor);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickNickname()
	{
		NicknamePanel.Create ();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickComment()
	{
		CommentPanel.Create ().Show ();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickAnnouce()
	{
		NotifyPanel.Create ().Show ();
		SoundManager.PlayEffect ("BubbleClip", 1f);
	}

	public void OnClickFriend()
	{
		FriendPanel.Create().Show();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickManage()
	{
		// When an entry is available the list scrolls to controlIndex minus one within its
		// controlClass, e.g. controlIndex 3 scrolls to position 2.
		ControlPanel panel = ControlPanel.Create ();
		panel.Show ();
		ControlData available = ControlManager.GetTopAvailable ();
		if (available != null) {
			panel.ScrollTo (available.controlClass, available.controlIndex - 1);
		}
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickAchieve()
	{
		AchivementPanel.Create ().Show ();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickSetting()
	{
		SettingPanel.Create ().Show();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickDressRoom()
	{
		GameController.instance.SetState (GameController.GameState.DressRoom);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickParty()
	{
		PartyListPanel.Create ();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickDressShow()
	{
		DressShowPanel.Create ().Show ();
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickVisit()
	{
		// With no visit targets the click does nothing: no countdown, no state change and no
		// sound.
		if (VisitManager.visitDatas.Count == 0) {
			return;
		}
		MainPanelVisitCountDownAnim.Play (visitTxt, visitCanvas);
		GameController.instance.SetState (GameController.GameState.Visit);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickReturn()
	{
		// Leaving a visit goes through the VisitToGarden state rather than calling ShowHome here.
		GameController.instance.SetState (GameController.GameState.VisitToGarden);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	public void OnClickWifi()
	{
		string wifiState = null;
		// ReachableViaLocalAreaNetwork is Unity's value for wifi or cable; carrier data and no
		// network both take the off branch.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			wifiState = Language.GetStr ("UI", "C_Wifi");
			// The localized C_Wifi text carries Language.replaceLabel as a placeholder, swapped
			// here for the on or off wording.
			wifiState = wifiState.Replace (Language.replaceLabel, Language.GetStr ("UI", "C_WifiOn"));
		} else {
			wifiState = Language.GetStr ("UI", "C_Wifi");
			wifiState = wifiState.Replace (Language.replaceLabel, Language.GetStr ("UI", "C_WifiOff"));
		}

		AlertPanel.Show (wifiState, AlertPanel.YES, null);
		SoundManager.PlayEffect ("BubbleClip", 1f);
	}

	public void OnWifiChange()
	{
		// Uses the same reachability test as OnClickWifi, so the shown icon and the alert text
		// agree.
		if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			wifiOnBtn.gameObject.SetActive (true);
			wifiOffBtn.gameObject.SetActive (false);
		} else {
			wifiOnBtn.gameObject.SetActive (false);
			wifiOffBtn.gameObject.SetActive (true);
		}
	}

	void CheckPraise()
	{
		// Only ShowVisit calls this, and it sends no request when visitData is missing.
		if (visitData == null) {
			return;
		}

		PraiseRequest.IsPraise (visitData.userId).ResultEvent.AddListener(delegate(bool success, JsonData json)
			{
				if(success == true)
				{
					// A reply whose "i" field is above zero counts as already praised and locks
					// the button; zero or below enables it. A failed request changes nothing,
					// leaving the button disabled.
					if(JsonUtil.ToInt(json, "i") > 0)
					{
						SetPraiseBtnClicked();
					}
					else
					{
						praiseBtn.interactable = true;
					}
				}
			});
	}

	public void OnClickPraise()
	{
		// The button is locked before the request goes out, so a quick second tap cannot send
		// another praise.
		SetPraiseBtnClicked ();
		// Only the label shows praise plus one, e.g. 41 becomes 42; visitData.praise itself is not
		// changed here.
		praiseTxt.text = (visitData.praise + 1).ToString ();
		PraiseRequest.Praise (visitData.userId);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}

	void SetPraiseBtnClicked()
	{
		// The same look is used for an already-praised garden, and setting interactable to false
		// keeps the button from being pressed again.
		praiseBtn.GetComponent<Image> ().color = StringUtil.ToColor ("FF7A7AFF");
		praiseTxt.color = Color.white;
		praiseBtn.interactable = false;
	}

	void OnClickAddFriend()
	{
		AddFriendPanel.AttempAddFriend (visitData.userId);
		SoundManager.PlayEffect ("BtnClip", 1f);
	}
}
