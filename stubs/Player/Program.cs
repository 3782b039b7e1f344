// Host stand-in (not part of the game): console entry point; typed commands on standard input drive the game.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace PlayerHost
{
    /// <summary>
    /// Boots the game and runs frames in real time (about 60 a second; FixedUpdate at the fixed step) while
    /// reading commands (Host.Help) from standard input, one per frame; "wait s" holds the following commands
    /// for s seconds. Sounds the game asks for and game state changes print as "* sound X" / "* state Y".
    /// Ends on "quit", Application.Quit(), or at the end of the input once its commands have run.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var host = new Host();
            host.OnEvent = e => Console.WriteLine("* " + e);
            host.Boot();

            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string l;
                while ((l = Console.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true };
            reader.Start();

            var clock = Stopwatch.StartNew();
            double last = 0, waitUntil = 0, next = 0;
            while (!host.QuitRequested)
            {
                double now = clock.Elapsed.TotalSeconds;
                host.Frame((float)(now - last));
                last = now;
                host.Events.Clear();
                if (now >= waitUntil)
                {
                    if (lines.TryTake(out string line))
                    {
                        var r = host.Run(line);
                        if (!string.IsNullOrEmpty(r.Output)) Console.WriteLine(r.Output);
                        waitUntil = now + r.Wait;
                    }
                    else if (lines.IsCompleted) break;
                }
                next += Host.FrameSeconds;
                double sleep = next - clock.Elapsed.TotalSeconds;
                if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
                else next = clock.Elapsed.TotalSeconds;
            }
            Console.Out.Flush();
            return 0;
        }
    }
}
