/*
 * Holds the party room state for the session as a lazily created singleton: players and nicknames
 * keyed by user id, and chest data keyed by chest id, all fed by MessageManager messages. Start
 * fills in the local player's data, subscribes OnMessageGot and asks to join currentItemData's
 * room; Reset clears players and nicknames and unsubscribes. OnMessageGot updates the maps and
 * then raises the UnityEvent that PartyBackground listens to. It also keeps a per-user PlayerPrefs
 * JSON list of rooms holding the user's own chests. After joining, it sends the due entries as
 * refund requests and drops the refunded ones when the server answers.
 */
using UnityEngine;
using System;
using Sfs2X.Entities.Data;
using System.Collections.Generic;
using ValsaNor;
using Sfs2X.Entities;
using LitJson;

/// <summary>
/// These empty subclasses fix the generic UnityEvent parameters so that each event field has a
/// concrete type.
/// </summary>
public class PartyPlayerEvent : UnityEngine.Events.UnityEvent<PartyPlayerData> {

}

public class PartyMoveEvent : UnityEngine.Events.UnityEvent<int,Vector3> {

}

public class PartyClothesEvent : UnityEngine.Events.UnityEvent<int,AvatarData> {

}

public class PartyChatEvent : UnityEngine.Events.UnityEvent<PartyMessageData> {

}

public class PartyChestEvent : UnityEngine.Events.UnityEvent<PartyChestData> {

}

public class PartyController  {
	
	/// <summary>
	/// Must be set before Start, which sends its roomId; its isSystemParty flag turns off refund
	/// records.
	/// </summary>
	public PartyItemData currentItemData;
	public PartyPlayerData myPlayerData;
	private DictList<int,string> nickDict;
	private DictList<int,PartyPlayerData> playerDict;
	/// <summary>
	/// Reset does not clear chestDict; ReceiveAllChestData replaces it after the next join.
	/// </summary>
	private DictList<long,PartyChestData> chestDict;

	#region Singleton
	private static PartyController instance;
	public static PartyController GetInstance()
	{
		if (instance == null)
		{
			instance = new PartyController ();
		}
		return instance;
	}
	#endregion

	public PartyController(){
		nickDict = new DictList<int, string> ();
		playerDict = new DictList<int, PartyPlayerData> ();
		chestDict = new DictList<long,PartyChestData> ();
		// The same myPlayerData object is reused on every join and stored in playerDict when a
		// join succeeds.
		myPlayerData = new PartyPlayerData ();
	}

	#region member
	public GameEvent RoomJoined = new GameEvent();
	public GameEvent RoomJoinFailed = new GameEvent();
	public PartyPlayerEvent EnterEvent = new PartyPlayerEvent();
	public PartyMoveEvent MoveEvent = new PartyMoveEvent();
	public PartyClothesEvent ClothesChanged = new PartyClothesEvent();
	public PartyChatEvent ChatEvent = new PartyChatEvent();
	public PartyChestEvent NewChestEvent = new PartyChestEvent();
	public GameEvent AllChestGot = new GameEvent();
	public GameLongEvent ChestAwarded = new GameLongEvent();
	public GameIntEvent PlayerExit = new GameIntEvent();
	#endregion
	
	public void Start(){
		// Filled from the current outfit and account before joining, so the Instantiate sent after
		// success carries them.
		myPlayerData.avatarData = ConfigHelper.GetManager<DressManager> ().currentAvatar;
		myPlayerData.nickname = PlayerManager.GetInstance ().playerData.nickname;
		myPlayerData.id = PlayerManager.GetInstance ().playerData.id;

		// Subscribing before the join request lets the join reply reach OnMessageGot.
		MessageManager.GetInstance ().MessageGot.AddListener (OnMessageGot);
		MessageManager.GetInstance ().SendJoinRomm (currentItemData.roomId);
	}
		
	public void Reset(){
		nickDict.Clear ();
		playerDict.Clear ();

		MessageManager.GetInstance ().MessageGot.RemoveListener (OnMessageGot);
	}

