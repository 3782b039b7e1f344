/*
 * Holds a player's id and nickname.
 */
using UnityEngine;
public class PlayerData {
	public string id;
	public string nickname;
}
