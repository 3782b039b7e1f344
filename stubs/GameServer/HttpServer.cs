// Stand-in for the game's server: the HTTP side on 127.0.0.1 (API, announcements, bundles, test hooks).
// Every path takes GET query strings and POST urlencoded or multipart forms; answers are HTTP 200 JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    public class HttpServer
    {
        // A 1x1 white PNG, served for the announcement images.
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mP4DwQACfsD/Wj6HMwAAAAASUVORK5CYII=");

        readonly HttpListener listener = new HttpListener();
        readonly GameApi api;
        readonly BundleSet bundles;
        readonly MailSink mail;
        readonly int port;

        public HttpServer(int port, GameApi api, BundleSet bundles, MailSink mail)
        {
            this.port = port;
            this.api = api;
            this.bundles = bundles;
            this.mail = mail;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Loop);
        }

        public void Stop() { listener.Close(); }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = Regex.Replace(Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath), "/{2,}", "/");
                if (path.Length > 1) path = path.TrimEnd('/');
                var p = Params(ctx.Request);
                if (path == "/announce.xml") Send(ctx, 200, "application/xml; charset=utf-8", Encoding.UTF8.GetBytes(AnnounceXml()));
                else if (path.StartsWith("/announce/", StringComparison.Ordinal)) Send(ctx, 200, "image/png", BlankPng);
                else if (path == "/bundles/Android.xml") Send(ctx, 200, "application/xml", bundles.ListXml);
                else if (path == "/bundles/Android.txt") Send(ctx, 200, "text/plain", Encoding.ASCII.GetBytes(bundles.ListHash));
                else if (path.StartsWith("/bundles/Android/", StringComparison.Ordinal))
                {
                    var data = bundles.Packed(path.Substring("/bundles/Android/".Length));
                    if (data == null) Send(ctx, 404, "text/plain", Encoding.ASCII.GetBytes("no such bundle"));
                    else Send(ctx, 200, "application/octet-stream", data);
                }
                else if (path == "/test/mail") Json(ctx, 200, MailJson());
                else
                {
                    var answer = api.Handle(path, p);
                    if (answer == null) Json(ctx, 404, JObj.Error(404));
                    else Json(ctx, 200, answer);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { Json(ctx, 500, JObj.Error(500)); } catch (Exception) { }
            }
        }

        static void Json(HttpListenerContext ctx, int status, JObj body)
        {
            Send(ctx, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(body.ToString()));
        }

        static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
        {
            var r = ctx.Response;
            r.StatusCode = status;
            r.ContentType = type;
            r.ContentLength64 = body.Length;
            r.OutputStream.Write(body, 0, body.Length);
            r.Close();
        }

        /// <summary>Query string plus the posted form (urlencoded or multipart); the form wins on a clash.</summary>
        static Dictionary<string, string> Params(HttpListenerRequest req)
        {
            var p = new Dictionary<string, string>();
            ParseUrlEncoded(req.Url.Query.TrimStart('?'), p);
            if (!req.HasEntityBody) return p;
            byte[] body;
            using (var ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string type = req.ContentType ?? "";
            var boundary = Regex.Match(type, "boundary=\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
            if (type.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) && boundary.Success)
                ParseMultipart(body, boundary.Groups[1].Value, p);
            else
                ParseUrlEncoded(Encoding.UTF8.GetString(body), p);
            return p;
        }

        static void ParseUrlEncoded(string s, Dictionary<string, string> p)
        {
            foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                p[k] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> p)
        {
            // Latin-1 keeps one char per byte, so part bodies can be cut out and decoded as UTF-8.
            string text = Encoding.Latin1.GetString(body);
            foreach (var part in text.Split("--" + boundary))
            {
                int split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0) continue;
                var name = Regex.Match(part.Substring(0, split), ";\\s*name=\"?([^\";\r\n]*)", RegexOptions.IgnoreCase);
                if (!name.Success) continue;
                string value = part.Substring(split + 4);
                if (value.EndsWith("\r\n", StringComparison.Ordinal)) value = value.Substring(0, value.Length - 2);
                p[name.Groups[1].Value] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(value));
            }
        }

        /// <summary>The announcement list in the XML form NotifyManager reads.</summary>
        string AnnounceXml()
        {
            string img = "http://127.0.0.1:" + port + "/announce/1.png";
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            return "<announce>\n" +
                "  <item>\n    <id>1</id>\n" +
                "    <title language=\"English\">Welcome</title>\n    <title language=\"Chinese\">欢迎</title>\n" +
                "    <title language=\"ChineseTraditional\">歡迎</title>\n" +
                "    <content><text language=\"English\">Welcome to the garden.</text><text language=\"English\">Have fun!</text>" +
                "<text language=\"Chinese\">欢迎来到花园。</text><text language=\"ChineseTraditional\">歡迎來到花園。</text></content>\n" +
                "    <date>" + date + "</date>\n    <image>" + img + "</image>\n  </item>\n" +
                "  <item>\n    <id>2</id>\n" +
                "    <title language=\"English\">Server notice</title>\n    <title language=\"Chinese\">服务器公告</title>\n" +
                "    <title language=\"ChineseTraditional\">伺服器公告</title>\n" +
                "    <content><text language=\"English\">This is a local test server.</text>" +
                "<text language=\"Chinese\">这是本地测试服务器。</text><text language=\"ChineseTraditional\">這是本地測試伺服器。</text></content>\n" +
                "    <date>" + date + "</date>\n  </item>\n" +
                "</announce>\n";
        }

        JObj MailJson()
        {
            var list = mail == null ? new List<object>() : mail.Messages().Select(m => (object)new JObj {
                { "n", m.N }, { "from", m.From }, { "to", m.To }, { "subject", m.Subject }, { "body", m.Body }, { "raw", m.Raw } }).ToList();
            return new JObj { { "l", list } };
        }
    }
}
