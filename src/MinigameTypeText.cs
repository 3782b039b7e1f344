/*
 * A reel entry that holds a minigame type and shows its localized name. Create instantiates the
 * prefab under a parent, and Initialize sets the type and the text.
 */
using UnityEngine;
using UnityEngine.UI;
using ValsaNor;

public class MinigameTypeText : MonoBehaviour {
	public Text text;
	public MinigameType minigameType;

	public void Initialize(MinigameType minigameType) {
		this.minigameType = minigameType;
		// Three types use lookup keys that differ from their enum names. Every other type is
		// looked up by its enum name.
		if (minigameType == MinigameType.Punch) {
			text.text = Language.GetStr ("MinigameName", "Punch");
		} else if (minigameType == MinigameType.FindDifferent) {
			text.text = Language.GetStr ("MinigameName", "FindSolo");
		} else if (minigameType == MinigameType.RememberOrder) {
			text.text = Language.GetStr ("MinigameName", "Memory");
		} else {
			text.text = Language.GetStr ("MinigameName", minigameType.ToString ());
		}
	}

	public static MinigameTypeText Create(Transform parent) {
		return ResourceManager.Instantiate ("Prefab/UI/Minigame", "MinigameTypeText", parent).GetComponent<MinigameTypeText> ();
	}
}
