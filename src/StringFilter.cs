using ValsaNor;
using UnityEngine;

/// <summary>
/// Initialize must run before the other methods, because sensitiveWords stays null until then.
/// </summary>
public class StringFilter
{
    public static string[] sensitiveWords;

    public static void Initialize()
    {
        TextAsset text = ResourceManager.Get<TextAsset>("XML", "SensitiveWord");
        // The word list is split on CRLF only; a file with LF line ends gives one long entry. Blank
        // lines are dropped, as an empty entry would match every string.
        sensitiveWords = text.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
    }

    public static string ReplaceSensitiveWord(string str)
    {
        int length = sensitiveWords.Length;
        for (int i = 0; i < length; i++)
        {
            // Each match becomes "**" whatever its length; the words are applied in file order.
            str = str.Replace(sensitiveWords[i], "**");
        }
        return str;
    }

    public static bool HasSensitiveWord(string str)
    {
        int length = sensitiveWords.Length;
        for (int i = 0; i < length; i++)
        {
            if (str.Contains(sensitiveWords[i]))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false for null, empty, or text that holds a sensitive word.
    /// </summary>
    public static bool CheckString(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            return false;
        }
        if (HasSensitiveWord(str))
        {
            return false;
        }
        return true;
    }
}