	void OnMessageGot(CommandReceive cmd,Message msg){
		switch (cmd) {
		case CommandReceive.JoinRoomSucceed:
			myPlayerData.uid = Session.connection.userId;
			// A zero position tells PartyBackground to spawn the player at its anchor.
			myPlayerData.position = Vector3.zero;
			myPlayerData.createTime = PartyItemData.ParseDateTime (msg.data.GetLong (MessageLabel.DateTime));
			playerDict.Add (myPlayerData.uid, myPlayerData);
			nickDict.Add (myPlayerData.uid, myPlayerData.nickname);
			MessageManager.GetInstance ().roomId = msg.data.GetInt (MessageLabel.RoomID);

			// Target -1 broadcasts the local player to the room; each receiver answers directly,
			// as handled below.
			MessageManager.GetInstance ().SendInstantiate (myPlayerData,-1);

			// Requests the full chest list, then asks for refunds on the stored rooms that are
			// due.
			MessageManager.GetInstance ().SendGetAllChest ();
			MessageManager.GetInstance ().SendChestRefund (GetChestRefundRoomIds());
			RoomJoined.Invoke ();
			break;
		case CommandReceive.JoinRoomError:
			RoomJoinFailed.Invoke ();
			break;
		case CommandReceive.ReceiveInfo:
			ISFSObject sfsObject = msg.data.GetSFSObject (MessageLabel.Data);
			int infoID = sfsObject.GetInt (MessageLabel.InfoID);
			int targetUserId = msg.data.GetInt (MessageLabel.TargetUserID);

			// Handshake: A joins and broadcasts with target -1. B accepts it and replies with
			// target A. A accepts that because the target is its own uid, and since the target is
			// not negative, A sends no reply, so the exchange ends. Echoes of one's own uid are
			// ignored.
			if(infoID == InfoID.Instantiate.GetHashCode()){
				// 只有这个是真正接收广播的，其他全部point to point
				if (targetUserId >= 0 && targetUserId != Session.connection.userId) {
					return;
				}
				int uid = sfsObject.GetInt (InfoLabel.SenderID.GetHashCode ().ToString ());
				if (uid == Session.connection.userId) {
					return;
				}
				PartyPlayerData playerData = new PartyPlayerData ();
				playerData.id = sfsObject.GetUtfString (InfoLabel.SerialNumber.GetHashCode ().ToString ());
				playerData.nickname = sfsObject.GetUtfString (InfoLabel.NickName.GetHashCode ().ToString ());
				playerData.uid = uid;
				int[] clothes = sfsObject.GetIntArray (InfoLabel.Close.GetHashCode ().ToString ());
				playerData.avatarData = Player.ParseClothes (clothes);
				playerData.position = Player.ParseVector3 (sfsObject.GetUtfString (InfoLabel.Position.GetHashCode ().ToString ()));
				// Known players are replaced rather than added, and EnterEvent still fires, so
				// PartyBackground gets OnPlayerEnter again for that uid.
				if (playerDict.ContainsKey (playerData.uid)) {
					playerDict.Set (playerData.uid, playerData);
				} else {
					playerDict.Add (playerData.uid, playerData);
				}
				EnterEvent.Invoke (playerData);
				if (targetUserId < 0) {
					MessageManager.GetInstance ().SendInstantiate(myPlayerData,uid);
				}
				if (!nickDict.ContainsKey (playerData.uid)) {
					nickDict.Add (playerData.uid, playerData.nickname);
				} else {
					nickDict.Set (playerData.uid, playerData.nickname);
				}
			}else if(infoID == InfoID.Synchronize.GetHashCode()){
				int uid = sfsObject.GetInt (InfoLabel.SenderID.GetHashCode ().ToString ());
				// A Synchronize message carries a destination or clothes, and the destination is
				// checked first. The stored position is updated, so players spawned later from
				// GetPlayerDatas start at their last destination.
				if (sfsObject.ContainsKey (InfoLabel.Destination.GetHashCode ().ToString ())) {
					Vector3 position = Player.ParseVector3 (sfsObject.GetUtfString (InfoLabel.Destination.GetHashCode ().ToString ()));
					PartyPlayerData playerData = playerDict.GetValueByKey (uid);
					if (playerData != null) {
						playerData.position = position;
					}
					MoveEvent.Invoke (uid, position);
				} else if (sfsObject.ContainsKey (InfoLabel.Close.GetHashCode ().ToString ())) {
					int[] clothes = sfsObject.GetIntArray (InfoLabel.Close.GetHashCode ().ToString ());
					AvatarData avatarData = Player.ParseClothes (clothes);
					ClothesChanged.Invoke (uid, avatarData);
				}
			}else if(infoID == InfoID.ReceiveExpression.GetHashCode()){
				int uid = sfsObject.GetInt (InfoLabel.SenderID.GetHashCode().ToString());
				int expression = sfsObject.GetInt (InfoLabel.Expression.GetHashCode ().ToString ());
				PartyMessageData messageData = new PartyMessageData ();
				messageData.playerId = uid;
				messageData.playerNickname = GetNick (uid);
				// Null content marks this as an emoji message for OnReceiveMessage.
				messageData.content = null;
				messageData.emoj = EnumHelper.GetEnumByCode<DBAvatar.Emoji>(expression);
				messageData.sendTime = System.DateTime.Now;
				ChatEvent.Invoke (messageData);
			}else if(infoID == InfoID.ReceivePublicMessage.GetHashCode()){
				int uid = sfsObject.GetInt (InfoLabel.SenderID.GetHashCode().ToString());
				string msgStr = sfsObject.GetUtfString(InfoLabel.Message.GetHashCode().ToString());
				PartyMessageData messageData = new PartyMessageData ();
				messageData.playerId = uid;
				// GetNick gives an empty string for uids with no nickname.
				messageData.playerNickname = GetNick (uid);
				messageData.content = msgStr;
				messageData.sendTime = System.DateTime.Now;
				ChatEvent.Invoke (messageData);
			}
			break;
		case CommandReceive.CreateChestSucceed:
			
			break;
		case CommandReceive.CreateChestError:
			// 失败就退钱
			AlertPanel.Show(Language.GetStr("UI","AA_CreateError") ,AlertPanel.BTN_OK,null);
			ChestCreatePanel.GetBackCost ();
			break;
		case CommandReceive.ReceiveNewChest:
			PartyChestData chestData = new PartyChestData(msg.data.GetSFSObject(MessageLabel.Data));
			// New chest data is added, or replaces the entry with the same id. Chests owned by
			// this user are also recorded for refund.
			if (chestDict.ContainsKey (chestData.chestId)) {
				chestDict.Set (chestData.chestId, chestData);
			} else {
				chestDict.Add (chestData.chestId, chestData);
			}

			if (chestData.owner == Session.myUserId) {
				AddChestRefundRoomId (chestData);
			}
			NewChestEvent.Invoke (chestData);
			break;
		case CommandReceive.ReceiveChestRefund:
			int refund = msg.data.GetInt (MessageLabel.Data);
			if (refund > 0) {
				Session.myUserData.diamond += refund;
				// The localized text is split at its placeholder so the diamond icon goes between
				// the halves. "A<placeholder>B" gives "A", the icon, then "refund B".
				string[] refundParts = StringUtil.Split(Language.GetStr("UI","Y_Refund").Replace("<(钻石)>","|"),'|');
				MessageBox.Show (refundParts [0], PriceUtil.GetSprite (Price.PriceType.Diamond), refund + " " + refundParts [1]);
			}
			// The returned room ids are cleared from chests and stored records even when the
			// refund is zero.
			int[] refundRoomIds = msg.data.GetIntArray (MessageLabel.DataArray);
			RemoveChestRefundRoomId (refundRoomIds);
			break;
		case CommandReceive.ReceiveAllChestData:
			// The chest map is rebuilt from scratch; AllChestGot then makes PartyBackground
			// rebuild its chest objects.
			chestDict.Clear ();
			ISFSArray chestArray = msg.data.GetSFSArray (MessageLabel.DataArray);
			Debug.Log ("ReceiveAllChestData : " + chestArray.Size());
			for(int i = 0 ; i < chestArray.Size() ; i ++){
				PartyChestData chestInfo = new PartyChestData (chestArray.GetSFSObject(i));
				chestDict.Add (chestInfo.chestId, chestInfo);
			}
			AllChestGot.Invoke ();
			break;
		case CommandReceive.ReceiveChestAward:
			PartyChestAwardData awardData = new PartyChestAwardData ();
			awardData.diamond = msg.data.GetInt (MessageLabel.Data);
			awardData.chestId = msg.data.GetLong (MessageLabel.ChestID);
			// The award is applied, or reported as sold out when it is 0, before ChestAwarded
			// removes the chest from the scene.
			PartyChestAwardManager.GetInstance ().GetAward (awardData);

			ChestAwarded.Invoke (awardData.chestId);
			break;
		case CommandReceive.OtherExitRoom:
			int exitUid = msg.data.GetInt (MessageLabel.UserID);
			// Player data is removed before PlayerExit is raised, so listeners no longer find it
			// in GetPlayerDatas.
			playerDict.Remove (exitUid);
			PlayerExit.Invoke (exitUid);
			break;
		}
	}

