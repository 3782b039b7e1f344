/*
 * Boots the client from the splash through login, the resource check and the config download to
 * the garden, and checks the alerts whose OK button retries after a failure. Failures are made by
 * pointing the GAME_SERVER variable at an unused port or by stopping the server. Config changes
 * are made by restarting the server on an edited copy of the bundle folder. Every test that
 * changes the server or the variable restores it in a finally block, so later tests start against
 * the shipped bundles.
 */
using System;
using System.IO;
using GameServer;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start: splash, login, bundles and configs, to the garden.</summary>
    public class StartTests
    {
        [Fact]
        public void SplashClosesAndLoadingPanelShowsTheLoginText()
        {
            // The boot stops once the Loading state is reached, and the recorded host events must
            // include the splash state and the logo sound.
            var game = GameSession.Boot(untilState: "Loading");
            Assert.Contains("state Splash", game.Host.Events);
            Assert.Contains("sound Logo", game.Host.Events);
            Assert.Contains("\"Logging in...\"", game.Host.Run("tree").Output);
        }

        [Fact]
        public void LoginCreatesTheAccountAndGivesTheSameSerialNumberAgain()
        {
            var game = GameSession.Boot();
            long sn = SaveManager.mySaveData.LoadSerialNumber();
            Assert.True(sn > 0);
            Assert.False(string.IsNullOrEmpty(SaveManager.mySaveData.LoadID()));
            // A second boot on the same account must reload the same serial number, so logging in
            // again does not create another account.
            GameSession.Boot(game.Account);
            Assert.Equal(sn, SaveManager.mySaveData.LoadSerialNumber());
        }

        [Fact]
        public void LoginFailureShowsTheAlertWhoseOkRetries()
        {
            GameSession.StartServer();
            string server = Environment.GetEnvironmentVariable("GAME_SERVER");
            // Nothing listens on a freshly chosen free port, so the login request fails.
            Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + GameServerHost.FreePort());
            try
            {
                var game = GameSession.Boot(untilState: null);
                Assert.True(game.UntilText("Login failed"));
                // The real server is restored before OK is clicked, so the retry logs in and
                // reaches the garden.
                Environment.SetEnvironmentVariable("GAME_SERVER", server);
                game.Run("click AlertPanel/yesBtn");
                Assert.True(game.Until(() => game.State == "Garden"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", server);
            }
        }

        [Fact]
        public void BundleCheckFailureShowsTheAlertWhoseOkRetries()
        {
            var game = GameSession.Boot(untilState: null);
            Assert.True(game.Until(() => game.Tree().Contains("loadingTxt \"Checking resources...\"")), game.Tree());
            // The server is stopped while the resource check runs. This failure shows the same
            // Login failed alert.
            GameServerHost.Stop();
            try
            {
                Assert.True(game.UntilText("Login failed"), game.Tree());
            }
            finally
            {
                // The server is started again whether or not the alert appeared, and only then is
                // OK clicked to retry.
                GameSession.RestartServer();
            }
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Garden"));
        }

        [Fact]
        public void ServedFormulaWithANegativeBracketGivesTheVisitPrice()
        {
            GameSession.StartServer();
            string changed = Path.Combine(Path.GetTempPath(), "game-tests-formula-" + Environment.ProcessId);
            CopyFolder(GameServerHost.DefaultBundleDir(), changed);
            string config = Path.Combine(changed, "xml", "config", "visit_config.xml");
            // The visit cost formula is replaced by one whose bracket goes negative at high
            // levels. At garden level 40 it gives (20 - 40) * 2 + 100 = -40 + 100 = 60.
            File.WriteAllText(config, File.ReadAllText(config).Replace("cost=\"l*10\"", "cost=\"(20-l)*2+100\""));
            GameSession.RestartServer(changed);
            try
            {
                var game = GameSession.BootPlayed(gardenLevel: 40);
                Assert.Contains("priceTxt \"60\"", game.Run("tree MainCanvas/middle/MainPanel/rightBottomContainer"));
            }
            finally
            {
                GameSession.RestartServer();
            }
        }

        [Fact]
        public void ChangedBundleIsDownloadedOnceAndItsValuesUsed()
        {
            GameSession.StartServer();
            string shipped = GameServerHost.DefaultBundleDir();
            string changed = Path.Combine(Path.GetTempPath(), "game-tests-bundles-" + Environment.ProcessId);
            CopyFolder(shipped, changed);
            string config = Path.Combine(changed, "xml", "config", "flower_config.xml");
            // The unlock value for flowers is changed from 20 to 777. Flower 1's unlock price must
            // then be 777, which proves the downloaded file is what the game uses.
            File.WriteAllText(config, File.ReadAllText(config).Replace("unlock_ahead=\"20\"", "unlock_ahead=\"777\""));
            GameSession.RestartServer(changed);
            try
            {
                var game = GameSession.Boot();
                game.Wait(3);
                string local = Path.Combine(game.DataDir, "AssetBundle", "Android", "xml", "config", "flower_config");
                Assert.True(File.Exists(local));
                Assert.Equal(777, ValsaNor.ConfigHelper.GetManager<FlowerManager>().GetData("1").unlockPrice.value);
                string md5 = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(config))).ToLowerInvariant();
                // The lowercase hex MD5 of the edited file must appear in the downloaded manifest.
                Assert.Contains(md5, File.ReadAllText(Path.Combine(game.DataDir, "AssetBundle", "Android.xml")));
                DateTime written = File.GetLastWriteTimeUtc(local);
                GameSession.Boot(game.Account, game.DataDir);
                // Rebooting the same account and folder must leave the file's write time
                // unchanged, so a bundle already present is not downloaded again.
                Assert.Equal(written, File.GetLastWriteTimeUtc(local));
            }
            finally
            {
                GameSession.RestartServer();
            }
        }

        /// <summary>
        /// Copies every file under the source into the target, keeping relative paths. The target
        /// is deleted first so no stale files remain and File.Copy never meets an existing file.
        /// Folders with no files are not recreated, and an empty source leaves no target folder.
        /// </summary>
        static void CopyFolder(string from, string to)
        {
            if (Directory.Exists(to)) Directory.Delete(to, true);
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string dest = Path.Combine(to, Path.GetRelativePath(from, f));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(f, dest);
            }
        }
    }
}
