using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace ValsaNor
{
    /// <summary>
    /// Queued HTTP requests. Enqueue returns at once; up to MAX_RUNNING requests download at the
    /// same time on background tasks, and each ResultEvent fires later on the main thread, in the
    /// frame loop, so a caller can add its listener after Enqueue returns.
    /// </summary>
    public class URLRequest
    {
        public enum Method
        {
            GET,
            POST
        }

        public const int MAX_RUNNING = 4;

        public URLRequestEvent ResultEvent = new URLRequestEvent();

        private static readonly HttpClient client = new HttpClient();
        private static readonly Queue<URLRequestQueueData> waiting = new Queue<URLRequestQueueData>();
        private static readonly ConcurrentQueue<URLRequestResult> finished = new ConcurrentQueue<URLRequestResult>();
        private static int running;
        private static URLRequestRunner runner;
        /// <summary>
        /// Counts scene tear-downs; a request started before the last one has no listener left to
        /// hear it.
        /// </summary>
        private static int epoch;

        /// <summary>
        /// Lives on a hidden game object: starts waiting requests and hands finished ones to their
        /// listeners once per frame. It is destroyed only when the whole scene is torn down.
        /// </summary>
        private class URLRequestRunner : MonoBehaviour
        {
            void Update()
            {
                Tick();
            }

            void OnDestroy()
            {
                waiting.Clear();
                epoch++;
            }
        }

        public static URLRequest Enqueue(string url)
        {
            return Enqueue(url, null, Method.GET, null);
        }

        /// <summary>
        /// The parameters go in the query string of a GET.
        /// </summary>
        public static URLRequest Enqueue(string url, URLRequestData data)
        {
            return Enqueue(url, data, Method.GET, null);
        }

        /// <summary>
        /// A GET sends data in the query string and a POST sends it as a form body. extra is
        /// handed back as result.target.extra.
        /// </summary>
        public static URLRequestQueueData Enqueue(string url, URLRequestData data, Method method, object extra)
        {
            if (runner == null)
            {
                GameObject go = new GameObject("URLRequest");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<URLRequestRunner>();
            }
            URLRequestQueueData queueData = new URLRequestQueueData(url, data, method, extra);
            waiting.Enqueue(queueData);
            return queueData;
        }

        private static void Tick()
        {
            while (running < MAX_RUNNING && waiting.Count > 0)
            {
                URLRequestQueueData queueData = waiting.Dequeue();
                queueData.epoch = epoch;
                running++;
                Task.Run(() => Download(queueData));
            }
            URLRequestResult result;
            while (finished.TryDequeue(out result))
            {
                running--;
                if (result.target.epoch != epoch)
                    continue;
                try
                {
                    result.target.ResultEvent.Invoke(result);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// Runs on a background task and never throws: any failure becomes an unsuccessful result.
        /// </summary>
        private static async Task Download(URLRequestQueueData queueData)
        {
            URLRequestResult result;
            try
            {
                string url = queueData.url;
                HttpRequestMessage request;
                if (queueData.method == Method.POST)
                {
                    request = new HttpRequestMessage(HttpMethod.Post, url);
                    string body = queueData.data == null ? string.Empty : queueData.data.ToQueryString();
                    request.Content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
                }
                else
                {
                    if (queueData.data != null && queueData.data.Count > 0)
                        url += (url.Contains("?") ? "&" : "?") + queueData.data.ToQueryString();
                    request = new HttpRequestMessage(HttpMethod.Get, url);
                }
                using (request)
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                using (Stream stream = await response.Content.ReadAsStreamAsync())
                using (MemoryStream body = new MemoryStream())
                {
                    long total = response.Content.Headers.ContentLength ?? -1;
                    byte[] buffer = new byte[81920];
                    int read;
                    while ((read = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        body.Write(buffer, 0, read);
                        if (total > 0)
                            queueData.progress = Math.Min(1f, (float)body.Length / total);
                    }
                    queueData.progress = 1f;
                    bool success = response.IsSuccessStatusCode;
                    result = new URLRequestResult(queueData, success, body.ToArray(), success ? null : "HTTP " + (int)response.StatusCode);
                }
            }
            catch (Exception e)
            {
                result = new URLRequestResult(queueData, false, null, e.Message);
            }
            finished.Enqueue(result);
        }
    }
}
