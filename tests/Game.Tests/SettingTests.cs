/*
 * Drives the booted game through text commands (click, type, esc) and checks the rendered UI tree,
 * the session and save data, and the mail and server calls. Each test boots its own session,
 * mostly through BootPlayed, whose default game the tests expect at level 40 with nick Tester.
 * Save data, environment variables and module result switches are process-wide. Tests that change
 * them restore them in finally blocks so later tests are not affected. Calls that reach the server
 * or mail sink are awaited with Until or UntilText and a timeout rather than checked at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using ValsaNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>Settings and account jobs (issue 11): nickname, language, sound, change ID, backup and feedback mail,
    /// phone binding, credits, share, reset, log out, quit, network indicator.</summary>
    public class SettingTests
    {
        /// <summary>
        /// Path of the shared alert panel; confirmations and errors are dismissed through its
        /// yesBtn or noBtn.
        /// </summary>
        const string Alert = "MainCanvas/top/AlertPanel";

        /// <summary>
        /// Dumps only the top canvas, where alerts appear, so a text can be checked there without
        /// matching the same text elsewhere in the tree.
        /// </summary>
        static string Top(GameSession game) => game.Host.Run("tree MainCanvas/top").Output;

        /// <summary>The sink's port as it is now (a test that restarts the server stand-in gets a new one).</summary>
        static void MailToSink() => Environment.SetEnvironmentVariable("GAME_SMTP_PORT", GameServerHost.SmtpPort.ToString());

        /// <summary>
        /// Appends the first six hex digits of a new GUID, e.g. "Bella" becomes something like
        /// "Bella3f9a0c", so names stay distinct across runs sharing one server.
        /// </summary>
        static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>
        /// Opens the settings panel and, when a button name is given, clicks it inside
        /// SettingPanel; it returns the same session so calls can be chained.
        /// </summary>
        static GameSession Settings(GameSession game, string button = null)
        {
            game.Run("click settingBtn");
            if (button != null) game.Run("click SettingPanel/" + button);
            return game;
        }

        /// <summary>Another account with a played save of that level on the server; returns its shown ID.</summary>
        static string OtherAccountOnServer(int level, string nick)
        {
            // BootPlayed replaces the static save data, so after this call SaveManager holds the
            // other account until the next boot; callers must run this before booting their own
            // game.
            GameSession.BootPlayed(gardenLevel: level, setup: s => s.SaveNick(nick));
            // Uploads that account's save XML under its serial number, so a change of ID or phone
            // restore can find the level on the server.
            GameSession.Call("/user/save", "u", SaveManager.mySaveData.LoadSerialNumber().ToString(), "n", nick, "v", "0", "l", SaveManager.mySaveData.GetSaveXml());
            // Registers the nickname on the server as well, which is what lets a later test find
            // it already taken.
            GameSession.Call("/user/nickname", "u", SaveManager.mySaveData.LoadSerialNumber().ToString(), "n", nick);
            return SaveManager.mySaveData.LoadID();
        }

        /// <summary>
        /// Fills in the bind panel and confirms it; with no code given it reads the code the SMS
        /// module recorded for that phone, which is only there after the send click and the
        /// two-second wait.
        /// </summary>
        static void BindPhone(GameSession game, string phone, string code = null)
        {
            Settings(game, "bindBtn");
            game.Run("type BindPanel/mobileInput " + phone);
            game.Run("click BindPanel/sendCodeBtn");
            game.Wait(2);
            game.Run("type BindPanel/codeLayout/codeInput " + (code ?? cn.SMSSDK.Unity.SMSSDK.SentCodes[phone]));
            game.Run("click BindPanel/confirmBtnObj");
        }

        // ---- one test per job ----

        [Fact]
        public void NicknameRandomNameIsBoughtAndSentToTheServer()
        {
            var game = GameSession.BootPlayed();
            // Reads the price and the coin balance before the purchase so the deduction can be
            // checked exactly afterwards.
            double price = ConfigHelper.GetManager<CostManager>().ChangeNick(), coins = Session.myUserData.coin;
            Assert.True(price > 0);
            game.Run("click nicknameBtn");
            game.Run("click NicknamePanel/randomBtn");
            string nick = Session.myUserData.nick;
            // The tree prints the input value between double quotes, so the second piece of the
            // split is the generated name.
            string random = game.Host.Run("tree MainCanvas/middle/NicknamePanel/inputField").Output.Split('"')[1];
            // A random name is one word from the first list followed by one from the second, e.g.
            // "Lily" plus "Bloom".
            Assert.Matches("^(Lily|Rose|Daisy|Ivy|Poppy|Iris|Fern|Hazel|Willow|Jasmine)(Bloom|Petal|Meadow|Garden|Blossom|Leaf|Breeze|Sunny|Dew|Moss)$", random);
            game.Run("click NicknamePanel/confirmBtn");
            Assert.True(game.Until(() => Session.myUserData.nick == random, 20), game.Tree());
            Assert.Contains("nicknameTxt \"" + random + "\"", game.Tree());
            Assert.Equal(coins - price, Session.myUserData.coin);
            // Looking the name up on the server proves the change was sent, not only applied
            // locally.
            Assert.Contains("\"n\":\"" + random + "\"", GameSession.Call("/buddy/like", "u", "0", "n", random));
            // Only checked here, once the change has landed, that the random name differs from the
            // one held before.
            Assert.NotEqual(nick, random);
        }

        [Fact]
        public void LanguageSwitchesTheSettingsTextsAndIsKeptAfterARestart()
        {
            var game = Settings(GameSession.BootPlayed());
            // Tab1 switches the language; the asserted strings must then match the translated
            // texts.
            game.Run("click SettingPanel/languageTabs/tabContainer/Tab1");
            Assert.Contains("usertitle \"账号\"", game.Tree());
            Assert.Contains("logoutTxt \"退出登录\"", game.Tree());
            game.Run("click SettingPanel/ConfirmBtn");
            game.Run("click nicknameBtn");
            Assert.Contains("titleTxt \"请输入昵称\"", game.Tree());

            // Boots again with the same account and data directory, so the chosen language has to
            // be read back from storage.
            var again = Settings(GameSession.Boot(game.Account, game.DataDir));
            Assert.Equal(UnityEngine.SystemLanguage.ChineseSimplified, Language.currentLanguage);
            Assert.Contains("usertitle \"账号\"", again.Tree());
        }

        [Fact]
        public void MusicAndSoundButtonsMuteAndUnmute()
        {
            var game = Settings(GameSession.BootPlayed(), "MusicBtn");
            // The music button mutes the background source and swaps the icon; the audio button
            // mutes the effect source separately.
            Assert.True(SoundManager.GetInstatnce().bgSound.mute);
            Assert.Contains("musicoffimg", game.Tree());
            game.Run("click SettingPanel/AudioBtn");
            Assert.True(SoundManager.GetInstatnce().effectSound.mute);
            game.Run("click SettingPanel/MusicBtn");
            Assert.False(SoundManager.GetInstatnce().bgSound.mute);
            Assert.Contains("musiconimg", game.Tree());
        }

        [Fact]
        public void ChangeIdRestoresTheOtherAccountsSaveAndReloads()
        {
            // The other account is set up first because its boot overwrites the static save data.
            string nick = Unique("Bella"), id = OtherAccountOnServer(12, nick);
            var game = Settings(GameSession.BootPlayed(gardenLevel: 40), "ChangeBtn");
            game.Run("type ChangeIDPanel/inputid " + id);
            // Clearing events makes the "state Loading" check below prove that a reload happened
            // after the confirm click.
            game.Host.Events.Clear();
            game.Run("click ChangeIDPanel/ConfirmBtn");
            Assert.True(game.Until(() => game.Host.Events.Contains("state Loading") && game.State == "Garden", 30));
            // The level shown after reload must be the other account's 12, not the 40 this game
            // booted with.
            Assert.True(game.UntilText("Lv.12", 20), game.Tree());
            Assert.Contains("nicknameTxt \"" + nick + "\"", game.Tree());
            Assert.Equal(id, SaveManager.mySaveData.LoadID());
        }

        [Fact]
        public void BackupMailsTheIdToTheGivenAddress()
        {
            var game = Settings(GameSession.BootPlayed(), "BackupBtn");
            // Set after booting, since the port belongs to the server as it is now.
            MailToSink();
            string to = Unique("backup") + "@example.com", id = SaveManager.mySaveData.LoadID();
            game.Wait(0.5f);
            game.Run("type BackupPanel/Mailaddress " + to);
            game.Run("click BackupPanel/ConfirmBtn");
            Assert.True(game.UntilText("Sent. Thank you!", 20), game.Tree());
            MailSink.Message mail = null;
            // Polls the mail sink for up to 60 seconds, since the mail is sent after the UI
            // already reports success.
            Assert.True(game.Until(() => (mail = GameServerHost.Mail.Messages().FirstOrDefault(m => m.To.Contains(to))) != null, 60));
            Assert.Equal("MyLovelyGargen backup", mail.Subject);
            // The body is the localized template with its %NUM% marker replaced by the account ID.
            Assert.Equal(Language.GetStr("UI", "Ld_PlaceHolder").Replace("%NUM%", id), mail.Body);
        }

        [Fact]
        public void FeedbackMailsTheReportWithTheIdInTheSubject()
        {
            var game = Settings(GameSession.BootPlayed(), "ReportBtn");
            MailToSink();
            string text = Unique("The flowers do not grow ");
            game.Run("type FeedbackPanel/Mailaddress me@example.com");
            game.Run("type FeedbackPanel/Content " + text);
            game.Run("click FeedbackPanel/ConfirmBtn");
            Assert.True(game.UntilText("Sent. Thank you!", 20), game.Tree());
            MailSink.Message mail = null;
            Assert.True(game.Until(() => (mail = GameServerHost.Mail.Messages().FirstOrDefault(m => m.Body.Contains(text))) != null, 60));
            Assert.Equal(SaveManager.mySaveData.LoadID() + " MyLovelyGargen Issue", mail.Subject);
            // The body lays out the sender address, then the content, then device details, one per
            // line.
            Assert.StartsWith("me@example.com\n" + text + "\ndeviceType :", mail.Body);
            Assert.Equal(new List<string> { "bugs@garden-support.example" }, mail.To);
        }

        [Fact]
        public void BindPhoneWithTheSentCodeStoresTheNumberShownMasked()
        {
            var game = GameSession.BootPlayed();
            // "138" plus eight random digits gives an 11-digit number, e.g. 13812345678.
            string phone = "138" + new Random().Next(10000000, 99999999);
            BindPhone(game, phone);
            Assert.True(game.UntilText("Phone bound.", 20), game.Tree());
            Assert.Equal(phone, Session.myUserData.mobile);
            Assert.Equal(phone, SaveManager.mySaveData.LoadMobile());
            game.Run("click " + Alert + "/yesBtn");
            game.Run("click SettingPanel/bindBtn");
            // Once bound, the input is disabled and shows the first three digits, four stars, then
            // the digits from index 7 on, e.g. 138****5678.
            Assert.Contains("mobileInput [input \"138****" + phone.Substring(7) + "\", disabled]", game.Tree());
        }

        [Fact]
        public void BindPhoneThatHasASaveOffersItAndRestoresIt()
        {
            string phone = "139" + new Random().Next(10000000, 99999999), nick = Unique("Anna");
            OtherAccountOnServer(12, nick);
            // Still the other account's serial here, because no boot has happened since
            // OtherAccountOnServer.
            string other = SaveManager.mySaveData.LoadSerialNumber().ToString();
            // Requests a code with a set value and uses it to bind the phone to the other account
            // directly on the server.
            GameSession.Call("/sms/code", "p", phone, "z", "86", "c", "1234");
            GameSession.Call("/user/phone", "u", other, "p", phone, "z", "86", "c", "1234");
            var game = GameSession.BootPlayed(gardenLevel: 40);
            BindPhone(game, phone);
            // Binding a phone already linked to a save makes the game offer that save, naming its
            // level.
            Assert.True(game.UntilText("A level 12 garden is saved on the server. Restore it?", 20), game.Tree());
            game.Run("click " + Alert + "/yesBtn");
            Assert.True(game.Until(() => game.State == "Garden" && game.Tree().Contains("Lv.12"), 30), game.Tree());
            Assert.Contains("nicknameTxt \"" + nick + "\"", game.Tree());
        }

        [Fact]
        public void CreditsShowTheCreditsTextUntilClosed()
        {
            var game = Settings(GameSession.BootPlayed(), "CreditsBtn");
            Assert.Contains("creditscontent \"Flower Garden\\nThanks for playing!\"", game.Tree());
            game.Run("click CreditsPanel/closebtn");
            // Closing removes the panel from the tree entirely rather than just hiding its text.
            Assert.DoesNotContain("CreditsPanel", game.Tree());
        }

        [Fact]
        public void ShareCountsTheShareAchievement()
        {
            var game = Settings(GameSession.BootPlayed(), "ShareBtn");
            Assert.True(game.UntilText("Shared!", 2));
            // A successful share stores a count of 1 in the Share attribute of the achievement
            // data.
            Assert.Equal("1", SaveManager.mySaveData.LoadAchieveData().GetAttribute("Share"));
        }

        [Fact]
        public void ResetStartsAFreshGardenWithAHigherVersion()
        {
            var game = Settings(GameSession.BootPlayed(gardenLevel: 40), "ResetBtn");
            int version = SaveManager.mySaveData.LoadVersion();
            string id = SaveManager.mySaveData.LoadID();
            Assert.Contains("\"Start a new garden? Your progress will be lost.\"", game.Tree());
            game.Run("click " + Alert + "/yesBtn");
            // A fresh garden starts at the tutorial panel for choosing characters.
            Assert.True(game.Until(() => game.State == "Garden" && game.Tree().Contains("TutoChooseCharactersPanel"), 30), game.Tree());
            Assert.Contains("levelTxt \"Lv.0\"", game.Tree());
            // The save version goes up by exactly one while the account ID stays, so the server
            // can tell the new garden apart from the old one.
            Assert.Equal(version + 1, SaveManager.mySaveData.LoadVersion());
            Assert.Equal(id, SaveManager.mySaveData.LoadID());
        }

        [Fact]
        public void LogoutGoesBackThroughTheSignIn()
        {
            var game = Settings(GameSession.BootPlayed(), "logoutBtn");
            Assert.Contains("\"Log out?\"", game.Tree());
            game.Host.Events.Clear();
            game.Run("click " + Alert + "/yesBtn");
            // Events were cleared before the click, so the loading state here comes from the new
            // sign-in.
            Assert.True(game.Until(() => game.Host.Events.Contains("state Loading") && game.State == "Garden", 30));
            // Signing back in restores the same account and its level 40 garden.
            Assert.Equal(game.Account, SDKUtil.GetInstance().userId);
            Assert.Contains("levelTxt \"Lv.40\"", game.Tree());
        }

        [Fact]
        public void EscapeAsksToQuitNoKeepsPlayingYesEnds()
        {
            var game = GameSession.BootPlayed();
            game.Run("esc");
            Assert.True(game.UntilText("Quit the game?", 2));
            game.Run("click " + Alert + "/noBtn");
            Assert.DoesNotContain("AlertPanel", game.Tree());
            // Waits a second so a delayed quit after "no" would still be caught.
            game.Wait(1);
            Assert.False(game.Host.QuitRequested);
            game.Run("esc");
            Assert.True(game.UntilText("Quit the game?", 2));
            game.Run("click " + Alert + "/yesBtn");
            Assert.True(game.Host.QuitRequested);
        }

        [Fact]
        public void NetworkIndicatorFollowsTheEngineReachability()
        {
            var game = GameSession.BootPlayed();
            try
            {
                // GAME_NETWORK set to "none" makes the engine report no reachability; the
                // indicator must pick that up within three seconds.
                Environment.SetEnvironmentVariable("GAME_NETWORK", "none");
                Assert.True(game.UntilText("wifiOffBtn", 3), game.Tree());
                game.Run("click wifiOffBtn");
                Assert.Contains("\"Network: offline\"", game.Tree());
                game.Run("click " + Alert + "/yesBtn");
                // Clearing the variable makes the network reachable again, so the off button must
                // go away.
                Environment.SetEnvironmentVariable("GAME_NETWORK", null);
                Assert.True(game.Until(() => !game.Tree().Contains("wifiOffBtn"), 3));
                game.Run("click wifiOnBtn");
                Assert.Contains("\"Network: connected\"", game.Tree());
            }
            finally
            {
                // Cleared again here so a failed assertion cannot leave the whole process offline.
                Environment.SetEnvironmentVariable("GAME_NETWORK", null);
            }
        }

        // ---- the rules and error paths the jobs rest on ----

        [Fact]
        public void NicknameRefusals()
        {
            string taken = Unique("Bella");
            // Registers the taken name on the server under another account before this game boots.
            OtherAccountOnServer(12, taken);
            var game = GameSession.BootPlayed();
            double coins = Session.myUserData.coin;
            game.Run("click nicknameBtn");
            game.Run("type NicknamePanel/inputField " + taken);
            game.Run("click NicknamePanel/confirmBtn");
            Assert.True(game.UntilText("This nickname is taken.", 20));
            game.Run("click " + Alert + "/yesBtn");
            // A name that fails the local check is refused with the La_Lab1 alert.
            game.Run("type NicknamePanel/inputField Rosestupid");
            game.Run("click NicknamePanel/confirmBtn");
            Assert.True(game.UntilText(Language.GetStr("UI", "La_Lab1"), 20));
            game.Run("click " + Alert + "/yesBtn");
            // An empty name shows the T_Tit text in the top canvas without any server call.
            game.Run("type NicknamePanel/inputField ");
            game.Run("click NicknamePanel/confirmBtn");
            Assert.Contains("\"" + Language.GetStr("UI", "T_Tit") + "\"", Top(game));
            // After all three refusals the nick is unchanged and no coins were taken.
            Assert.Equal("Tester", Session.myUserData.nick);
            Assert.Equal(coins, Session.myUserData.coin);
        }

        [Fact]
        public void FirstNicknameIsFreeAndStoredOnTheServer()
        {
            // An empty saved nick makes the first change free, which the price text shows as 0.
            var game = GameSession.BootPlayed(setup: s => s.SaveNick(""));
            string nick = Unique("Free");
            double coins = Session.myUserData.coin;
            game.Run("click nicknameBtn");
            Assert.Contains("priceTxt \"0\"", game.Tree());
            game.Run("type NicknamePanel/inputField " + nick);
            game.Run("click NicknamePanel/confirmBtn");
            Assert.True(game.Until(() => Session.myUserData.nick == nick, 20), game.Tree());
            Assert.Equal(coins, Session.myUserData.coin);
            Assert.Contains("\"n\":\"" + nick + "\"", GameSession.Call("/buddy/like", "u", "0", "n", nick));
        }

        [Fact]
        public void PaidNicknameNeedsTheCoins()
        {
            // Ten coins are fewer than the change costs, so confirming must leave both nick and
            // coins as they were.
            var game = GameSession.BootPlayed(coins: 10);
            game.Run("click nicknameBtn");
            game.Run("type NicknamePanel/inputField " + Unique("Poor"));
            game.Run("click NicknamePanel/confirmBtn");
            // No text is awaited here, so the fixed wait gives a wrong purchase time to show up.
            game.Wait(1);
            Assert.Equal("Tester", Session.myUserData.nick);
            Assert.Equal(10, Session.myUserData.coin);
        }

        [Fact]
        public void ChangeIdWithAnUnknownIdShowsTheError()
        {
            var game = Settings(GameSession.BootPlayed(), "ChangeBtn");
            game.Run("type ChangeIDPanel/inputid NOSUCHID");
            game.Run("click ChangeIDPanel/ConfirmBtn");
            // An unknown ID keeps the player in the current garden at level 40, with only the
            // alert shown.
            Assert.True(game.Until(() => game.Tree().Contains("alert \"" + Language.GetStr("UI", "La_Lab1") + "\""), 20), game.Tree());
            Assert.Equal("Garden", game.State);
            Assert.Contains("Lv.40", game.Tree());
        }

        [Fact]
        public void BindPhoneWithAnotherCodeFails()
        {
            var game = GameSession.BootPlayed();
            string phone = "137" + new Random().Next(10000000, 99999999);
            // A code that differs from the one sent must fail and leave the mobile field empty.
            BindPhone(game, phone, "99999");
            Assert.True(game.UntilText(Language.GetStr("UI", "L_BindFail"), 20), game.Tree());
            Assert.True(string.IsNullOrEmpty(Session.myUserData.mobile));
        }

        [Fact]
        public void MailPanelsRefuseBadInput()
        {
            var game = Settings(GameSession.BootPlayed(), "BackupBtn");
            game.Wait(0.5f);
            // The backup panel checks the address before sending and shows Lb_Send3 for a
            // malformed one.
            game.Run("type BackupPanel/Mailaddress not-an-address");
            game.Run("click BackupPanel/ConfirmBtn");
            Assert.Contains("\"" + Language.GetStr("UI", "Lb_Send3") + "\"", Top(game));
            game.Run("click " + Alert + "/yesBtn");
            game.Run("click BackupPanel/CancelBtn");
            game.Run("click SettingPanel/ReportBtn");
            game.Run("type FeedbackPanel/Mailaddress me@example.com");
            game.Run("click FeedbackPanel/ConfirmBtn");
            // A feedback with an address but no content is refused with Lb_Send2.
            Assert.Contains("\"" + Language.GetStr("UI", "Lb_Send2") + "\"", Top(game));
            game.Run("click " + Alert + "/yesBtn");
            game.Run("type FeedbackPanel/Content " + Unique("twice "));
            game.Run("click FeedbackPanel/ConfirmBtn");
            // A second confirm while the first send is running shows Lb_Send1 instead of sending
            // again.
            game.Run("click FeedbackPanel/ConfirmBtn");
            Assert.Contains("\"" + Language.GetStr("UI", "Lb_Send1") + "\"", Top(game));
        }

        [Fact]
        public void MailThatCannotBeSentShowsTheNetworkError()
        {
            var game = Settings(GameSession.BootPlayed(), "BackupBtn");
            // Binding to port 0 gets a free port from the system; stopping the listener leaves
            // nothing there, so the mail connection is refused.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            Environment.SetEnvironmentVariable("GAME_SMTP_PORT", ((System.Net.IPEndPoint)closed.LocalEndpoint).Port.ToString());
            closed.Stop();
            try
            {
                game.Wait(0.5f);
                game.Run("type BackupPanel/Mailaddress me@example.com");
                game.Run("click BackupPanel/ConfirmBtn");
                Assert.True(game.UntilText(Language.GetStr("UI", "AG_ConnectError"), 20), game.Tree());
                game.Run("click " + Alert + "/yesBtn");
                game.Run("click SettingPanel/ReportBtn");
                game.Run("type FeedbackPanel/Mailaddress me@example.com");
                game.Run("type FeedbackPanel/Content " + Unique("lost "));
                game.Run("click FeedbackPanel/ConfirmBtn");
                Assert.True(game.UntilText(Language.GetStr("UI", "AG_ConnectError"), 20), game.Tree());
                // A failed send must not show the success text as well.
                Assert.DoesNotContain("Sent. Thank you!", game.Tree());
            }
            finally
            {
                // Points mail back at the sink so later tests can send again.
                MailToSink();
            }
        }

        [Fact]
        public void FailedShareCountsNothing()
        {
            // Forces the share module to report failure; null restores its normal result in the
            // finally block.
            cn.sharesdk.unity3d.ShareSDK.Result = cn.sharesdk.unity3d.ResponseState.Fail;
            try
            {
                var game = Settings(GameSession.BootPlayed(), "ShareBtn");
                Assert.True(game.UntilText(Language.GetStr("Common", "ShareFail"), 2));
                // The achievement data may be null or lack the attribute; both count as no share.
                Assert.Equal("", SaveManager.mySaveData.LoadAchieveData()?.GetAttribute("Share") ?? "");
            }
            finally
            {
                cn.sharesdk.unity3d.ShareSDK.Result = null;
            }
        }
    }
}