	string GetNick(int uid){
		string nickname = nickDict.GetValueByKey (uid);
		if (!StringUtil.Empty (nickname)) {
			return nickname;
		}
		return string.Empty;
	}


	/// <summary>
	/// Reads the JSON array of records, where "r" is a room id and "t" is a time, and returns the
	/// ids whose time is earlier than now. It returns an empty list when nothing is stored.
	/// </summary>
	List<int> GetChestRefundRoomIds(){
		List<int> refundRoomIds = new List<int> ();
		string key = GetChestRefundKey ();
		string json = PlayerPrefsManager.GetString (key);
		if (StringUtil.Empty (json)) {
			return refundRoomIds;
		}
		DateTime now = DateTime.Now;

		JsonData records = JsonMapper.ToObject (json);
		for (int i = 0; i < records.Count; i++) {
			JsonData data = records [i];
			int roomId = JsonUtil.ToInt (data, "r");
			DateTime validTime = JsonUtil.ToDateTime (data, "t");
			if (validTime < now) {
				refundRoomIds.Add (roomId);
			}
		}
		return refundRoomIds;
	}

	/// <summary>
	/// Does nothing in system parties. Each room id keeps one record: an existing record has its
	/// time refreshed, otherwise a record is appended, and the whole array is written back.
	/// </summary>
	void AddChestRefundRoomId(PartyChestData chestData){
		if (currentItemData.isSystemParty) {
			return;
		}
		int roomId = chestData.dbRoomId;
		string key = GetChestRefundKey ();
		JsonData records = null;
		string json = PlayerPrefsManager.GetString (key);
		if (StringUtil.Empty (json)) {
			records = JsonMapper.ToObject ("[]");
		} else {
			records = JsonMapper.ToObject (json);
		}
		bool added = false;
		for (int i = 0; i < records.Count; i++) {
			int recordedRoomId = JsonUtil.ToInt (records [i], "r");
			if (recordedRoomId == roomId) {
				records [i]["t"] = DateTime.Now.ToString();
				added = true;
				break;
			}
		}
		if (!added) {
			JsonData newRecord = new JsonData ();
			newRecord ["r"] = roomId;
			newRecord ["t"] = DateTime.Now.ToString();
			records.Add (newRecord);
		}
		PlayerPrefsManager.Set (key, records.ToJson ());
	}

