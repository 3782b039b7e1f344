// Stand-in for the mail server the game's feedback/backup mails go to: a minimal SMTP
// sink on 127.0.0.1 that accepts any sender and credentials, keeps each message and writes it as <n>.eml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    public class MailSink
    {
        public class Message
        {
            public int N;
            public string From = "", Subject = "", Body = "", Raw = "";
            public List<string> To = new List<string>();
        }

        readonly TcpListener listener;
        readonly string dir;
        readonly List<Message> messages = new List<Message>();

        public int Port { get; private set; }

        public MailSink(int port, string mailDir)
        {
            dir = mailDir;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task.Run(AcceptLoop);
        }

        public void Stop() { listener.Stop(); }

        public List<Message> Messages()
        {
            lock (messages) return new List<Message>(messages);
        }

        async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(c));
            }
        }

        async Task Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, new UTF8Encoding(false));
                    var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    await writer.WriteLineAsync("220 127.0.0.1 ESMTP mail sink");
                    string from = "";
                    var to = new List<string>();
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        // Commands are matched on their first four letters only, and any command
                        // not handled below gets 250 OK, where an SMTP server answers 500 or 502
                        // to a command it does not recognise.
                        string cmd = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                        if (cmd == "EHLO")
                            await writer.WriteAsync("250-127.0.0.1\r\n250-AUTH LOGIN PLAIN\r\n250 8BITMIME\r\n");
                        else if (cmd == "AUTH")
                        {
                            var parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            string mech = parts.Length > 1 ? parts[1].ToUpperInvariant() : "";
                            if (mech == "LOGIN")
                            {
                                if (parts.Length < 3)
                                {
                                    await writer.WriteLineAsync("334 VXNlcm5hbWU6");
                                    await reader.ReadLineAsync();
                                }
                                await writer.WriteLineAsync("334 UGFzc3dvcmQ6");
                                await reader.ReadLineAsync();
                            }
                            else if (mech == "PLAIN" && parts.Length < 3)
                            {
                                await writer.WriteLineAsync("334 ");
                                await reader.ReadLineAsync();
                            }
                            // Every AUTH exchange ends in 235 whatever username and password
                            // arrive; the client's answer lines are read and thrown away. An SMTP
                            // server that checks credentials answers 535 to ones it rejects.
                            await writer.WriteLineAsync("235 2.7.0 Authentication successful");
                        }
                        else if (cmd == "MAIL") { from = Address(line); to.Clear(); await writer.WriteLineAsync("250 OK"); }
                        else if (cmd == "RCPT") { to.Add(Address(line)); await writer.WriteLineAsync("250 OK"); }
                        else if (cmd == "DATA")
                        {
                            // DATA is accepted here even with no MAIL or RCPT before it, where
                            // SMTP answers 503 to a bad sequence of commands. The message is then
                            // kept with an empty sender or no recipients.
                            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                            var raw = new StringBuilder();
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                                raw.Append(line.StartsWith("..", StringComparison.Ordinal) ? line.Substring(1) : line).Append("\r\n");
                            int n = Keep(from, to, raw.ToString());
                            await writer.WriteLineAsync("250 OK queued as " + n);
                        }
                        else if (cmd == "QUIT") { await writer.WriteLineAsync("221 Bye"); break; }
                        else await writer.WriteLineAsync("250 OK"); // HELO, RSET, NOOP and anything else
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        static string Address(string line)
        {
            int a = line.IndexOf('<'), b = line.LastIndexOf('>');
            if (a >= 0 && b > a) return line.Substring(a + 1, b - a - 1);
            int c = line.IndexOf(':');
            return c >= 0 ? line.Substring(c + 1).Trim() : "";
        }

        int Keep(string from, List<string> to, string raw)
        {
            var m = new Message { From = from, To = new List<string>(to), Raw = raw };
            int split = raw.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string head = split >= 0 ? raw.Substring(0, split) : raw;
            string body = split >= 0 ? raw.Substring(split + 4) : "";
            head = Regex.Replace(head, "\r\n[ \t]+", " "); // unfold header lines
            m.Subject = DecodeWords(Header(head, "Subject"));
            string enc = Header(head, "Content-Transfer-Encoding").Trim().ToLowerInvariant();
            if (enc == "base64")
            {
                try { body = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(body, "\\s", ""))); } catch (FormatException) { }
            }
            else if (enc == "quoted-printable") body = QuotedPrintable(body);
            m.Body = body.TrimEnd('\r', '\n');
            lock (messages)
            {
                m.N = messages.Count + 1;
                messages.Add(m);
            }
            try
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, m.N + ".eml"), raw);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return m.N;
        }

        static string Header(string head, string name)
        {
            var match = Regex.Match(head, "^" + name + ":[ \t]*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.TrimEnd('\r') : "";
        }

        /// <summary>Decodes =?charset?B|Q?...?= words (System.Net.Mail writes non-ASCII subjects that way).</summary>
        static string DecodeWords(string s)
        {
            s = Regex.Replace(s, "\\?=\\s+=\\?", "?==?");
            return Regex.Replace(s, "=\\?([^?]+)\\?([BbQq])\\?([^?]*)\\?=", w =>
            {
                try
                {
                    var enc = Encoding.GetEncoding(w.Groups[1].Value);
                    if (w.Groups[2].Value.ToUpperInvariant() == "B") return enc.GetString(Convert.FromBase64String(w.Groups[3].Value));
                    return QuotedPrintable(w.Groups[3].Value.Replace('_', ' '), enc);
                }
                catch (Exception) { return w.Value; }
            });
        }

        static string QuotedPrintable(string s, Encoding enc = null)
        {
            s = s.Replace("=\r\n", "");
            var bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
            }
            return (enc ?? Encoding.UTF8).GetString(bytes.ToArray());
        }
    }
}
