/*
 * Adds string helpers that address ranges by inclusive start and end indices, as Auxiliary's
 * formula evaluator does. Also provides enum parsing and a character-width count.
 */
using System.Text;
using System;

/// <summary>
/// string 扩展
/// </summary>
public static class ExtensionString
{
    /// <summary>
    /// Enum.Parse here is case-sensitive and throws for a name not in T.
    /// </summary>
    public static T ToEnum<T>(this string str)
    {
        return (T)Enum.Parse(typeof(T), str);
    }

    /// <summary>
    /// 移除
    /// 包含startIndex、endIndex
    /// </summary>
    public static string Remove(this string str, int startIndex, int endIndex, bool empty)
    {
        if (startIndex > endIndex)
        {
            throw new Exception();
        }
        return str.Remove(startIndex, endIndex - startIndex + 1);
    }

    public static string ReplaceByLength(this string str, int index, int length, string newStr)
    {
        str = str.Remove(index, length);
        str = str.Insert(index, newStr);
        return str;
    }
    /// <summary>
    /// Indices are inclusive: "2+3*4".Replace(2, 4, "12") removes "3*4" and gives "2+12"; a start
    /// past the end throws.
    /// </summary>
    public static string Replace(this string str, int startIndex, int endIndex, string newStr)
    {
        if (startIndex > endIndex)
        {
            throw new Exception();
        }
        str = str.Remove(startIndex, endIndex - startIndex + 1);
        str = str.Insert(startIndex, newStr);
        return str;
    }

    /// <summary>
    /// 获取字符串在区间内的字符串
    /// 包含startIndex、endIndex
    /// </summary>
    public static string Between(this string str, int startIndex, int endIndex)
    {
        // Because of this check, Between(0, -1) yields an empty operand instead of throwing.
        if (startIndex > endIndex)
        {
            return string.Empty;
        }
        if (startIndex == endIndex)
        {
            return str[startIndex].ToString();
        }
        return str.Substring(startIndex, endIndex - startIndex + 1);
    }

    /// <summary>
    /// 获取字符串字符长度（文件编码相关）
    /// </summary>
    public static int GetBytes(this string str)
    {
        if (str.Equals(string.Empty))
        {
            return 0;
        }
        int length = 0;
        int n;
        // ASCIIEncoding turns each non-ASCII character into '?' (63). Such characters count 2 and
        // all others, including a real '?', count 1, so "a中" gives 3.
        System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
        byte[] bytes = ascii.GetBytes(str);
        for (n = 0; n <= bytes.Length - 1; n++)
        {
            if ((int)bytes[n] == 63 && str[n] != '?')
            {
                length++;
            }
            length++;
        }
        return length;
    }
}
