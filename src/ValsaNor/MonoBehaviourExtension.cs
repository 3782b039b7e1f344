using UnityEngine;

namespace ValsaNor
{
    /// <summary>
    /// DynamicObjFinder as extension methods, so a component can write this.Find("$name").
    /// </summary>
    public static class MonoBehaviourExtension
    {
        public static T Find<T>(this MonoBehaviour monoBehaviour, string name) where T : Component
        {
            return DynamicObjFinder.Find<T>(monoBehaviour, name);
        }

        public static Transform Find(this MonoBehaviour monoBehaviour, string name)
        {
            return DynamicObjFinder.Find(monoBehaviour, name);
        }
    }
}
