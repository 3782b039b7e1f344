namespace ValsaNor
{
    public static class IntExtension
    {
        /// <summary>
        /// Same as EnumHelper.GetEnumByCode: an unknown code gives the enum's default value.
        /// </summary>
        public static T GetEnumByCode<T>(this int code)
        {
            return EnumHelper.GetEnumByCode<T>(code);
        }
    }
}
