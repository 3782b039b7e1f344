/*
 * Shortens large numbers by scaling them to a unit chosen by the current language. Chinese
 * languages step through myriad-based units (万, 千万, 亿 and up); other languages use K, M, B and T
 * at powers of a thousand. Every scaled branch divides by its unit, formats with one more decimal
 * than asked, and passes the text to OmitNumberStr, which cuts it to accuracy decimals and drops
 * an all-zero fraction. RoundToDouble multiplies the cut figure back into a plain number, while
 * RoundToString and ShrinkAllNumberStr append the unit text and differ only below the smallest
 * unit.
 */
using UnityEngine;
using ValsaNor;
using UnityEngine.UI;

public class UnitUtil : MonoBehaviour
{
    /// <summary>
    /// Powers of ten from 1e2 to 1e23, held as static doubles that any code can reassign.
    /// </summary>
    public class Unit
    {
        public static double 百 = 100;
        public static double 千 = 1000;
        public static double 万 = 10000;
        public static double 十万 = 100000;
        public static double 百万 = 1000000;
        public static double 千万 = 10000000;
        public static double 亿 = 100000000;
        public static double 十亿 = 1000000000;
        public static double 千亿 = 100000000000;
        public static double 兆 = 1000000000000;
        public static double 千兆 = 1000000000000000;
        public static double 京 = 10000000000000000;
        /// <summary>
        /// 1e19 is above the long range, so this literal is typed as ulong and converted to double.
        /// </summary>
        public static double 千京 = 10000000000000000000;
        /// <summary>
        /// Static fields initialize in text order, so 京 must stay above these two; 垓 is 1e20 and 千垓
        /// is 1e23.
        /// </summary>
        public static double 垓 = 京 * 10000;
        public static double 千垓 = 垓 * 1000;
    }

