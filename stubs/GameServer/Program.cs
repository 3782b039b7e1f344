// Stand-in for the game's server (a game's server is not rebuilt): starts the HTTP API + bundles, the mail sink
// and the party server on 127.0.0.1, all state in memory. Tests can run it in-process through GameServerHost.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public static class GameServerHost
    {
        static HttpServer http;

        public static GameApi Api { get; private set; }
        public static BundleSet Bundles { get; private set; }
        public static MailSink Mail { get; private set; }
        public static int HttpPort { get; private set; }
        public static int SmtpPort { get; private set; }
        public static int PartyPort { get; private set; }
        public static string BaseUrl { get { return "http://127.0.0.1:" + HttpPort; } }

        /// <summary>Starts everything with fresh state. Port 0 = a free port; partyPort below 0 = no party server
        /// (then /index/index names GAME_PARTY_PORT or 9933). bundleDir null = the shipped bundle folder; mailDir
        /// null = GAME_MAIL_DIR or ./mail.</summary>
        public static void Start(int httpPort = 0, int smtpPort = 0, int partyPort = -1, string bundleDir = null, string mailDir = null)
        {
            Stop();
            Bundles = new BundleSet(bundleDir ?? DefaultBundleDir());
            Mail = new MailSink(smtpPort, mailDir ?? Env("GAME_MAIL_DIR") ?? "mail");
            SmtpPort = Mail.Port;
            // Each free port is taken as soon as it is picked, so a later pick cannot hand out the same one.
            HttpPort = httpPort > 0 ? httpPort : FreePort();
            Api = new GameApi { HttpPort = HttpPort, SmtpPort = SmtpPort };
            http = new HttpServer(HttpPort, Api, Bundles, Mail);
            PartyPort = partyPort == 0 ? FreePort() : partyPort > 0 ? partyPort : EnvInt("GAME_PARTY_PORT", 9933);
            Api.PartyPort = PartyPort;
            if (partyPort >= 0) PartyServer.Start(PartyPort);
        }

        public static void Stop()
        {
            http?.Stop();
            Mail?.Stop();
            http = null;
            Mail = null;
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>src/Resources/Bundles/Android of the repo: walks up from the program's folder to the folder
        /// that holds src/Resources.</summary>
        public static string DefaultBundleDir()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources")))
                    return Path.Combine(d.FullName, "src", "Resources", "Bundles", "Android");
            return null;
        }

        internal static string Env(string name)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? null : v;
        }

        internal static int EnvInt(string name, int fallback)
        {
            return int.TryParse(Env(name), out var v) ? v : fallback;
        }
    }

    public static class Program
    {
        /// <summary>Args: --port N (else GAME_SERVER_PORT, 8090), --bundles DIR (else GAME_BUNDLE_DIR, the shipped
        /// folder), --until-stdin-closes. GAME_PARTY_PORT (9933), GAME_SMTP_PORT (8025), GAME_MAIL_DIR (./mail).</summary>
        public static int Main(string[] args)
        {
            int port = GameServerHost.EnvInt("GAME_SERVER_PORT", 8090);
            string bundles = GameServerHost.Env("GAME_BUNDLE_DIR");
            bool untilStdin = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else if (args[i] == "--bundles" && i + 1 < args.Length) bundles = args[++i];
                else if (args[i] == "--until-stdin-closes") untilStdin = true;
            }
            GameServerHost.Start(port, GameServerHost.EnvInt("GAME_SMTP_PORT", 8025), GameServerHost.EnvInt("GAME_PARTY_PORT", 9933), bundles);
            Console.WriteLine("GameServer http=" + GameServerHost.HttpPort + " party=" + GameServerHost.PartyPort + " smtp=" + GameServerHost.SmtpPort +
                " bundles=" + GameServerHost.Bundles.Count);
            if (untilStdin)
            {
                while (Console.In.ReadLine() != null) { }
                GameServerHost.Stop();
            }
            else Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
