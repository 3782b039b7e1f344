/*
 * Creates one shared PlayerManager on first request, with a placeholder player whose id is "0".
 */
using UnityEngine;
public class PlayerManager {
	public static PlayerManager instance;
	public PlayerData playerData;
	public PlayerManager() {
		playerData = new PlayerData();
		playerData.id = "0";
		playerData.nickname = "Nickname";
	}
	public static PlayerManager GetInstance() {
		if(instance == null) {
			instance = new PlayerManager();
		}
		return instance;
	}
}
