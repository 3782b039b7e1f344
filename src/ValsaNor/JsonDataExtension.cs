using LitJson;

namespace ValsaNor
{
    /// <summary>
    /// JsonUtil's keyed readers as extension methods; a null JsonData or a missing key gives ""
    /// or 0.
    /// </summary>
    public static class JsonDataExtension
    {
        public static string ToString(this JsonData data, string key)
        {
            return JsonUtil.ToString(data, key);
        }

        public static int ToInt(this JsonData data, string key)
        {
            return JsonUtil.ToInt(data, key);
        }

        public static long ToLong(this JsonData data, string key)
        {
            return JsonUtil.ToLong(data, key);
        }
    }
}
