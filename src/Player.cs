/*
 * A pooled, clickable character in the scene. Show builds its avatar, and Recycle returns it and
 * its HUDs to the pool. MoveToLocal and MoveToWorld start a straight-line walk at a fixed speed,
 * which Update advances every frame. The static helpers pack positions and outfits into strings
 * and int arrays, and unpack them again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using ValsaNor;
public class Player: MonoBehaviour,IPointerClickHandler {
	public Transform avatarAnchor;
	public Transform nicknameAnchor;
	public Transform partyMessageAnchor;
	public Transform gardenMessageAnchor;
	public BoxCollider2D boxCollider;
	public PlayerData playerData;
	public AvatarData avatarData;
	public Action<Player> onClick;
	public NicknameFollowHUD nicknameHUD;
	public PartyMessageFollowHUD partyMessageHUD;
	public DBAvatar dbAvatar;
	/// <summary>
	/// The moving flag, the timer and the two end points are shared between MoveTo and Update.
	/// Calling MoveTo again in mid-walk restarts the walk from the current position.
	/// </summary>
	private bool moving;
	private bool moveToLocal;
	private float moveSpeed;
	private float moveTimer;
	private float moveDuration;
	private Vector3 origin;
	private Vector3 destination;

	public void Show(PlayerData playerData, AvatarData avatarData) {
		this.playerData = playerData;
		this.avatarData = avatarData;
		dbAvatar = DBAvatarUtil.Create(avatarData,false,avatarAnchor);
		dbAvatar.state = DBAvatar.State.Idle;
	}

	/// <summary>
	/// Clears the HUD references after recycling them, so a pooled Player that is reused never
	/// keeps a stale HUD.
	/// </summary>
	public void Recycle() {
		moving = false;
		dbAvatar.Remove();
		if(nicknameHUD != null) {
			ResourceManager.Recycle(nicknameHUD.gameObject);
		}
		nicknameHUD = null;
		if(partyMessageHUD != null) {
			ResourceManager.Recycle(partyMessageHUD.gameObject);
		}
		partyMessageHUD = null;
		ResourceManager.Recycle(this);
	}

	public static Player Create(Transform parent) {
		Player player = ResourceManager.Instantiate<Player>("Prefab/Player","Player",parent);
		player.transform.localRotation = Quaternion.identity;
		player.transform.localPosition = Vector3.zero;
		player.transform.localScale = Vector3.one;
		return player;
	}

	void Update() {
		if(moving) {
			moveTimer += Time.deltaTime;
			// A zero-length move has a duration of 0, so it snaps to the destination on the next
			// frame without dividing by zero.
			if(moveTimer >= moveDuration) {
				dbAvatar.state = DBAvatar.State.Idle;
				SetMovePosition(destination);
				moving = false;
			} else {
				Vector3 position = Vector3.Lerp(origin,destination,moveTimer/moveDuration);
				SetMovePosition(position);
			}
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(onClick != null) {
			onClick(this);
		}
		SoundManager.PlayEffect("BtnClip",1f);
	}

	public void MoveToLocal(Vector3 destination) {
		if(!moving) {
			dbAvatar.state = DBAvatar.State.Walk;
		}
		moveToLocal = true;
		// moveToLocal is set before MoveTo because MoveTo reads the origin in that space.
		MoveTo(destination);
	}

	public void MoveToWorld(Vector3 destination) {
		if(!moving) {
			dbAvatar.state = DBAvatar.State.Walk;
		}
		moveToLocal = false;
		MoveTo(destination);
	}

	void MoveTo(Vector3 destination) {
		this.destination = destination;
		origin = GetMovePosition();
		moveSpeed = 2.5f;
		moveTimer = 0;
		// The speed is 2.5 units per second, so a 5-unit walk lasts 2 seconds.
		moveDuration = Vector3.Magnitude(destination-origin)/moveSpeed;
		moving = true;
		dbAvatar.faceRight = destination.x > origin.x;
	}

	Vector3 GetMovePosition() {
		if(moveToLocal) {
			return transform.localPosition;
		} else {
			return transform.position;
		}
	}

	void SetMovePosition(Vector3 position) {
		if(moveToLocal) {
			transform.localPosition = position;
		} else {
			transform.position = position;
		}
	}

	public void CreateNicknameHUD() {
		// Needs Show to have run first, since it reads playerData.
		nicknameHUD = NicknameFollowHUD.Create(playerData.nickname,nicknameAnchor);
	}

	public void ShowPartyMessage(string message) {
		// The message HUD is created once and reused for every later message.
		if(partyMessageHUD == null) {
			partyMessageHUD = PartyMessageFollowHUD.Create<PartyMessageFollowHUD>();
		}
		partyMessageHUD.ShowMessage(message,partyMessageAnchor);
	}
	public void SetAvatar(AvatarData avatarData ) {
		dbAvatar.SetClothes(avatarData);
	}
	public static string PackVector3(Vector3 value) {
		// Writes space-separated values with two decimals, so (1.5, -2, 0) becomes "1.50 -2.00
		// 0.00". ParseVector3 reads this format back.
		return string.Format("{0} {1} {2}",value.x.ToString("f2"),value.y.ToString("f2"),value.z.ToString("f2"));
	}

	public static Vector3 ParseVector3(string value) {
		float[] args = StringUtil.SplitToFloat(value,' ');
		// Input with fewer than three numbers gives the origin.
		if(args.Length < 3) {
			return Vector3.zero;
		}
		return new Vector3(args[0],args[1],args[2]);
	}

	/// <summary>
	/// The slot order is head, skirt, shoe, headwear, coat, eyes, mouth, wing, and ParseClothes
	/// relies on the same order.
	/// </summary>
	public static int[] PackClothes(AvatarData avatarData) {
		DressManager dm = ConfigHelper.GetManager<DressManager>();
		return new int[]{
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.head).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.skirt).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.shoe).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.headwear).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.coat).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.eyes).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.mouth).id),
			StringUtil.ToInt(dm.GetDataByArmature(avatarData.wing).id)};
	}

	/// <summary>
	/// Expects at least eight ids in the order PackClothes writes them.
	/// </summary>
	public static AvatarData ParseClothes(int[] dressIds) {
		DressManager dm = ConfigHelper.GetManager<DressManager>();
		AvatarData data = new AvatarData();
		data.head = dm.GetArmatureById(dressIds[0].ToString());
		data.skirt = dm.GetArmatureById(dressIds[1].ToString());
		data.shoe = dm.GetArmatureById(dressIds[2].ToString());
		data.headwear = dm.GetArmatureById(dressIds[3].ToString());
		data.coat = dm.GetArmatureById(dressIds[4].ToString());
		data.eyes = dm.GetArmatureById(dressIds[5].ToString());
		data.mouth = dm.GetArmatureById(dressIds[6].ToString());
		data.wing = dm.GetArmatureById(dressIds[7].ToString());
		return data;
	}
}
