/*
 * Drives the social features end to end by booting one account's client at a time on an in-process
 * server and checking the visible UI tree, the coin balance and raw server API replies. Player
 * makes a full account with a saved garden, Account makes a bare server-side account, and Friends
 * links two ids directly through the buddy API. Statics such as Session.myUserId,
 * Session.myUserData and Garden.instance always belong to the most recently booted account. For
 * that reason, ids are captured right after each boot, and Coin read after booting another
 * account's home reports that account's balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GameServer;
using ValsaNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>Social jobs (issue 10): visits, praise, garden comments, friends, applicants, private messages, mail,
    /// announcements. The other account is booted in turn on the same in-process server, or acts through its API.</summary>
    public class SocialTests
    {
        /// <summary>Boots a played game for a new account with this nickname and flowers 1 and 2 planted in the first two
        /// slots, and puts its save (and so its nickname) on the server as the game's cloud sync does.</summary>
        static (GameSession game, long id) Player(string nick, int level = 10, double coins = 5000)
        {
            // The id prefix gives every call a fresh account. The callback writes the nickname and
            // plants flower ids 1 and 2 into slots 0 and 1 of the save before the game reaches the
            // garden.
            var game = GameSession.BootPlayed(level, coins, 100, "soc-" + Guid.NewGuid().ToString("N"), save =>
            {
                save.SaveNick(nick);
                var plants = new DictList<int, string>();
                plants.Add(0, "1");
                plants.Add(1, "2");
                save.SavePlantList(plants);
            });
            // This is read straight after the boot, while the static still holds this account and
            // before any other boot.
            long id = Session.myUserId;
            // The upload finishes asynchronously, so /user/load is polled for up to 30 seconds
            // until its reply stops containing "error". Only then can other accounts see this
            // garden and nickname.
            UserRequest.Save();
            Assert.True(game.Until(() => !GameSession.Call("/user/load", "u", id).Contains("error"), 30));
            return (game, id);
        }

        /// <summary>A nickname no other account of the test run has.</summary>
        static string Nick(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

        /// <summary>An account that exists on the server only (signed in once, nickname set), as its client makes it.</summary>
        static long Account(string nick)
        {
            string login = GameSession.Call("/user/sdk_login", "e", "soc-" + Guid.NewGuid().ToString("N"));
            // The id is cut out of the JSON reply text: the text after "i":" up to the next quote.
            // For example, a reply holding "i":"42" yields 42.
            long id = long.Parse(login.Split("\"i\":\"")[1].Split('"')[0]);
            GameSession.Call("/user/nickname", "u", id, "n", nick);
            return id;
        }

        static void VisitFirstFriend(GameSession game)
        {
            // Opening the friend panel loads the list, and the test waits until at least one
            // FriendItem is shown. Then the first item's visit button is clicked.
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            game.Run("click FriendItem/visitBtn");
            // The visit counts as loaded only when the state is Visit and the return button
            // exists.
            Assert.True(game.Until(() => game.State == "Visit" && game.Tree().Contains("returnBtn"), 10), game.Tree());
        }

        static string Text(string group, string key) => Language.GetStr(group, key);

        /// <summary>
        /// Bob agrees to Alice's application through the API, so the friendship exists without
        /// either client's UI.
        /// </summary>
        static void Friends(long a, long b)
        {
            GameSession.Call("/buddy/apply", "u", a, "b", b);
            GameSession.Call("/buddy/agree", "u", b, "b", a);
        }

        static double Coin => Session.myUserData.coin;

        [Fact]
        public void RandomVisitShowsTheOtherSavedGardenFreeWithItsBonusCoinThenReturnsHome()
        {
            // The server is restarted before either account is made, so the random visit at the
            // first click can be expected to land on Bob's saved garden.
            GameSession.StartServer();
            GameSession.RestartServer();
            Player("Bob", level: 12);
            var (game, _) = Player("Alice", level: 10);
            Assert.True(game.Until(() => VisitManager.visitDatas.Count > 0, 20));
            double before = Coin;
            game.Host.Run("click VisitButton/button");
            Assert.True(game.Until(() => game.State == "Visit" && game.Tree().Contains("\"Bob\""), 10), game.Tree());
            Assert.Contains("\"Lv.12\"", game.Tree());
            Assert.Contains("addFriendBtn [button]", game.Tree());
            // A random visit leaves the balance unchanged, unlike the 100-coin friend visit in the
            // next test.
            Assert.Equal(before, Coin);
            // Up to 12 rounds each wait 5.5 seconds and re-roll the visit until a FlowerGold node
            // exists. A node counts as found when find's output contains a path slash. The whole
            // search is bounded at about 84 seconds.
            for (int i = 0; i < 12 && !game.Run("find FlowerGold").Contains("/"); i++)
            {
                game.Wait(5.5f);
                game.Run("click VisitButton/button");
                game.Wait(1.5f);
            }
            // The bonus is read from the first visited flower that carries one and must lie
            // between 50 and 100.
            double gold = Garden.instance.GetPlantedFlowers().First(f => f.flowerGold != null).flowerGold.gold;
            Assert.InRange(gold, 50, 100);
            before = Coin;
            game.Run("click FlowerGold");
            // The check is at least, not equal, so any other income during the click does not fail
            // the test.
            Assert.True(Coin >= before + gold, Coin + " < " + before + " + " + gold);
            game.Run("click returnBtn");
            Assert.True(game.Until(() => game.State == "Garden" && game.Tree().Contains("\"Alice\""), 10), game.Tree());
        }

        [Fact]
        public void VisitingAFriendChargesTheVisitCostAndShowsTheirGarden()
        {
            var bob = Player("Bob", level: 12);
            var (game, alice) = Player("Alice", level: 10);
            Friends(alice, bob.id);
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            double before = Coin;
            game.Host.Run("click FriendItem/visitBtn");
            // The 100-coin charge is already taken when the click returns, before the visited
            // garden has loaded.
            Assert.Equal(before - 100, Coin);
            Assert.True(game.Until(() => game.State == "Visit" && game.Tree().Contains("\"Bob\""), 10), game.Tree());
            Assert.Contains("\"Lv.12\"", game.Tree());
            // The add-friend button is hidden because Bob is already a friend.
            Assert.DoesNotContain("addFriendBtn", game.Tree());
        }

        [Fact]
        public void PraiseCountsOnceOnTheVisitedGardenAndShowsAtItsOwnerHome()
        {
            var bob = Player("Bob", level: 12);
            var (game, alice) = Player("Alice", level: 10);
            Friends(alice, bob.id);
            VisitFirstFriend(game);
            Assert.True(game.Until(() => game.Tree().Contains("praiseBtn [button]")), game.Tree());
            game.Run("click praiseBtn");
            string tree = game.Tree();
            // One click disables the button and raises the count to 1, so a second praise cannot
            // be sent.
            Assert.Contains("praiseBtn [button, disabled]", tree);
            Assert.Contains("praiseTxt \"1\"", tree);
            // The praise reaches the server asynchronously, so /praise/target is polled for up to
            // 20 seconds until Alice's count for Bob is 1. The owner's load reply then carries
            // "p":1.
            Assert.True(game.Until(() => GameSession.Call("/praise/target", "u", alice, "t", bob.id).Contains("\"i\":1"), 20));
            Assert.Contains("\"p\":1", GameSession.Call("/user/load", "u", bob.id));
            // This switches the in-process client to Bob's account and data folder, and his home
            // must show the praise received.
            var home = GameSession.Boot(bob.game.Account, bob.game.DataDir);
            Assert.Contains("praiseTxt \"1\"", home.Tree());
        }

        [Fact]
        public void GardenCommentIgnoresAnEmptyMessageThenPostsOnceAndTheOwnerVisitsTheSenderFromIt()
        {
            string alice = Nick("Alice");
            var bob = Player(Nick("Bob"));
            var (game, aliceId) = Player(alice);
            Friends(aliceId, bob.id);
            VisitFirstFriend(game);
            game.Run("click commentBtn");
            Assert.True(game.UntilText("inputcomment"), game.Tree());
            game.Run("click CommentPanel/inputField/commentBtn");
            // Sending an empty comment raises no alert, and the server list for Bob stays empty
            // ("l":[]).
            Assert.DoesNotContain("AlertPanel", game.Tree());
            Assert.Contains("\"l\":[]", GameSession.Call("/comment/index", "u", bob.id, "p", 0, "t", 0));
            game.Run("type inputcomment Lovely garden!");
            game.Run("click CommentPanel/inputField/commentBtn");
            Assert.True(game.UntilText("Comment posted."), game.Tree());
            Assert.True(game.UntilText("Lovely garden!"), game.Tree());
            // The sender's own comment is listed with Me instead of the nickname.
            Assert.Contains(">Me<", game.Tree());
            game.Run("click AlertPanel/yesBtn");
            game.Run("type inputcomment Again");
            game.Run("click CommentPanel/inputField/commentBtn");
            // A second comment in the same visit is refused with the Q_CommentTip text and is not
            // posted.
            Assert.Contains(Text("UI", "Q_CommentTip"), game.Tree());
            var home = GameSession.Boot(bob.game.Account, bob.game.DataDir);
            home.Run("click friendBtn");
            Assert.True(home.UntilText("FriendItem"), home.Tree());
            home.Run("click FriendPanel/closeBtn");
            home.Run("click commentBtn");
            Assert.True(home.UntilText("Lovely garden!"), home.Tree());
            Assert.Contains("sendername \"" + alice + "\"", home.Tree());
            // The owner reads comments on his own garden without an input field.
            Assert.DoesNotContain("inputcomment", home.Tree());
            // The friend filter is toggled so the visit and message buttons are taken from a
            // filtered list. The one-second wait lets it refresh.
            home.Run("click friendfilterToggle");
            home.Wait(1);
            home.Run("click CommentItem/SendMessageBtn");
            // The multiline pattern counts tree lines naming PrivateMessagePanel itself, not its
            // children, so exactly one panel must have opened.
            Assert.Single(Regex.Matches(home.Tree(), @"^\s*PrivateMessagePanel\b(?!/)", RegexOptions.Multiline));
            home.Run("click PrivateMessagePanel/CloseBtn");
            double before = Coin;
            home.Host.Run("click CommentItem/visitBtn");
            // Coin is now Bob's balance, because Bob's client is the one booted.
            Assert.Equal(before - 100, Coin);
            Assert.True(home.Until(() => home.State == "Visit" && home.Tree().Contains("\"" + alice + "\""), 10), home.Tree());
        }

        [Fact]
        public void FriendListShowsLastOnlineAndDeleteEndsTheFriendshipOnBothSides()
        {
            string alice = Nick("Alice"), bob = Nick("Bob");
            var b = Player(bob);
            var (game, aliceId) = Player(alice);
            Friends(aliceId, b.id);
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            string tree = game.Tree();
            Assert.Contains("nameTxt \"" + bob + "\"", tree);
            // The last-online text must be a whole number of seconds. The capacity shows as count
            // over 25.
            Assert.Matches("lastonlineTex \"\\d+ seconds ago\"", tree);
            Assert.Contains("friendamountText \"1/25\"", tree);
            game.Run("click FriendItem/DeleteBtn");
            Assert.True(game.UntilText(Text("FriendItem", "DeleteWarning")), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            // Confirming the warning removes the item at once and drops the count from 1/25 to
            // 0/25.
            Assert.DoesNotContain("FriendItem", game.Tree());
            Assert.Contains("friendamountText \"0/25\"", game.Tree());
            game.Run("click FriendPanel/closeBtn");
            game.Run("click friendBtn");
            game.Wait(2);
            // Reopening the panel after two seconds reloads from the server, so the friendship is
            // gone there too and not only on screen.
            Assert.DoesNotContain("FriendItem", game.Tree());
            var home = GameSession.Boot(b.game.Account, b.game.DataDir);
            home.Run("click friendBtn");
            // Bob's side also shows 0/25 and no trace of Alice's nickname.
            Assert.True(home.UntilText("friendamountText \"0/25\""), home.Tree());
            Assert.DoesNotContain(alice, home.Tree());
        }

        [Fact]
        public void FriendRequestGoesToTheRecommendedOrSearchedPlayerWhoSeesItFlagged()
        {
            string bob = Nick("Bob");
            var b = Player(bob);
            var (game, aliceId) = Player(Nick("Alice"));
            game.Run("click friendBtn");
            game.Run("click FriendPanel/addfriendBtn");
            Assert.True(game.UntilText("nicknametext"), game.Tree());
            // Recommendations are random, so they are re-rolled up to 10 times until Bob is among
            // them.
            for (int i = 0; i < 10 && !game.Tree().Contains(bob); i++) game.Run("click AddFriendPanel/changeBtn");
            Assert.Contains("nicknametext \"" + bob + "\"", game.Tree());
            // The search by exact nickname must also find Bob and show the AG_TipTitle2 title.
            game.Run("type AddFriendPanel/inputField " + bob);
            game.Run("click AddFriendPanel/searchBtn");
            Assert.True(game.UntilText(Text("UI", "AG_TipTitle2")), game.Tree());
            Assert.Contains("nicknametext \"" + bob + "\"", game.Tree());
            game.Run("click AddFriendPanel/applyBtn");
            Assert.True(game.UntilText(Text("UI", "AG_SendApplySucceed")), game.Tree());
            // Bob's applicant list on the server now holds Alice's id as a quoted string.
            Assert.Contains("\"" + aliceId + "\"", GameSession.Call("/buddy/blist", "u", b.id));
            var home = GameSession.Boot(b.game.Account, b.game.DataDir);
            home.Run("click friendBtn");
            // Booting Bob's client, the friend panel flags the pending application with
            // newmessageText.
            Assert.True(home.UntilText("newmessageText"), home.Tree());
        }

        [Fact]
        public void ApplicantsAreRefusedOnTheServerOrAcceptedAsFriendsOnBothSides()
        {
            string alice = Nick("Alice"), carol = Nick("Carol");
            long aliceId = Account(alice), carolId = Account(carol);
            var (game, bobId) = Player(Nick("Bob"));
            // Alice applies first and Carol second. The test expects Carol as the second applicant
            // item.
            GameSession.Call("/buddy/apply", "u", aliceId, "b", bobId);
            GameSession.Call("/buddy/apply", "u", carolId, "b", bobId);
            game.Run("click friendBtn");
            game.Run("click FriendPanel/applicantToggle");
            Assert.True(game.UntilText(carol), game.Tree());
            Assert.Contains("nameTxt \"" + carol + "\"", game.Run("tree ApplicantItem#2"));
            game.Run("click ApplicantItem#2/RefuseBtn");
            // Refusing removes Carol from the panel at once. The server applicant list is then
            // polled for up to 20 seconds until she is gone there too.
            Assert.DoesNotContain(carol, game.Tree());
            Assert.True(game.Until(() => !GameSession.Call("/buddy/blist", "u", bobId).Contains(carol), 20));
            // After the refusal, the first remaining item is Alice's. Accepting it must add Bob's
            // id to Alice's own friend list on the server.
            game.Run("click ApplicantItem/AcceptBtn");
            Assert.True(game.Until(() => GameSession.Call("/buddy/index", "u", aliceId).Contains("\"" + bobId + "\""), 20));
            game.Run("click FriendPanel/applicantToggle");
            // Toggling back to the friend list shows Alice and a count of 1/25.
            Assert.True(game.UntilText(alice), game.Tree());
            Assert.Contains("friendamountText \"1/25\"", game.Tree());
        }

        [Fact]
        public void PrivateMessagesRefuseAnEmptyTextAndReachTheFriendWhoReplies()
        {
            string alice = Nick("Alice"), bob = Nick("Bob");
            var b = Player(bob);
            var (game, aliceId) = Player(alice);
            Friends(aliceId, b.id);
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            game.Run("click FriendItem/sendMessageBtn");
            game.Run("click PrivateMessagePanel/SendMessageBtn");
            // An empty message is refused with the AH_PrivateMessageEmpty alert, which must be
            // dismissed before typing.
            Assert.True(game.UntilText(Text("UI", "AH_PrivateMessageEmpty")), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            game.Run("type PrivateMessagePanel/inputField Hi there");
            game.Run("click PrivateMessagePanel/SendMessageBtn");
            Assert.True(game.UntilText("Hi there"), game.Tree());
            var home = GameSession.Boot(b.game.Account, b.game.DataDir);
            home.Run("click friendBtn");
            Assert.True(home.UntilText("FriendItem"), home.Tree());
            home.Run("click FriendItem/sendMessageBtn");
            Assert.True(home.UntilText("Hi there"), home.Tree());
            // Bob's panel shows Alice's message under her nickname before he answers.
            Assert.Contains("sendername \"" + alice + "\"", home.Tree());
            home.Run("type PrivateMessagePanel/inputField Hello back");
            home.Run("click PrivateMessagePanel/SendMessageBtn");
            Assert.True(home.UntilText("Hello back"), home.Tree());
            // The conversation fetched with t=1 must hold exactly two messages. Splitting on "c":
            // gives one more piece than there are occurrences, so two messages give three pieces,
            // and three minus one is two.
            Assert.Equal(2, GameSession.Call("/comment/find", "u", aliceId, "c", b.id, "p", 0, "t", 1).Split("\"c\":").Length - 1);
        }

        [Fact]
        public void MailPutOnTheServerShowsAtTheNextLoadingAndOkCreditsItOnceThenTheNextFollows()
        {
            var (game, id) = Player(Nick("Alice"), coins: 1000);
            // The test endpoint queues two mails for the account. The game only shows them on the
            // next load, hence the reboot on the same data folder.
            GameSession.Call("/test/put_mail", "uid", id, "title", "Spring gift", "coin", 300, "diamond", 2);
            GameSession.Call("/test/put_mail", "uid", id, "title", "Summer gift", "coin", 50);
            game = GameSession.Boot(game.Account, game.DataDir);
            Assert.True(game.UntilText("Spring gift"), game.Tree());
            string alert = game.Run("tree AlertPanel");
            Assert.Contains(Text("UI", "Bd_Title"), alert);
            Assert.Contains("iconLabel1 \"300\"", alert);
            Assert.Contains("iconLabel2 \"2\"", alert);
            game.Run("click AlertPanel/yesBtn");
            // Accepting the first mail credits 1000 + 300 = 1300 coins and 100 + 2 = 102 diamonds.
            // The starting 100 diamonds come from Player's boot.
            Assert.Equal((1300, 102), (Coin, Session.myUserData.diamond));
            // The second mail is shown only after the first is accepted.
            Assert.True(game.UntilText("Summer gift", 20), game.Tree());
            Assert.Contains("iconLabel1 \"50\"", game.Run("tree AlertPanel"));
            game.Run("click AlertPanel/yesBtn");
            game.Wait(1);
            // The second mail adds its 50 coins once and no diamonds, giving 1300 + 50 = 1350. No
            // further alert follows.
            Assert.Equal((1350, 102), (Coin, Session.myUserData.diamond));
            Assert.DoesNotContain("AlertPanel", game.Tree());
        }

        [Fact]
        public void AnnouncementsListTheServedItemsInTheCurrentLanguage()
        {
            var (game, _) = Player(Nick("Alice"));
            game.Run("click announceBtn");
            Assert.True(game.UntilText("Server notice"), game.Tree());
            string first = game.Run("tree NotifyItem"), second = game.Run("tree NotifyItem#2");
            Assert.Contains("title \"Welcome\"", first);
            Assert.Contains("content \"Welcome to the garden.\\nHave fun!\"", first);
            // The first item's date must equal today's local date in yyyy-MM-dd form. Its content
            // keeps the escaped newline as shown in the tree.
            Assert.Contains("date \"" + DateTime.Now.ToString("yyyy-MM-dd") + "\"", first);
            Assert.Contains("image", first);
            Assert.Contains("title \"Server notice\"", second);
            // The second item has no image node, so items without an image must not get one.
            Assert.DoesNotContain("image", second);
        }

        [Fact]
        public void VisitsNeedAQueuedGardenOrTheCoinsAndAFailedLoadGivesThePaymentBack()
        {
            GameSession.StartServer();
            // A fresh server is used before Bob and Alice are made. Bob exists only as an account
            // and has no saved garden.
            GameSession.RestartServer();
            long bobId = Account(Nick("Bob"));
            var (game, aliceId) = Player(Nick("Alice"), coins: 150);
            Friends(aliceId, bobId);
            game.Wait(6);
            game.Run("click VisitButton/button");
            // With no garden to visit, the random-visit click leaves the game in the garden and
            // shows no visit text.
            Assert.Equal("Garden", game.State);
            Assert.DoesNotContain("visitTxt", game.Tree());
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            double before = Coin;
            game.Host.Run("click FriendItem/visitBtn");
            Assert.Equal(before - 100, Coin);
            // The 100-coin charge is taken at the click. Bob's garden then fails to load, and the
            // balance is polled for up to 20 seconds until it returns to its earlier value, with
            // the state still Garden.
            Assert.True(game.Until(() => Coin == before, 20), Coin.ToString());
            Assert.Equal("Garden", game.State);
            // Spending 100 of the 150 coins leaves 50, which is below the 100 visit cost.
            Session.myUserData.SpendCoin(100);
            game.Run("click friendBtn");
            Assert.True(game.UntilText("FriendItem"), game.Tree());
            before = Coin;
            game.Host.Run("click FriendItem/visitBtn");
            // With too few coins the click charges nothing and, after two seconds, the game is
            // still in the garden.
            Assert.Equal(before, Coin);
            game.Wait(2);
            Assert.Equal("Garden", game.State);
        }

        [Fact]
        public void FullFriendListsAnswerWithTheirAlerts()
        {
            string bob = Nick("Bob"), carol = Nick("Carol");
            long bobId = Account(bob), carolId = Account(carol);
            // Twenty-five fresh accounts befriend Bob, filling his list to the 25 shown as the
            // maximum elsewhere.
            for (int i = 0; i < 25; i++) Friends(Account(Nick("Pal")), bobId);
            var (game, aliceId) = Player(Nick("Alice"));
            game.Run("click friendBtn");
            game.Run("click FriendPanel/addfriendBtn");
            game.Run("type AddFriendPanel/inputField " + bob);
            game.Run("click AddFriendPanel/searchBtn");
            Assert.True(game.UntilText(bob), game.Tree());
            game.Run("click AddFriendPanel/applyBtn");
            // Applying to a full list answers with the FriendFullOther alert.
            Assert.True(game.UntilText(Text("ApplicantItem", "FriendFullOther")), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            // Now Alice's own list is filled with 25 friends. The add-friend panel is opened again
            // from the still open friend panel.
            for (int i = 0; i < 25; i++) Friends(Account(Nick("Pal")), aliceId);
            game.Run("click FriendPanel/addfriendBtn");
            game.Run("type AddFriendPanel/inputField " + carol);
            game.Run("click AddFriendPanel/searchBtn");
            Assert.True(game.UntilText(carol), game.Tree());
            game.Run("click AddFriendPanel/applyBtn");
            Assert.True(game.UntilText(Text("ApplicantItem", "FriendFullSelf")), game.Tree());
            // A full sender gets the FriendFullSelf alert, and no application is stored in Carol's
            // applicant list.
            Assert.DoesNotContain("\"" + aliceId + "\"", GameSession.Call("/buddy/blist", "u", carolId));
        }
    }
}
