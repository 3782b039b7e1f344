using System.IO;
using System.Text;
using UnityEngine;

namespace ValsaNor
{
    /// <summary>
    /// Outcome of a URLRequest. success means an answer with a 2xx status arrived in full; the body
    /// is kept on failure too when the server sent one.
    /// </summary>
    public class URLRequestResult
    {
        public bool success;
        public URLRequestQueueData target;
        public string error;
        private byte[] bytes;

        public URLRequestResult(URLRequestQueueData target, bool success, byte[] bytes, string error)
        {
            this.target = target;
            this.success = success;
            this.bytes = bytes;
            this.error = error;
        }

        public byte[] GetBytes()
        {
            return bytes;
        }

        /// <summary>
        /// The body as UTF-8 text, without a byte order mark; "" when there is no body.
        /// </summary>
        public string GetString()
        {
            if (bytes == null)
                return string.Empty;
            using (StreamReader reader = new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Images are not decoded headless: this is a blank 2x2 texture.
        /// </summary>
        public Texture2D GetTexture2D()
        {
            return new Texture2D(2, 2, TextureFormat.RGB24, false);
        }
    }
}
