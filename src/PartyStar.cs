/*
 * Spawns the pooled party star panel inside the game container.
 */
using UnityEngine;

public class PartyStar : PopUpPanel {
	public static PartyStar Create() {
		return ResourceManager.Instantiate<PartyStar>("Prefab/Party", "PartyStar", GameContainer.GetContainer());
	}
}
