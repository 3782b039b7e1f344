/*
 * Parses configuration strings into numbers, vectors and lists, and evaluates arithmetic formulas
 * held as text. FmlParse substitutes named variables, collapses each innermost parenthesised group
 * through EvaluateFlat, then evaluates the rest. EvaluateFlat hands each single operation to
 * ApplyOperator, which writes the result back into the string with seven decimals. The parsing
 * helpers return the given default for null or empty input; on malformed text the underlying Parse
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Auxiliary
{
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
    /// Expects numeric text rather than true/false: "0" gives false and any other integer, such as
    /// "2", gives true.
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

    public static double StringToDouble(string str, double defaultValue)
    {
        if (string.IsNullOrEmpty(str))
            return defaultValue;
        return float.Parse(str);
    }

    /// <summary>
    /// Two parts give a Vector2 that converts to a Vector3 with z = 0, so "1,2" becomes (1, 2, 0);
    /// any other count logs the input and throws.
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
    /// An empty piece, as between the commas of "1,,2", makes int.Parse throw.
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
    /// Both ends are included, so (2, 4) gives [2, 3, 4]; a start above the end gives an empty
    /// list.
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
    /// Every value is followed by one space, including the last, so [1, 2] gives "1 2 ".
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
    /// Evaluates a formula without parentheses in two passes: the first folds each '*' or '/' with
    /// its neighbours into one number, and the second folds '+' and '-' from left to right. For
    /// "2+3*4" the first pass turns "3*4" into "12.0000000", and the second returns "14.0000000". A
    /// sign at the start or right after another operator stays with its number, and text with no
    /// operator comes back unchanged.
    /// </summary>
    public static string EvaluateFlat(string str)
    {
        int operatorIndex = 0;
        int operandStart = 0;
        bool operandStartSet = false;
        bool operatorFound = false;
        for (int i = 0; i < str.Length; i++)
        {

            if (operatorFound)
            {
                // Reaching the next operator ends the right operand, so the pending operation is
                // folded and the scan restarts on the shortened string.
                if ((str[i] == '+' || str[i] == '-' || str[i] == '*' || str[i] == '/') && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    str = str.Replace(operandStart, i - 1, ApplyOperator(str[operatorIndex], str.Between(operandStart, operatorIndex - 1), str.Between(operatorIndex + 1, i - 1)));
                    i = 0;
                    operatorFound = false;
                }
                else if (i == str.Length - 1)
                {
                    // The last character closes the final right operand, so the fold happens here
                    // and the pass ends.
                    str = str.Replace(operandStart, i, ApplyOperator(str[operatorIndex], str.Between(operandStart, operatorIndex - 1), str.Between(operatorIndex + 1, i)));
                    break;
                }
            }
            else
            {
                // Marks where the next left operand of '*' or '/' begins, just after this sign. A sign
                // at the start or after another operator belongs to the number that follows.
                if ((str[i] == '+' || str[i] == '-') && i > 0 && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    operandStartSet = true;
                    operandStart = i + 1;
                }
                else if (str[i] == '*' || str[i] == '/')
                {
                    operatorIndex = i;
                    operatorFound = true;
                    if (!operandStartSet)
                    {
                        operandStart = 0;
                    }
                }
            }

        }

        // Only additions and subtractions remain, and each is folded with everything before it as
        // the left operand.
        operatorFound = false;
        for (int i = 0; i < str.Length; i++)
        {

            if (operatorFound)
            {
                if ((str[i] == '+' || str[i] == '-') && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    str = str.Replace(0, i - 1, ApplyOperator(str[operatorIndex], str.Between(0, operatorIndex - 1), str.Between(operatorIndex + 1, i - 1)));
                    i = -1;
                    operatorFound = false;
                }
                else if (i == str.Length - 1)
                {
                    return ApplyOperator(str[operatorIndex], str.Between(0, operatorIndex - 1), str.Between(operatorIndex + 1, i));
                }
            }
            else
            {
                if ((str[i] == '+' || str[i] == '-') && i > 0 && "+-*/".IndexOf(str[i - 1]) < 0)
                {
                    operatorIndex = i;
                    operatorFound = true;
                }
            }
        }
        return str;
    }

    /// <summary>
    /// Both operands are parsed as double; any operator other than the four handled throws with
    /// that character as the message.
    /// </summary>
    public static string ApplyOperator(char op, string leftText, string rightText)
    {
        double left = double.Parse(leftText);
        double right = double.Parse(rightText);
        if (op == '+')
        { return (left + right).ToString("F7"); }
        if (op == '-')
        { return (left - right).ToString("F7"); }
        if (op == '*')
        { return (left * right).ToString("F7"); }
        if (op == '/')
        { return (left / right).ToString("F7"); }
        throw new Exception(op.ToString());
    }

    /// <summary>
    /// variables holds pairs of a name followed by its value; each name is replaced by its value
    /// before evaluation.
    /// </summary>
    public static double FmlParse(string str, params string[] variables)
    {
        // Substitution is plain substring replacement, done pair by pair in order, so a name that
        // also occurs inside a later pair's name is replaced there too.
        for (int i = 0; i < variables.Length; i += 2)
        {
            if (str.Contains(variables[i]))
            {
                str = str.Replace(variables[i], double.Parse(variables[i + 1]).ToString("F7"));
            }
        }
        // openIndex ends on the last '(' before the first ')', which is the innermost group. For
        // "(1+(2*3))" the group "(2*3)" becomes "6.0000000", the scan restarts, and
        // "(1+6.0000000)" then collapses to "7.0000000".
        int openIndex = 0;
        for (int i = 0; i < str.Length; i++)
        {
            if (str[i] == '(')
            {
                openIndex = i;
            }
            if (str[i] == ')')
            {
                str = str.Replace(openIndex, i, EvaluateFlat(str.Between(openIndex + 1, i - 1)));
                i = -1;
            }
        }
        return double.Parse(EvaluateFlat(str));
    }
}
