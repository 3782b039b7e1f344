using System;
using System.Globalization;

namespace ValsaNor
{
    public static class DateTimeExtension
    {
        /// <summary>
        /// "yyyy-MM-dd HH:mm:ss", which StringUtil.ToDateTime reads back in any culture.
        /// </summary>
        public static string ToDateTimeString(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
