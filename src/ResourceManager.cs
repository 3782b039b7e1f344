/*
 * Builds every asset path as "folder/file". Loading goes through Resources, while instantiation
 * and recycling go through GameObjectPool. Objects created through Instantiate should be handed
 * back through Recycle, so the pool can reuse them instead of leaving them live.
 */
using UnityEngine;
using System;
using ValsaNor;

public class ResourceManager {
	public static T Get<T>(string folder, string file) where T : UnityEngine.Object {
		return Resources.Load<T>(folder + "/" + file);
	}
	public static GameObject Instantiate(string folder, string file, Transform parent) {
		return GameObjectPool.Instantiate(folder + "/" + file,parent);
	}
	public static T Instantiate<T>(string folder, string file, Transform parent) where T : MonoBehaviour {
		return GameObjectPool.Instantiate<T>(folder + "/" + file,parent);
	}
	public static void Recycle(GameObject gameObject) {
		GameObjectPool.Recycle(gameObject);
	}
	public static void Recycle(MonoBehaviour monoBehaviour) {
		GameObjectPool.Recycle(monoBehaviour);
	}
}
