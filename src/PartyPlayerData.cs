/*
 * Adds a numeric uid, outfit, creation time and position to PlayerData.
 */
using System;
using UnityEngine;
public class PartyPlayerData: PlayerData {
	public int uid;
	public AvatarData avatarData;
	public DateTime createTime;
	public Vector3 position;
}
