using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace ValsaNor
{
    /// <summary>
    /// Parameters of one request, in the order they were added. They are sent as a form body or a
    /// query string, both URL-encoded.
    /// </summary>
    public class URLRequestData
    {
        /// <summary>
        /// The parameter URLRequestData(true) adds: the client time in milliseconds, so no cache
        /// between the game and the server can answer a GET with an old reply.
        /// </summary>
        public const string TIME_KEY = "time";

        private List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();

        public URLRequestData() : this(false)
        {
        }

        public URLRequestData(bool addDefault)
        {
            if (addDefault)
            {
                Add(TIME_KEY, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            }
        }

        public void Add(string key, string value)
        {
            parameters.Add(new KeyValuePair<string, string>(key, value ?? string.Empty));
        }

        public void Add(string key, int value)
        {
            Add(key, value.ToString());
        }

        public void Add(string key, long value)
        {
            Add(key, value.ToString());
        }

        public int Count
        {
            get { return parameters.Count; }
        }

        /// <summary>
        /// "a=1&amp;b=x+y", without a leading '?'.
        /// </summary>
        public string ToQueryString()
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < parameters.Count; i++)
            {
                if (i > 0)
                    builder.Append('&');
                builder.Append(WebUtility.UrlEncode(parameters[i].Key));
                builder.Append('=');
                builder.Append(WebUtility.UrlEncode(parameters[i].Value));
            }
            return builder.ToString();
        }
    }
}
