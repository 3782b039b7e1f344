using System;

namespace ValsaNor
{
    /// <summary>
    /// StringUtil as extension methods on string; each also works on a null string.
    /// </summary>
    public static class StringExtension
    {
        public static bool Empty(this string str)
        {
            return StringUtil.Empty(str);
        }

        public static int ToInt(this string str)
        {
            return StringUtil.ToInt(str);
        }

        public static long ToLong(this string str)
        {
            return StringUtil.ToLong(str);
        }

        public static double ToDouble(this string str)
        {
            return StringUtil.ToDouble(str);
        }

        public static DateTime ToDateTime(this string str, DateTime fallback)
        {
            return StringUtil.ToDateTime(str, fallback);
        }
    }
}
