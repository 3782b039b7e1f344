/*
 * Extension methods that read a list from its end, pick a random element, or return a shuffled
 * copy.
 */
using System.Collections.Generic;
using ValsaNor;

/// <summary>
/// List的扩展方法
/// </summary>
public static class ListExtension
{
    /// <summary>
    /// 获取数组后几个位置的数据
    /// </summary>
    public static T GetRear<T>(this List<T> list, int index)
    {
        // Counts from the end: index 0 returns the last element, 1 the one before it.
        return list[list.Count - index - 1];
    }

    /// <summary>
    /// 随机获取数组中的一个数据
    /// </summary>
    public static T GetRandom<T>(this List<T> list)
    {
        // Integer Random.Range excludes its upper bound, so every index can come up; an empty list
        // throws.
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    /// <summary>
    /// 将数组打乱
    /// </summary>
    public static List<T> Shuffle<T>(this List<T> list)
    {
        // Works on a copy and returns a new list, so the input order is untouched.
        List<T> temp = new List<T>(list);
        List<T> shuffled = new List<T>();
        while (temp.Count > 0)
        {
            int rand = UnityEngine.Random.Range(0, temp.Count);

            shuffled.Add(temp[rand]);
            temp.RemoveAt(rand);
        }
        return shuffled;
    }
}
