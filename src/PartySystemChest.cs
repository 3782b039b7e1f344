/*
 * PartyChestAwardManager keeps client records in PlayerPrefs for each user and chest, namely when
 * the chest was opened and how many tries have been used, and applies awards from the server.
 * PartySystemChest is a chest that switches between active and inactive. Server messages set its
 * active time, and OnCheckActive compares that time with the last local open to either enable it
 * or gray it out behind a countdown HUD. A timer counts the HUD down and, once time runs out while
 * the chest is still disabled, asks the server for its state at most every checkInterval. A click
 * sends an award request only when the chest is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;
using Sfs2X.Entities.Data;
using UnityEngine.EventSystems;
using System;

public class PartyChestAwardData{
	public long chestId;
	public int diamond;
}

public class PartyChestAwardManager{
	#region Singleton
	private static PartyChestAwardManager instance;
	public static PartyChestAwardManager GetInstance()
	{
		if (instance == null) {
			instance = new PartyChestAwardManager ();
		}
		return instance;
	}
	#endregion

	/// <summary>
	/// True once GetAward has stored an open time for this user and chest.
	/// </summary>
	public bool IsChestOpened(long chestId){
		return PlayerPrefsManager.HasKey (GetOpenedKey (chestId));
	}

	/// <summary>
	/// With no record it returns a time one year back, so OnCheckActive treats the chest as not
	/// opened since it was activated. An unparsable value gives now.
	/// </summary>
	public DateTime ChestOpenTime(long chestId){
		string key = GetOpenedKey (chestId);
		if (PlayerPrefsManager.HasKey (key)) {
			return StringUtil.ToDateTime (PlayerPrefsManager.GetString (key),DateTime.Now);
		} else {
			return DateTime.Now.AddYears (-1);
		}
	}

	string GetOpenedKey(long chestId){
		return "open_"+Session.myUserId+"_"+chestId;
	}

	public int GetRemainChance(long chestId){
		int count = PlayerPrefsManager.GetInt (GetChanceKey(chestId));
		// Tries left are MAX_CHANCE minus the tries used, floored at zero: 2 used leaves 1, and 5
		// used leaves 0.
		return Mathf.Max (MAX_CHANCE - count, 0);
	}

	public void ReduceChance(long chestId){
		int count = PlayerPrefsManager.GetInt (GetChanceKey(chestId));
		PlayerPrefsManager.Set (GetChanceKey(chestId),count+1);
	}

	string GetChanceKey(long chestId){
		return "chance_" + Session.myUserId + "_" + chestId;
	}
	public const int MAX_CHANCE = 3;

	System.Action<PartyChestAwardData> requestCallback;
	public void GetAward(PartyChestAwardData awardData){
		// Zero diamonds means sold out and records nothing. Otherwise the open time is stored,
		// which starts the ten-minute wait in OnCheckActive, and the diamonds and achievement are
		// added.
		if (awardData.diamond == 0) {
			AlertPanel.Show (Language.GetStr("UI","Y_SoldOut"),AlertPanel.BTN_OK,null);
		} else {
			PlayerPrefsManager.Set (GetOpenedKey(awardData.chestId), DateTime.Now.ToString());

			Session.myUserData.diamond += awardData.diamond;

			ChestAwardPanel.Create (awardData.diamond);

			ConfigHelper.GetManager<AchieveManager> ().AddAchieveValue (AchieveData.AchieveType.GetChestAwardAmt, 1);
		}
	}
}

public class PartySystemChest : PartyChest {
	bool disabled;
	Material defaultMaterial;
	PartyChestMessageFollowHUD messageHUD;
	void Awake(){
		// Listens until OnPanelClosed removes the handler; OnTick is registered with Timer on this
		// object.
		MessageManager.GetInstance ().MessageGot.AddListener (OnMessageGot);
		Timer.Add (gameObject, OnTick, 1);
	}

	void OnMessageGot(CommandReceive cmd,Message msg){
		switch (cmd) {
		case CommandReceive.ActivateDefaultChest:
			DateTime activeTime = PartyItemData.ParseDateTime (msg.data.GetLong(MessageLabel.Data));
			data.activeTime = activeTime;
			OnCheckActive (data.activeTime);
			break;
		case CommandReceive.ReceiveChestAward:
			// An award on this chest triggers a status check, and the answer comes back as one of
			// the Activate, Deactivate or Reactivate cases.
			if (chestId == msg.data.GetLong (MessageLabel.ChestID)) {
				MessageManager.GetInstance ().SendCheckDefaultChest ();
			}
			break;
		case CommandReceive.DeactivateDefaultChest:
			// Deactivation gives the remaining wait directly instead of deriving it from a time.
			reactiveTimeLeft = msg.data.GetLong (MessageLabel.Data);
			Disable ();
			disabled = true;
			break;
		case CommandReceive.ReactivateDefaultChest:
			DateTime reactivateTime = PartyItemData.ParseDateTime (msg.data.GetLong(MessageLabel.Data));
			data.activeTime = reactivateTime;
			OnCheckActive (data.activeTime);
			break;
		}
	}

	public PartySystemChest Initialize(PartyChestData data){
		this.data = data;
		chestId = data.chestId;
		icon.sprite = ResourceManager.Get<Sprite>("Sprite/Icon","系统宝箱");
		OnCheckActive(data.activeTime);
		return this;
	}

	float reactiveTimeLeft;
	float checkInterval = 5;
	float lastCheckTime;
	void OnCheckActive(DateTime activeTime){
		DateTime openTime = PartyChestAwardManager.GetInstance ().ChestOpenTime (chestId);

		// Activated at 12:00 and opened at 12:03, the wait runs to 12:10, so at 12:05 it is 300
		// seconds. Without a later open, only the activation time counts.
		if (openTime > data.activeTime) {
			// 比生成时间还晚，说明开过，需要等十分钟
			reactiveTimeLeft = GameTime.DateTimeDeleta2Sec(activeTime.AddMinutes (10),DateTime.Now); 
		} else {
			reactiveTimeLeft = GameTime.DateTimeDeleta2Sec(activeTime,DateTime.Now); 
		}

		// Only a negative value enables the chest; zero or more keeps it disabled with a
		// countdown.
		if (reactiveTimeLeft < 0) {
			Enable ();
			if (messageHUD != null) {
				messageHUD.Close ();
			}
			messageHUD = null;
			disabled = false;
		} else {
			Disable ();
			disabled = true;
		}
	}

	void OnTick(){
		// While time is left, the HUD shows it rounded up. Afterwards a still-disabled chest polls
		// the server no more than once per checkInterval of GameTime.time.
		reactiveTimeLeft -- ;
		if (reactiveTimeLeft > 0) {
			messageHUD.contentTxt.text = Mathf.CeilToInt (reactiveTimeLeft).ToString ();
		} else {
			if (!disabled)
				return;
			if (GameTime.time - lastCheckTime > checkInterval) {
				MessageManager.GetInstance ().SendCheckDefaultChest ();
				lastCheckTime = GameTime.time;
			}
		}
	}

	void Update(){
		if (messageHUD != null) {
			// The countdown HUD follows countDownAnchor every frame.
			messageHUD.transform.position = countDownAnchor.position;
		}
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		if (disabled) {
			AlertPanel.Show (Language.GetStr("UI","Y_Unactive"),AlertPanel.BTN_OK,null);
		} else {
			MessageManager.GetInstance ().SendChestAward (chestId);
		}
	}

	void Enable(){
		if (defaultMaterial != null) {
			icon.material = defaultMaterial;
		}
	}

	void Disable(){
		// The current material is saved before the gray one replaces it, so Enable can restore it
		// later; a chest already disabled keeps the material saved then.
		if (!disabled) {
			defaultMaterial = icon.material;
		}
		icon.material = ResourceManager.Get<Material> ("Effect","GraySpriteMaterial");
		// Any old HUD is closed before a new one is made, so only one countdown shows.
		if (messageHUD != null) {
			messageHUD.Close ();
		}
		messageHUD = PartyMessageFollowHUD.Create<PartyChestMessageFollowHUD>();
		messageHUD.Show ();
	}

	public override void Save ()
	{
		base.Save ();
		// Saving closes and forgets the countdown HUD.
		if (messageHUD != null) {
			messageHUD.Close ();
		}
		messageHUD = null;
	}

	public override void OnPanelClosed ()
	{
		base.OnPanelClosed ();
		// Stops message handling and restores the saved material.
		MessageManager.GetInstance ().MessageGot.RemoveListener (OnMessageGot);
		Enable();
	}
}
