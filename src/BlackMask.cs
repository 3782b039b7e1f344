/*
 * Spawns a mask prefab on the top canvas layer and stores a callback; OnScreenMasked invokes that
 * callback when one is set, and Save hands the object back to ResourceManager for recycling.
 */
using System;
using UnityEngine;

public class BlackMask : MonoBehaviour
{
	// Parameters
	public Action onScreenMasked;

	void OnScreenMasked()
	{
		if (onScreenMasked != null)
		{
			onScreenMasked();
		}
	}

	void Save()
	{
		ResourceManager.Recycle(gameObject);
	}

	public static BlackMask Create()
	{
		return ResourceManager.Instantiate<BlackMask>("Prefab/UI/Public", "BlackMask", MainCanvas.GetTop());
	}

	public static void Play(Action onScreenMasked)
	{
		BlackMask blackMask = Create();
		blackMask.onScreenMasked = onScreenMasked;
	}
}
