using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Auxiliary
{
    /// <summary>
    /// Null or empty gives defaultValue; any other text that is not an integer throws.
    /// </summary>
    public static int StringToInt(string str, int defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return int.Parse(str);
    }

    public static long StringToLong(string str, long defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return long.Parse(str);
    }

    /// <summary>
    /// Expects a number, not "true" or "false": "0" gives false and any other integer gives true.
    /// </summary>
    public static bool StringToBool(string str, bool defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return Convert.ToBoolean(int.Parse(str));
    }

    public static float StringToFloat(string str, float defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return float.Parse(str);
    }

    /// <summary>
    /// Parses through float, so the result has only single precision; for example "0.1" does not
    /// come back exactly as 0.1.
    /// </summary>
    public static double StringToDouble(string str, double defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return float.Parse(str);
    }

    /// <summary>
    /// Two parts give a vector with z = 0; any count other than 2 or 3 is logged and throws.
    /// </summary>
    public static Vector3 StringToVector(char seperateChar, string str, Vector3 defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        string[] strArr = str.Split(seperateChar);
        if (strArr.Length == 2)
            return new Vector2() { x = float.Parse(strArr[0]), y = float.Parse(strArr[1]) };
        else if (strArr.Length == 3)
            return new Vector3() { x = float.Parse(strArr[0]), y = float.Parse(strArr[1]), z = float.Parse(strArr[2]) };
        else
        {
            Debug.Log(str);
            throw new Exception();
        }
    }

    /// <summary>
    /// Every part must be an integer; for example "1,,2" throws on the empty middle part.
    /// </summary>
    public static List<int> StringToInts(char seperateChar, string str, List<int> defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        string[] strArr = str.Split(seperateChar);
        List<int> result = new List<int>();
        for (int i = 0; i < strArr.Length; i++)
        {
            result.Add(int.Parse(strArr[i]));
        }
        return result;
    }

    public static List<string> StringToStrings(char seperateChar, string str, List<string> defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        string[] strArr = str.Split(seperateChar);
        List<string> result = new List<string>();
        for (int i = 0; i < strArr.Length; i++)
        {
            result.Add(strArr[i]);
        }
        return result;
    }

    public static List<double> StringToDoubles(char seperateChar, string str, List<double> defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        string[] strArr = str.Split(seperateChar);
        List<double> result = new List<double>();
        for (int i = 0; i < strArr.Length; i++)
        {
            result.Add(double.Parse(strArr[i]));
        }
        return result;
    }

    /// <summary>
    /// Both ends are included; for example (2, 4) gives [2, 3, 4], and startIndex &gt; endIndex
    /// gives an empty list.
    /// </summary>
    public static List<int> StartEndIndexToInts(int startIndex, int endIndex)
    {
        List<int> result = new List<int>();
        for (int i = startIndex; i <= endIndex; i++)
        {
            result.Add(i);
        }
        return result;
    }

    /// <summary>
    /// Each value is followed by a space, including the last; for example [1, 2] gives "1 2 ".
    /// </summary>
    public static string IntsToString(List<int> ints)
    {
        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < ints.Count; i++)
        {
            builder.Append(ints[i] + " ");
        }
        return builder.ToString();
    }

    /// <summary>
    /// Evaluates a flat expression without brackets: a first pass folds '*' and '/', a second folds
    /// '+' and '-' from left to right.
    /// </summary>
    public static string FmlParse1(string str)
    {
        int index1 = 0;
        int index2 = 0;
        bool flag1 = false;
        bool flag2 = false;
        for (int i = 0; i < str.Length; i++)
        {

            // A '*' or '/' has been seen; the right operand runs up to the next operator or to the
            // end.
            if (flag2)
            {
                if ((str[i] == '+' || str[i] == '-' || str[i] == '*' || str[i] == '/') && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    str = str.Replace(index2, i - 1, FmlParse2(str[index1], str.Between(index2, index1 - 1), str.Between(index1 + 1, i - 1)));
                    // Restarts the scan on the rewritten string; the loop's increment resumes at
                    // index 1.
                    i = 0;
                    flag2 = false;
                }
                else if (i == str.Length - 1)
                {
                    str = str.Replace(index2, i, FmlParse2(str[index1], str.Between(index2, index1 - 1), str.Between(index1 + 1, i)));
                    break;
                }
            }
            else
            {
                // Marks where the next left operand of '*' or '/' begins, just after this sign. A sign
                // at the start or after another operator belongs to the number that follows.
                if ((str[i] == '+' || str[i] == '-') && i > 0 && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    flag1 = true;
                    index2 = i + 1;
                }
                else if (str[i] == '*' || str[i] == '/')
                {
                    index1 = i;
                    flag2 = true;
                    if (!flag1)
                    {
                        index2 = 0;
                    }
                }
            }

        }

        flag2 = false;
        // Second pass: folds a leading operand, a sign and the following operand, then rescans
        // from index 0 (i = -1).
        for (int i = 0; i < str.Length; i++)
        {

            if (flag2)
            {
                if ((str[i] == '+' || str[i] == '-') && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    str = str.Replace(0, i - 1, FmlParse2(str[index1], str.Between(0, index1 - 1), str.Between(index1 + 1, i - 1)));
                    i = -1;
                    flag2 = false;
                }
                else if (i == str.Length - 1)
                {
                    return FmlParse2(str[index1], str.Between(0, index1 - 1), str.Between(index1 + 1, i));
                }
            }
            else
            {
                if ((str[i] == '+' || str[i] == '-') && i > 0 && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    index1 = i;
                    flag2 = true;
                }
            }
        }
        return str;
    }

    /// <summary>
    /// Applies one operator and formats the result with seven decimals so it can be spliced back
    /// into the string.
    /// </summary>
    public static string FmlParse2(char op, string str1, string str2)
    {
        double d1 = double.Parse(str1);
        double d2 = double.Parse(str2);
        if (op == '+')
        { return (d1 + d2).ToString("F7"); }
        if (op == '-')
        { return (d1 - d2).ToString("F7"); }
        if (op == '*')
        { return (d1 * d2).ToString("F7"); }
        if (op == '/')
        { return (d1 / d2).ToString("F7"); }
        throw new Exception(op.ToString());
    }

    /// <summary>
    /// strings holds pairs of a name followed by its value; each name is replaced by its value
    /// before evaluation.
    /// </summary>
    public static double FmlParse(string str, params string[] strings)
    {
        for (int i = 0; i < strings.Length; i += 2)
        {
            if (str.Contains(strings[i]))
            {
                str = str.Replace(strings[i], double.Parse(strings[i + 1]).ToString("F7"));
            }
        }
        int index = 0;
        // Keeps the last '(' seen, so the first ')' closes the innermost bracket; that bracket is
        // reduced and the scan restarts.
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] == '(')
            {
                index = i;
            }
            if (str[i] == ')')
            {
                str = str.Replace(index, i, FmlParse1(str.Between(index + 1, i - 1)));
                i = -1;
            }
        }
        // For example FmlParse("(a+1)*2", "a", "3") gives 8.
        return double.Parse(FmlParse1(str));
    }
}
