/*
 * Draws the party scene: one Player object per user id and one PartyChest per chest id, kept in
 * step with PartyController's singleton through its UnityEvents. Create adds the popup and builds
 * the chests. OnWillShow subscribes the handlers and spawns every player the controller already
 * holds. OnPanelClosed recycles the players, saves the chests and removes the same handlers. Each
 * FixedUpdate eases the camera toward the local player within fixed borders, scrolls the sky to
 * match, and turns a left click on the ground into a local move plus a move message. Ground
 * positions come from GetColliderPosition, which raycasts from a screen point and accepts only
 * hits whose parent carries this component.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using ValsaNor;
using Sfs2X.Entities.Data;

public class PartyBackground : PopUpPanel {
	/// <summary>
	/// Set by Create, so other code can reach the background that is currently shown.
	/// </summary>
	public static PartyBackground instance;
	/// <summary>
	/// The Player whose uid equals the session's user id. While it is null, UpdatePosition and
	/// UpdateMouse return at once.
	/// </summary>
	public Player myPlayer;

	public Transform sky;
	public Transform grass;
	public Transform playerAnchor;
	public Transform systemChestAnchor;
	/// <summary>
	/// The camera's x is clamped between the camera borders, and the sky is placed between the sky
	/// borders in the same proportion.
	/// </summary>
	public Transform skyLeftBorder,skyRightBorder;
	public Transform cameraLeftBorder,cameraRightBorder;
	public Camera gameCamera;

	/// <summary>
	/// Players on screen, keyed by user id. Chests on screen, keyed by chest id.
	/// </summary>
	public ValsaNor.DictList<int,Player> playerDict;
	public ValsaNor.DictList<long,PartyChest> partyChests;

	void Awake(){
		// Camera used for following and for screen conversion; GetColliderPosition asks MainCamera
		// for its own ray.
		gameCamera = MainCamera.GetCamera ();
		playerDict = new ValsaNor.DictList<int, Player> ();
		partyChests = new DictList<long, PartyChest> ();
	}


		
	public override void OnWillShow ()
	{
		base.OnWillShow ();

		PartyController controller = PartyController.GetInstance ();
		// Every handler added here has a matching RemoveListener in OnPanelClosed, so the two
		// lists must stay paired.
		controller.EnterEvent.AddListener (OnPlayerEnter);
		controller.MoveEvent.AddListener (OnPlayerMove);
		controller.ClothesChanged.AddListener (OnPlayerClothes);
		controller.ChatEvent.AddListener (OnReceiveMessage);
		controller.NewChestEvent.AddListener (OnReceiveChest);
		controller.AllChestGot.AddListener (OnChestsRefresh);
		controller.ChestAwarded.AddListener (OnChestAward);
		controller.PlayerExit.AddListener (OnPlayerExit);

		// Players who were already in the room before the panel opened are spawned through the
		// same path as live arrivals.
		List<PartyPlayerData> players = controller.GetPlayerDatas ();
		for (int i = 0; i < players.Count; i++) {
			OnPlayerEnter (players [i]);
		}
	}

	public void OnPlayerExit(int uid){
		// Remove returns the removed Player, or null for an unknown uid, so a repeated or unknown
		// exit does nothing.
		Player player = playerDict.Remove (uid);
		if (player != null) {
			player.Recycle ();
		}
	}

	public override void OnPanelClosed ()
	{
		base.OnPanelClosed ();
		// Clearing the local player stops camera following and click movement straight away.
		myPlayer = null;

		for (int i = 0; i < playerDict.Count; i++) {
			playerDict.GetValueByIndex(i).Recycle ();
		}

		for (int i = 0; i < partyChests.Count; i++) {
			partyChests.GetValueByIndex (i).Save ();
		}

		PartyController controller = PartyController.GetInstance ();
		controller.EnterEvent.RemoveListener (OnPlayerEnter);
		controller.MoveEvent.RemoveListener (OnPlayerMove);
		controller.ClothesChanged.RemoveListener (OnPlayerClothes);
		controller.ChatEvent.RemoveListener (OnReceiveMessage);
		controller.NewChestEvent.RemoveListener (OnReceiveChest);
		controller.AllChestGot.RemoveListener (OnChestsRefresh);
		controller.ChestAwarded.RemoveListener (OnChestAward);
		controller.PlayerExit.RemoveListener (OnPlayerExit);
	}

	public static PartyBackground Create(){
		instance = PopUpManager.AddPopUp<PartyBackground> ("Prefab/Party/PartyBackground", GameContainer.GetContainer ());
		// The chest objects are rebuilt from the controller's current chest data right after the
		// popup is added.
		instance.OnChestsRefresh ();
		return instance;
	}



	void FixedUpdate(){
		UpdatePosition ();
		UpdateMouse ();
	}
	public void UpdatePosition(){
		if (myPlayer == null) {
			return;
		}
		// Lerp with Time.deltaTime as the factor covers a fraction of the remaining gap each step;
		// with a delta of 0.02 it covers 2%. Only x is kept, because y and z are reset to the
		// camera's own values.
		Vector3 position = Vector3.Lerp (gameCamera.transform.position, myPlayer.transform.position, Time.deltaTime);
		position.x = Mathf.Clamp (position.x, cameraLeftBorder.position.x, cameraRightBorder.position.x);
		position.y = gameCamera.transform.position.y;
		position.z = gameCamera.transform.position.z;
		gameCamera.transform.position = position;

		// Camera x normalised between the camera borders: with borders at -10 and 10 and the
		// camera at 5, the rate is 0.75, so the sky sits three quarters of the way from
		// skyLeftBorder to skyRightBorder.
		float skyRate = (gameCamera.transform.position.x - cameraLeftBorder.position.x) / (cameraRightBorder.position.x - cameraLeftBorder.position.x);
		sky.transform.position = Vector3.Lerp (skyLeftBorder.position, skyRightBorder.position, skyRate);
	}

	public void UpdateMouse(){
		if (myPlayer == null) {
			return;
		}
		if (Input.GetMouseButtonDown (0)) {
			// A press over any UI, found by either check, is left to the UI and does not move the
			// player.
			if (IsPointerOverUIObject ())
				return;
			
			if (EventSystem.current.IsPointerOverGameObject ())
				return;

			Vector3 colliderPosition;
			// A click that misses this background's ground is ignored. On a hit, the local player
			// moves at once and the destination is sent to the others.
			if (GetColliderPosition (Input.mousePosition, out colliderPosition)) {
				
				myPlayer.MoveToWorld (colliderPosition);
				MessageManager.GetInstance ().SendMove (colliderPosition);
			}
		}
	}


	private bool IsPointerOverUIObject() {
		// Builds a pointer event at the mouse position and raycasts through every EventSystem
		// raycaster; any result at all counts as the pointer being over UI.
		PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
		eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
		Debuger.LogWarning (results.Count);
		return results.Count > 0;
	}

	// 新玩家进入
	public void OnPlayerEnter(PartyPlayerData playerData){
		// CreatePlayer places the player on the ground under playerAnchor. A stored position
		// overrides that, and Vector3.zero stands for "no position known".
		Player player = CreatePlayer (playerData);
		if (!playerData.position.Equals (Vector3.zero)) {
			player.transform.position = playerData.position;
		}
		playerDict.Add (playerData.uid, player);
		// The entry for this session's user becomes myPlayer, which turns on camera following and
		// click movement.
		if (playerData.uid == Session.connection.userId) {
			myPlayer = player;
		}

	}

	/// <summary>
	/// Moves for uids that have no Player are dropped.
	/// </summary>
	public void OnPlayerMove(int uid,Vector3 destination){
		Player player = GetPlayer (uid);
		if (player != null) {
			player.MoveToWorld (destination);
		}
	}

	public void OnPlayerClothes(int uid,AvatarData avatarData){
		Player player = GetPlayer (uid);
		if (player != null) {
			player.avatarData = avatarData;
			player.SetAvatar (avatarData);
		}
	}

	public void OnReceiveMessage(PartyMessageData messageData){
		Player player = GetPlayer (messageData.playerId);
		if (player == null) {
			return;
		}
		// Empty content marks an expression message, since the controller sets content to null for
		// those; the emoji is shown for 2 seconds.
		if (string.IsNullOrEmpty (messageData.content)) {
			player.dbAvatar.ShowEmoji (messageData.emoj, 2f);
		} else {
			player.ShowPartyMessage (messageData.content);
		}
	}

	// 有新宝箱出现
	public void OnReceiveChest(PartyChestData chestData){
		PartyChest chest = PartyChest.Create (chestData);
		// PartyChest.Create can return null; then nothing is placed or stored.
		if (chest != null) {
			Vector3 objPos = Vector3.zero;
			// System chests go to systemChestAnchor and other chests to their own position. Either
			// point goes to screen space and is raycast back, so the chest sits on the ground
			// collider; on a miss it lands at the world origin.
			if (chest.data.IsSystem ()) {
				objPos = gameCamera.WorldToScreenPoint (systemChestAnchor.transform.position);
			} else {
				objPos = gameCamera.WorldToScreenPoint (chestData.position);
			}
			Vector3 colliderPosition;
			GetColliderPosition (objPos, out colliderPosition);
			chest.transform.position = colliderPosition;
			partyChests.Add (chest.chestId, chest);
		}
	}

	/// <summary>
	/// Recycles and forgets every shown chest, then rebuilds from the controller's full chest list.
	/// It runs on AllChestGot and from Create.
	/// </summary>
	void OnChestsRefresh(){
		for (int i = 0; i < partyChests.Count; i++) {
			partyChests.GetValueByIndex (i).Recycle ();
		}
		partyChests.Clear ();
		List<PartyChestData> chests = PartyController.GetInstance ().GetChestDatas ();
		for (int i = 0; i < chests.Count; i++) {
			OnReceiveChest (chests [i]);
		}
	}

	// 宝箱被领取了
	public void OnChestAward(long chestId){
		PartyChest chest = GetChest (chestId);
		// System chests stay on screen after an award; other chests are saved and dropped from the
		// map.
		if (!chest.data.IsSystem ()) {
			chest.Save ();
			partyChests.Remove (chestId);
		}
	}
		
	public PartyChest GetChest(long chestId){
		return partyChests.GetValueByKey (chestId);
	}

	public Player GetPlayer(int uid){
		return playerDict.GetValueByKey (uid);
	}

	private Player CreatePlayer(PartyPlayerData playerData){
		// The creation time is stamped with local time on the shared data object.
		playerData.createTime = System.DateTime.Now;
		Player player = Player.Create (playerAnchor);
		player.Show (playerData,playerData.avatarData);

		Vector3 objPos = gameCamera.WorldToScreenPoint (playerAnchor.transform.position);
		Vector3 colliderPosition;
		GetColliderPosition (objPos, out colliderPosition);

		player.transform.position = colliderPosition;
		// With its collider off, the player cannot be what GetColliderPosition's raycast hits, so
		// clicks pass through to the ground.
		player.boxCollider.enabled = false;

		player.CreateNicknameHUD ();

		return player;
	}


	/// <summary>
	/// Casts a ray through the screen point and succeeds only when the first hit's parent holds a
	/// PartyBackground. On failure the output is Vector3.zero and the result is false.
	/// </summary>
	public bool GetColliderPosition(Vector3 screenPosition,out Vector3 colliderPosition){
		// 点击移动游戏对象
		RaycastHit hit;    
		Ray ray = MainCamera.GetCamera().ScreenPointToRay(screenPosition);   
		if (Physics.Raycast (ray, out hit) && hit.transform.parent.GetComponent<PartyBackground>() != null) {//若有射线有碰撞体，就：

			colliderPosition = hit.point;
			return true;
		}
		colliderPosition = Vector3.zero;
		return false;
	}

}