	void RemoveChestRefundRoomId(int[] roomIds){
		long myUid = Session.myUserId;
		// Walks backward so that RemoveAt(i) cannot shift entries not yet visited. Each chest of
		// this user in a refunded room is removed, and ChestAwarded makes the scene drop it.
		for (int i = chestDict.Count-1; i >= 0; i--) {
			
			PartyChestData chestData =chestDict.GetValueByIndex (i);
			for (int j = 0; j < roomIds.Length; j++) {

				if (chestData.dbRoomId == roomIds[j] && chestData.owner == myUid) {
					
					chestDict.RemoveAt (i);
					ChestAwarded.Invoke (chestData.chestId);
					break;
				}
			}
		}

		string key = GetChestRefundKey ();
		string json = PlayerPrefsManager.GetString (key);
		if (StringUtil.Empty (json)) {
			return;
		}
		// Keeps only the records whose room was not refunded: stored rooms 4, 7 and 9 with [7]
		// refunded leave 4 and 9.
		JsonData keptRecords = JsonMapper.ToObject ("[]");
		JsonData records = JsonMapper.ToObject (json);
		for (int i = 0; i < records.Count; i++) {
			JsonData data = records [i];
			int roomId = JsonUtil.ToInt (data, "r");
			bool refunded = false ;
			for (int j = 0; j < roomIds.Length; j++) {
				if (roomId == roomIds [j]) {
					refunded = true;
				}
			}
			if (!refunded) {
				keptRecords.Add (data);
			}
		}
		PlayerPrefsManager.Set (key, keptRecords.ToJson ());
	}
	string GetChestRefundKey(){
		// Keyed per user, so the records of different accounts on one device stay apart.
		return "chest_refund_" + Session.myUserId;
	}



	/// <summary>
	/// Returns a new list filled by MergeTo from the stored player data.
	/// </summary>
	public List<PartyPlayerData> GetPlayerDatas(){
		List<PartyPlayerData> allPlayers = new List<PartyPlayerData> ();
		playerDict.MergeTo (allPlayers);
		return allPlayers;
	}

	public List<PartyChestData> GetChestDatas(){
		List<PartyChestData> allChests = new List<PartyChestData> ();
		chestDict.MergeTo (allChests);
		return allChests;
	}
}
