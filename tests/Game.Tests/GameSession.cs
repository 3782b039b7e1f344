// Test helper: the server stand-in in-process, and the game booted through the host with fresh game statics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using PlayerHost;
using UnityEngine.Headless;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public sealed partial class GameSession
    {
        static bool serverStarted;
        static int accounts;

        public readonly Host Host = new Host();
        public string DataDir;
        public string Account;

        /// <summary>Starts the server stand-in (HTTP, bundles, party, mail) once for the test run and points the game at it.</summary>
        public static void StartServer()
        {
            if (serverStarted) return;
            GameServerHost.Start(0, 0, 0, null, Path.Combine(Path.GetTempPath(), "game-tests-mail-" + Environment.ProcessId));
            Environment.SetEnvironmentVariable("GAME_SERVER", GameServerHost.BaseUrl);
            Environment.SetEnvironmentVariable("GAME_SMTP_HOST", "127.0.0.1");
            Environment.SetEnvironmentVariable("GAME_SMTP_PORT", GameServerHost.SmtpPort.ToString());
            Environment.SetEnvironmentVariable("GAME_SMTP_SSL", "false");
            serverStarted = true;
        }

        /// <summary>Starts the server stand-in afresh (empty state) on the same HTTP and mail ports, serving a bundle folder.</summary>
        public static void RestartServer(string bundleDir = null)
        {
            GameServerHost.Start(GameServerHost.HttpPort, GameServerHost.SmtpPort, 0, bundleDir, Path.Combine(Path.GetTempPath(), "game-tests-mail-" + Environment.ProcessId));
        }

        /// <summary>The server stand-in's answer to a call, as the account named in the parameters (name, value, ...) would make it.</summary>
        public static string Call(string path, params object[] kv)
        {
            var p = new Dictionary<string, string>();
            for (int i = 0; i < kv.Length; i += 2) p[(string)kv[i]] = kv[i + 1].ToString();
            return GameServerHost.Api.Handle(path, p).ToString();
        }

        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId + "-" + (++accounts));
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            return dir;
        }

        /// <summary>Boots the game on a device (data folder) for an account, then steps until the state holds.</summary>
        public static GameSession Boot(string account = null, string dataDir = null, string untilState = "Garden", bool server = true)
        {
            if (server) StartServer();
            var s = new GameSession { DataDir = dataDir ?? NewDataDir(), Account = account ?? "test-" + Guid.NewGuid().ToString("N") };
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", s.DataDir);
            Environment.SetEnvironmentVariable("GAME_ACCOUNT", s.Account);
            ResetStatics();
            s.Host.Boot();
            if (untilState != null) Assert.True(s.Until(() => s.State == untilState, 60), "state " + s.State + ", wanted " + untilState);
            return s;
        }

        public string State => GameController.instance != null ? GameController.instance.GetState().ToString() : null;

        /// <summary>Runs a typed command as a player types it.</summary>
        public string Run(string command)
        {
            string output = Host.Run(command).Output;
            Wait(0.1f);
            return output;
        }

        public string Tree() => Host.Run("tree").Output;

        /// <summary>Lets game time pass; each frame also gives the server stand-in a moment to answer.</summary>
        public void Wait(float seconds) => Until(null, seconds);

        /// <summary>Steps until done() holds or `seconds` of game time have passed. While it waits on something, game
        /// time runs at most four times faster than the wall clock, so the servers' answers get their real time.</summary>
        public bool Until(Func<bool> done, float seconds = 30)
        {
            int frames = Math.Max(1, (int)(seconds / Host.FrameSeconds));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < frames; i++)
            {
                if (done != null && done()) return true;
                Host.Frame();
                double ahead = done == null ? 0 : (i + 1) * Host.FrameSeconds / 4 - clock.Elapsed.TotalSeconds;
                System.Threading.Thread.Sleep(ahead > 0.001 ? TimeSpan.FromSeconds(ahead) : TimeSpan.FromMilliseconds(1));
            }
            return done == null || done();
        }

        public bool UntilText(string text, float seconds = 30) => Until(() => Host.Run("find " + text).Output.Contains("/"), seconds);

        static readonly List<(FieldInfo Field, object Value)> initial = new List<(FieldInfo, object)>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Before any test runs, the game's static fields as a fresh process has them.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void TakeInitialStatics()
        {
            StartServer();
            var types = new HashSet<Type>();
            foreach (var t in typeof(GameController).Assembly.GetTypes())
                for (var b = t; b != null; b = b.BaseType)
                    if (!b.ContainsGenericParameters && b.Assembly == typeof(GameController).Assembly) types.Add(b);
            foreach (var t in types)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) initial.Add((f, Copy(f.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))));
            }
        }

        /// <summary>Puts fresh copies of those first values back, so each test boots a new game in this process.</summary>
        public static void ResetStatics()
        {
            foreach (var (field, value) in initial) field.SetValue(null, Copy(value, new Dictionary<object, object>(ReferenceEqualityComparer.Instance)));
        }

        static object Copy(object o, Dictionary<object, object> seen)
        {
            if (o == null || o is string || o is Type || o is UnityEngine.Object || o.GetType().IsPrimitive || o.GetType().IsEnum) return o;
            if (seen.TryGetValue(o, out var done)) return done;
            if (o is Delegate d)
            {
                // A handler on a copied object must reach the copy.
                Delegate copy = null;
                foreach (var h in d.GetInvocationList())
                    copy = Delegate.Combine(copy, h.Target == null ? h : Delegate.CreateDelegate(h.GetType(), Copy(h.Target, seen), h.Method));
                return seen[o] = copy;
            }
            if (o is Array a)
            {
                var arr = (Array)a.Clone();
                seen[o] = arr;
                if (!a.GetType().GetElementType().IsPrimitive)
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), seen), i);
                return arr;
            }
            object c = memberwiseClone.Invoke(o, null);
            seen[o] = c;
            for (var t = o.GetType(); t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.FieldType.IsPrimitive) f.SetValue(c, Copy(f.GetValue(o), seen));
            return c;
        }
    }
}