    /// <summary>
    /// 数字处理
    /// </summary>
    public static double RoundToDouble(double value, int accuracy = 1)
    {
        // Both Chinese variants share one scale: [1e4,1e7) in 万, [1e7,1e8) in 千万, [1e8,1e11) in 亿,
        // [1e11,1e12) in 千亿, and so on up to 千垓.
        if (Language.currentLanguage == SystemLanguage.ChineseSimplified || Language.currentLanguage == SystemLanguage.ChineseTraditional)
        {
            // Values below 1e4, including zero and negatives, are returned untouched.
            if (value < Unit.万)
            {
                return value;
            }
            else if (value < Unit.千万)
            {
                // Example with accuracy 1: 123456 / 1e4 = 12.3456, "F2" rounds to "12.35",
                // OmitNumberStr cuts to "12.3", result 123000. Rounding at the extra digit can
                // carry: 129960 gives "13.00", then "13", then 130000.
                var valueStr = (value / Unit.万).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.万;
            }
            else if (value < Unit.亿)
            {
                // Example: 45,000,000 / 1e7 = 4.5, "F2" gives "4.50", cut to "4.5", result
                // 45,000,000.
                var valueStr = (value / Unit.千万).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千万;
            }
            else if (value < Unit.千亿)
            {
                // Example: 2,345,600,000 / 1e8 = 23.456, "F2" gives "23.46", cut to "23.4", result
                // 2,340,000,000.
                var valueStr = (value / Unit.亿).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.亿;
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.千亿).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千亿;
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.兆;
            }
            else if (value < Unit.京)
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千兆;
            }
            else if (value < Unit.千京)
            {
                var valueStr = (value / Unit.京).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.京;
            }
            else if (value < Unit.垓)
            {
                var valueStr = (value / Unit.千京).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千京;
            }
            else if (value < Unit.千垓)
            {
                // The top two bands use default ToString with accuracy 0, so only the integer part
                // survives: 3.7e20 becomes 3 × 1e20.
                var valueStr = (value / Unit.垓).ToString();
                // 千京 × 10 equals 垓, so the result returns to the 垓 scale.
                return double.Parse(OmitNumberStr(0, valueStr)) * Unit.千京 * 10;
            }
            else
            {
                var valueStr = (value / Unit.千垓).ToString();
                // 千京 × 10000 equals 千垓.
                return double.Parse(OmitNumberStr(0, valueStr)) * Unit.千京 * 10000;
            }
        }
        else
        {
            // Other languages: [1e3,1e6) in thousands, [1e6,1e9) in millions, [1e9,1e12) in 1e9,
            // [1e12,1e15) in 1e12, and everything above in 1e15.
            if (value < Unit.千)
            {
                return value;
            }
            else if (value < Unit.百万)
            {
                // Example: 45678 / 1000 = 45.678, "F2" gives "45.68", cut to "45.6", result 45600.
                var valueStr = (value / Unit.千).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千;
            }
            else if (value < Unit.十亿)
            {
                // Example: 7,890,000 / 1e6 = 7.89, "F2" gives "7.89", cut to "7.8", result
                // 7,800,000.
                var valueStr = (value / Unit.百万).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.百万;
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.十亿).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.十亿;
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.兆;
            }
            else
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                // Divides by 1e15 and multiplies back by the same unit, so the result stays close
                // to the input.
                return double.Parse(OmitNumberStr(accuracy, valueStr)) * Unit.千兆;
            }
        }

    }

    /// <summary>
    /// 数字简化
    /// </summary>
    public static string RoundToString(double value, int accuracy = 1)
    {
        // Only Simplified Chinese takes this branch; Traditional has its own below with the same
        // bands but traditional characters.
        if (Language.currentLanguage == SystemLanguage.ChineseSimplified)
        {
            if (value < Unit.万)
            {
                // The "0" format rounds to an integer, so 9999.6 prints as "10000" while still
                // taking this branch.
                return value.ToString("0");
            }
            else if (value < Unit.千万)
            {
                var valueStr = (value / Unit.万).ToString("F" + (accuracy + 1));
                // Example: 2,500,000 / 1e4 = 250, "F2" gives "250.00", the all-zero fraction is
                // dropped, output "250万".
                return OmitNumberStr(accuracy, valueStr) + "万";
            }
            else if (value < Unit.亿)
            {
                var valueStr = (value / Unit.千万).ToString("F" + (accuracy + 1));
                // The band from 1e7 to 1e8 is shown in 千万, e.g. 35,000,000 gives 3.5, then "3.50",
                // then "3.5千万".
                return OmitNumberStr(accuracy, valueStr) + "千万";
            }
            else if (value < Unit.千亿)
            {
                var valueStr = (value / Unit.亿).ToString("F" + (accuracy + 1));
                // Example: 123,456,789 / 1e8 = 1.23456789, "F2" gives "1.23", output "1.2亿".
                return OmitNumberStr(accuracy, valueStr) + "亿";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.千亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千亿";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "兆";
            }
            else if (value < Unit.京)
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千兆";
            }
            else if (value < Unit.千京)
            {
                var valueStr = (value / Unit.京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "京";
            }
            else if (value < Unit.垓)
            {
                var valueStr = (value / Unit.千京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千京";
            }
            else if (value < Unit.千垓)
            {
                var valueStr = (value / Unit.垓).ToString();
                // Accuracy 0 here, so the suffix follows the integer part only.
                return OmitNumberStr(0, valueStr) + "垓";
            }
            else
            {
                var valueStr = (value / Unit.千垓).ToString();
                // Above 1e23 the quotient also uses default ToString, and only its integer part is
                // kept before the suffix.
                return OmitNumberStr(0, valueStr) + "千垓";
            }
        }
        else if (Language.currentLanguage == SystemLanguage.ChineseTraditional)
        {
            if (value < Unit.万)
            {
                // Rounds to an integer exactly as the Simplified branch does.
                return value.ToString("0");
            }
            else if (value < Unit.千万)
            {
                var valueStr = (value / Unit.万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "萬";
            }
            else if (value < Unit.亿)
            {
                var valueStr = (value / Unit.千万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千萬";
            }
            else if (value < Unit.千亿)
            {
                var valueStr = (value / Unit.亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "億";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.千亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千億";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "兆";
            }
            else if (value < Unit.京)
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千兆";
            }
            else if (value < Unit.千京)
            {
                var valueStr = (value / Unit.京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "京";
            }
            else if (value < Unit.垓)
            {
                var valueStr = (value / Unit.千京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千京";
            }
            else if (value < Unit.千垓)
            {
                var valueStr = (value / Unit.垓).ToString();
                return OmitNumberStr(0, valueStr) + "垓";
            }
            else
            {
                var valueStr = (value / Unit.千垓).ToString();
                return OmitNumberStr(0, valueStr) + "千垓";
            }
        }
        else
        {
            // Integer output below 1000, e.g. 999.4 gives "999".
            if (value < Unit.千)
            {
                return value.ToString("0");
            }
            else if (value < Unit.百万)
            {
                var valueStr = (value / Unit.千).ToString("F" + (accuracy + 1));
                // Example: 1234 / 1000 = 1.234, "F2" gives "1.23", cut to "1.2K".
                return OmitNumberStr(accuracy, valueStr) + "K";
            }
            else if (value < Unit.十亿)
            {
                var valueStr = (value / Unit.百万).ToString("F" + (accuracy + 1));
                // Example: 3,050,000 / 1e6 = 3.05, "F2" gives "3.05"; the kept digit is "0", so
                // the fraction is dropped and the output is "3M".
                return OmitNumberStr(accuracy, valueStr) + "M";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.十亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "B";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "T";
            }
            else
            {
                // This band divides by 1e12 as well, so from 1e15 up the figure keeps growing in
                // T: 2.5e15 gives "2500T".
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "T";
            }
        }
    }

    /// <summary>
    /// 将最后所有的数字变成文字
    /// </summary>
    public static string ShrinkAllNumberStr(double value, int accuracy = 1)
    {
        // Same bands and suffixes as RoundToString; only values under the smallest unit format
        // differently.
        if (Language.currentLanguage == SystemLanguage.ChineseSimplified)
        {
            if (value < Unit.万)
            {
                // "F" + accuracy keeps trailing zeros, so 500 at accuracy 1 prints "500.0" and
                // 12.36 prints "12.4".
                return value.ToString("F" + accuracy);
            }
            else if (value < Unit.千万)
            {
                var valueStr = (value / Unit.万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "万";
            }
            else if (value < Unit.亿)
            {
                var valueStr = (value / Unit.千万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千万";
            }
            else if (value < Unit.千亿)
            {
                var valueStr = (value / Unit.亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "亿";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.千亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千亿";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "兆";
            }
            else if (value < Unit.京)
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千兆";
            }
            else if (value < Unit.千京)
            {
                var valueStr = (value / Unit.京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "京";
            }
            else if (value < Unit.垓)
            {
                var valueStr = (value / Unit.千京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千京";
            }
            else if (value < Unit.千垓)
            {
                var valueStr = (value / Unit.垓).ToString();
                return OmitNumberStr(0, valueStr) + "垓";
            }
            else
            {
                var valueStr = (value / Unit.千垓).ToString();
                return OmitNumberStr(0, valueStr) + "千垓";
            }
        }
        else if (Language.currentLanguage == SystemLanguage.ChineseTraditional)
        {
            if (value < Unit.万)
            {
                return value.ToString("F" + accuracy);
            }
            else if (value < Unit.千万)
            {
                var valueStr = (value / Unit.万).ToString("F" + (accuracy + 1));
                // The Traditional branch matches the Simplified one except for the suffix
                // characters.
                return OmitNumberStr(accuracy, valueStr) + "萬";
            }
            else if (value < Unit.亿)
            {
                var valueStr = (value / Unit.千万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千萬";
            }
            else if (value < Unit.千亿)
            {
                var valueStr = (value / Unit.亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "億";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.千亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千億";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "兆";
            }
            else if (value < Unit.京)
            {
                var valueStr = (value / Unit.千兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千兆";
            }
            else if (value < Unit.千京)
            {
                var valueStr = (value / Unit.京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "京";
            }
            else if (value < Unit.垓)
            {
                var valueStr = (value / Unit.千京).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "千京";
            }
            else if (value < Unit.千垓)
            {
                var valueStr = (value / Unit.垓).ToString();
                return OmitNumberStr(0, valueStr) + "垓";
            }
            else
            {
                var valueStr = (value / Unit.千垓).ToString();
                return OmitNumberStr(0, valueStr) + "千垓";
            }
        }
        else
        {
            if (value < Unit.千)
            {
                // Same fixed-decimal output as the Chinese branches: 7 gives "7.0" at accuracy 1.
                return value.ToString("F" + accuracy);
            }
            else if (value < Unit.百万)
            {
                var valueStr = (value / Unit.千).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "K";
            }
            else if (value < Unit.十亿)
            {
                var valueStr = (value / Unit.百万).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "M";
            }
            else if (value < Unit.兆)
            {
                var valueStr = (value / Unit.十亿).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "B";
            }
            else if (value < Unit.千兆)
            {
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "T";
            }
            else
            {
                // As in RoundToString, values from 1e15 up stay in T.
                var valueStr = (value / Unit.兆).ToString("F" + (accuracy + 1));
                return OmitNumberStr(accuracy, valueStr) + "T";
            }
        }
    }

    /// <summary>
    /// Cuts str to accuracy decimals and drops the fraction entirely when all kept digits are zero,
    /// so "12.03" with 1 gives "12" and "12.34" gives "12.3".
    /// </summary>
    private static string OmitNumberStr(int accuracy, string str)
    {
        // Uses the current culture's separator, the same culture that ToString and double.Parse
        // use above, so comma-decimal cultures still round-trip.
        var index = str.IndexOf(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]);
        // Whole-number text such as "3" from the default ToString has no separator and is returned
        // as is.
        if (index == -1) return str;
        if (accuracy == 0)
        {
            // Accuracy 0 keeps only the integer part and truncates: "3.9" gives "3".
            return str.Substring(0, index);
        }
        // Expects at least accuracy digits after the point, which the "F" + (accuracy + 1) callers
        // always supply.
        for (int i = index + 1; i < index + accuracy + 1; i++)
        {
            // Any nonzero digit among the kept ones keeps the fraction: "12.050" at accuracy 2
            // keeps "12.05".
            if (str[i] != '0')
            {
                // Truncates rather than rounds, dropping the digit after the kept ones: "12.39"
                // gives "12.3".
                return str.Substring(0, index + accuracy + 1);
            }
        }
        return str.Substring(0, index);
    }
}
