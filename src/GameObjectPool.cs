/*
 * Pools prefab instances loaded from Resources, keyed by resource path. objDict holds, for each
 * path, the inactive instances waiting for reuse. infoDict maps each created instance's hash code
 * to the GameObjectPoolInfo recording its path. Instantiate takes the oldest waiting instance or
 * creates a new one, and Recycle deactivates an instance and queues it again. GameObjectPoolInfo
 * calls Remove on destruction so neither map keeps a destroyed object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameObjectPool
{
    private static Dictionary<int, GameObjectPoolInfo> infoDict = new Dictionary<int, GameObjectPoolInfo>();
    private static Dictionary<string, List<GameObject>> objDict = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// Returns null when the prefab path does not load; otherwise it adds T if the instance lacks
    /// it.
    /// </summary>
    public static T Instantiate<T>(string path, Transform parent = null)
        where T : MonoBehaviour
    {
        GameObject gameObj = GetFromCache(path, parent);
        if (gameObj == null)
        {
            return null;
        }
        T t = gameObj.GetComponent<T>();
        if (t == null)
            t = gameObj.AddComponent<T>();
        return t;
    }

    public static GameObject Instantiate(string path, Transform parent = null)
    {
        return GetFromCache(path, parent);
    }


    private static GameObject GetFromCache(string path, Transform parent = null)
    {
        List<GameObject> list = null;
        objDict.TryGetValue(path, out list);
        if (list == null)
        {
            list = new List<GameObject>();
            objDict.Add(path, list);
        }
        GameObject gameObj = null;
        if (list.Count > 0)
        {
            gameObj = list[0];
            list.RemoveAt(0);
            // A reused instance gets the new parent and the prefab's local transform values again.
            // Without a parent, it keeps the root placement it had when recycled.
            if (parent != null)
            {
                gameObj.transform.SetParent(parent);
                GameObject prefab = Resources.Load<GameObject>(path);
                gameObj.transform.localPosition = prefab.transform.localPosition;
                gameObj.transform.localScale = prefab.transform.localScale;
                gameObj.transform.localEulerAngles = prefab.transform.localEulerAngles;
            }
            gameObj.SetActive(true);
            // Resets isCache, which Remove checks before taking the instance out of its path list.
            GameObjectPoolInfo info = gameObj.GetComponent<GameObjectPoolInfo>();
            info.isCache = false;
            return gameObj;
        }
        return Create(path, parent);

    }

    private static GameObject Create(string path, Transform parent = null)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            return null;
        }
        GameObject gameObj = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
        // On an active instance, Awake runs inside AddComponent after parenting, so only instances
        // created without a parent are kept across scene loads.
        GameObjectPoolInfo info = gameObj.AddComponent<GameObjectPoolInfo>();
        if (parent != null)
        {
            gameObj.transform.localPosition = prefab.transform.localPosition;
            gameObj.transform.localScale = prefab.transform.localScale;
            gameObj.transform.localEulerAngles = prefab.transform.localEulerAngles;
        }
        info.path = path;
        // Only instances created here are registered, and this registration is what lets Recycle
        // queue them.
        infoDict.Add(gameObj.GetHashCode(), info);
        return gameObj;
    }

    public static void Recycle(MonoBehaviour behaviour)
    {
        if (behaviour == null)
            return;
        Recycle(behaviour.gameObject);
    }

    public static void Recycle(GameObject gameObj)
    {
        if (gameObj == null)
            return;
        if (gameObj.transform.parent != null)
        {
            Vector3 pos = gameObj.transform.position;
            gameObj.transform.SetParent(null);
            gameObj.transform.position = pos;
        }

        gameObj.SetActive(false);
        GameObjectPoolInfo info = null;
        // An object the pool did not create is only deactivated and detached, never queued.
        infoDict.TryGetValue(gameObj.GetHashCode(), out info);
        if (info != null)
        {
            string path = info.path;
            List<GameObject> list = null;
            objDict.TryGetValue(path, out list);
            if (list != null)
            {
                // Recycling an instance that is already queued does not add it a second time.
                if (list.Contains(gameObj))
                {
                    return;
                }
                list.Add(gameObj);
            }
        }


    }

    public static void Remove(GameObject gameObj)
    {
        if (gameObj == null)
            return;
        GameObjectPoolInfo info = null;
        infoDict.TryGetValue(gameObj.GetHashCode(), out info);
        // Setting isCache stops a second Remove call from repeating the list removal.
        if (info != null && !info.isCache)
        {
            info.isCache = true;
            string path = info.path;
            List<GameObject> list = null;
            if (objDict.TryGetValue(path, out list))
            {
                list.Remove(gameObj);
            }
        }
        infoDict.Remove(gameObj.GetHashCode());
    }
}

public class GameObjectPoolInfo : MonoBehaviour
{
    public string path;
    public bool isCache;
    private void Awake()
    {
        if (transform.parent == null)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    private void OnDestroy()
    {
        GameObjectPool.Remove(gameObject);
    }
}
