/*
 * Finds descendants whose names begin with '$' through a map from each such name to its path
 * relative to the component's transform. The map is built on the first Find for a component type
 * and kept in the static pathDict. Every instance of that type then uses paths taken from the
 * first instance's hierarchy, and each later lookup is a single Transform.Find.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DynamicObjFinder
{
    public static Dictionary<string, Dictionary<string, string>> pathDict = new Dictionary<string, Dictionary<string, string>>();

    public static T Find<T>(MonoBehaviour monoBehaviour, string name) where T : UnityEngine.Component
    {
        Transform trans = Find(monoBehaviour, name);
        return trans.GetComponent<T>();
    }

    public static Transform Find(MonoBehaviour monoBehaviour, string name)
    {
        string key = monoBehaviour.GetType().ToString();
        Dictionary<string, string> dict;
        pathDict.TryGetValue(key, out dict);
        if (dict == null)
        {
            dict = CreateDict(monoBehaviour.transform);
            pathDict.Add(key, dict);
        }
        if (dict.ContainsKey(name))
        {
            return monoBehaviour.transform.Find(dict[name]);
        }
        // An unknown name is logged and yields null.
        Debug.Log(name);
        return null;
    }

    public static Dictionary<string, string> CreateDict(Transform transform)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        Transform[] transforms = transform.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            if (transforms[i] == transform)
                continue;
            // Only '$'-prefixed objects, inactive ones included, are mapped; two with the same
            // name make Dictionary.Add throw.
            if (transforms[i].name[0] != '$')
                continue;

            StringBuilder builder = new StringBuilder();
            Transform parent = transforms[i];
            // Climbs toward the root, prefixing each ancestor's name, so root/Panel/$Title maps to
            // "Panel/$Title".
            while (true)
            {
                parent = parent.parent;
                if (parent == transform)
                    break;
                builder.Insert(0, parent.name + "/");
            }
            builder.Append(transforms[i].name);
            dict.Add(transforms[i].name, builder.ToString());
        }
        return dict;
    }
}
