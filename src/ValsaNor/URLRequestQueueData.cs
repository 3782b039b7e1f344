namespace ValsaNor
{
    /// <summary>
    /// One entry of the URLRequest queue: what to fetch, the caller's extra object, and how far
    /// the download has got.
    /// </summary>
    public class URLRequestQueueData : URLRequest
    {
        public string url;
        public URLRequestData data;
        public Method method;

        /// <summary>
        /// Whatever the caller passed to Enqueue; it comes back unchanged as result.target.extra.
        /// </summary>
        public object extra;

        /// <summary>
        /// Share of the body received, from 0 to 1. It is written by the download thread and stays
        /// 0 while the size is unknown.
        /// </summary>
        public volatile float progress;

        internal int epoch;

        public URLRequestQueueData(string url, URLRequestData data, Method method, object extra)
        {
            this.url = url;
            this.data = data;
            this.method = method;
            this.extra = extra;
        }
    }
}
