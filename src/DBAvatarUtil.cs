/*
 * Wraps avatar creation and places the new avatar under the given parent with local scale 1,
 * position 0 and no rotation.
 */
using UnityEngine;
public class DBAvatarUtil {
	public static DBAvatar Create(AvatarData avatarData, bool isUI , Transform parent) {
		DBAvatar dbAvatar = DBAvatar.Create(avatarData,isUI);
		// SetParent keeps the world transform by default, so the three local values are reset
		// afterwards to place the avatar exactly on the anchor.
		dbAvatar.transform.SetParent(parent);
		dbAvatar.transform.localScale = Vector3.one;
		dbAvatar.transform.localPosition = Vector3.zero;
		dbAvatar.transform.localRotation = Quaternion.identity;
		return dbAvatar;
	}
	public static DBAvatar CreateDress(string dressId, bool isUI, Transform parent) {
		DBAvatar dbAvatar = DBAvatar.CreateDress(dressId,isUI);
		dbAvatar.transform.SetParent(parent);
		dbAvatar.transform.localScale = Vector3.one;
		dbAvatar.transform.localPosition = Vector3.zero;
		dbAvatar.transform.localRotation = Quaternion.identity;
		return dbAvatar;
	}
}
