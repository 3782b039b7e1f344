/*
 * Tests for the dress features. Each test drives a game client through GameSession text commands
 * (click, type, swipe, tree), then checks three things: the panel tree, the server replies from
 * GameSession.Call, and the local save through SaveManager. The helpers boot a played session that
 * owns the default pieces, create other players only on the server, post shows for them, open
 * panels and fill in ratings. Tests that read show lists call RestartServer first, so that the
 * lists hold only shows posted in that test. Session.myUserData, SaveManager.mySaveData, the
 * DressShowManager instance and the share result are static, so every read sees whichever session
 * was booted last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using ValsaNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>Dress jobs (issue 7): dress room, make-up, sharing the outfit, dress shows (browse, rate, like,
    /// comment, buy, post). Shows and comments of another player come from a second account.</summary>
    public class DressTests
    {
        /// <summary>Pieces of the first default avatar, owned after the first-run character choice.</summary>
        static readonly List<string> DefaultPieces = new List<string> { "5", "6", "7", "10", "13", "16", "19", "22" };

        /// <summary>
        /// Each call makes a new account name from a fresh Guid, so saves from different tests
        /// never mix. The setup callback writes the default pieces and the nickname before boot, so
        /// the dress room opens with the default outfit already owned. The default level of 40 is
        /// above the level 39 that make-up needs.
        /// </summary>
        static GameSession Played(int level = 40, double coins = 100000, double diamonds = 1000, string nick = "Tester")
            => GameSession.BootPlayed(level, coins, diamonds, "dress-" + Guid.NewGuid().ToString("N"), save =>
            {
                save.SavePossessedDresses(DefaultPieces);
                save.SaveNick(nick);
            });

        /// <summary>Another player (server side only, as its client makes it): signed in, nickname set.</summary>
        static long OtherPlayer(string nick)
        {
            // The login reply is split on "\"i\":\"" and read up to the next quote, so the id must
            // arrive as a quoted string. If the key is missing, indexing the split throws.
            string login = GameSession.Call("/user/sdk_login", "e", "dress-" + Guid.NewGuid().ToString("N"));
            long id = long.Parse(login.Split("\"i\":\"")[1].Split('"')[0]);
            GameSession.Call("/user/nickname", "u", id, "n", nick);
            return id;
        }

        /// <summary>A show that player posts as /show/add of its client: the default outfit with this hair and coat.</summary>
        static int Post(long owner, string title, int hair = 13, int coat = 16)
        {
            // Every part except head and clothes uses a DefaultPieces id (headwear 5, wing 6, eyes
            // 7, mouth 10, skirt 19, shoes 22). With the defaults hair 13 and coat 16, the posted
            // outfit costs nothing for a player who owns DefaultPieces.
            string r = GameSession.Call("/show/add", "user_id", owner, "title", title, "content", "about " + title, "head", hair, "headwear", 5,
                "eyes", 7, "mouth", 10, "clothes", coat, "skirt", 19, "shoes", 22, "wing", 6);
            // The id is the text after the first colon with the closing brace trimmed, e.g.
            // {"id":4} gives 4. A reply with a second field would make int.Parse throw.
            return int.Parse(r.Split(':')[1].TrimEnd('}'));
        }

        static string Text(string group, string key) => Language.GetStr(group, key);
        /// <summary>
        /// Returns the host's text dump of one subtree. Tests search it for node names and for
        /// quoted label values such as coinTxt "200".
        /// </summary>
        static string Tree(GameSession game, string path) => game.Host.Run("tree " + path).Output;
        /// <summary>
        /// Reads the saved piece list again on every access, so a check right after a purchase sees
        /// the updated save.
        /// </summary>
        static List<string> Owned => SaveManager.mySaveData.LoadPossessedDresses();

        static void OpenDressRoom(GameSession game)
        {
            game.Run("click dressRoomBtn");
            // The room counts as ready only when the panel exists and its list has rendered five
            // items. The whole tree is passed as the failure message.
            Assert.True(game.Until(() => DressRoomPanel.instance != null && DressRoomPanel.instance.listView.GetItemRendererList().Count == 5), game.Tree());
        }

        /// <summary>Tries on hair 25 (Hair4, 200 coins) and saves, which buys it and saves the outfit in the panel.</summary>
        static void BuyAndSaveHair4(GameSession game)
        {
            // Order matters: the try-on comes first, saving then opens DressRoomDetailPanel for
            // the unowned piece, and its buy button pays.
            game.Run("click DressRoomPanel/listView/container/DressItem#4");
            game.Run("click sidePanel/saveBtn");
            game.Run("click DressRoomDetailPanel/buyBtn");
        }

        static void OpenFirstShow(GameSession game, string tile = "tile0")
        {
            game.Run("click dressShowBtn");
            // Show tiles are filled asynchronously, so the helper waits until the named tile
            // exists before clicking it.
            Assert.True(game.Until(() => game.Tree().Contains(tile + " <DressShowItemTile>")), game.Tree());
            string click = game.Run("click DressShowItemRenderer/" + tile);
            // The rate button appearing marks the detail panel as open; the click output explains
            // a timeout.
            Assert.True(game.UntilText("$RateBtn"), click);
        }

        static void Rate(GameSession game, params int[] scores)
        {
            game.Run("click $RateBtn");
            // Scores map by position: the first goes to Cute, the fifth to Glory. Passing fewer
            // scores leaves the later sliders untouched.
            string[] sliders = { "$CuteSlider", "$GraceSlider", "$VividSlider", "$SimpleSlider", "$GlorySlider" };
            for (int i = 0; i < scores.Length; i++) game.Run("type " + sliders[i] + " " + scores[i]);
            game.Run("click $SubmitBtn");
            // The fixed wait gives the submit time to produce a server call or an alert before the
            // caller checks.
            game.Wait(1);
        }

        [Fact]
        public void DressRoomBuysATriedOnPieceAndTheOutfitIsWornAfterARestart()
        {
            var game = Played();
            OpenDressRoom(game);
            game.Run("click DressRoomPanel/listView/container/DressItem#4");
            // The try-on shows on the background avatar before anything is saved or paid.
            Assert.True(game.Until(() => Tree(game, "GameContainer/DressRoomBackground").Contains("Hair4")));
            game.Run("click sidePanel/saveBtn");
            Assert.Contains(DressUtil.GetName("25"), Tree(game, "MainCanvas/middle/DressRoomDetailPanel"));
            // Coins are read right before the buy, so the difference measures only the 200-coin
            // price.
            double coins = Session.myUserData.coin;
            game.Host.Run("click DressRoomDetailPanel/buyBtn");
            Assert.Equal(coins - 200, Session.myUserData.coin);
            Assert.Contains("25", Owned);
            Assert.Contains("\"Owned\"", Tree(game, "DressRoomPanel/listView/container/DressItem#4"));
            game.Run("click sidePanel/returnBtn");
            Assert.True(game.Until(() => game.State == "Garden"));
            // The avatar is written to the save when the player leaves the room.
            Assert.Equal("Hair4", SaveManager.mySaveData.LoadAvatarData().head);

            // Booting again with the same account and data directory shows that the worn outfit
            // comes from the save, not from memory.
            game = GameSession.Boot(game.Account, game.DataDir);
            Assert.True(game.Until(() => Tree(game, "GameContainer/Garden/playerAnchor").Contains("Hair4")));
        }

        [Fact]
        public void DressRoomRefusesAPieceTheMoneyDoesNotCoverAndLeavingWithItKeepsTheOutfitSavedBefore()
        {
            // With only 5 diamonds, piece 26 (DressItem#5) cannot be bought, as the ShortDiamond
            // alert below shows.
            var game = Played(diamonds: 5);
            OpenDressRoom(game);
            BuyAndSaveHair4(game);
            game.Run("click DressRoomPanel/listView/container/DressItem#5");
            game.Run("click DressItem#5/buyBtn");
            game.Run("click DressRoomDetailPanel/buyBtn");
            Assert.Contains(Text("Common", "ShortDiamond"), Tree(game, "MainCanvas/top/AlertPanel"));
            // A refused purchase leaves the diamonds and the owned list unchanged.
            Assert.Equal(5, Session.myUserData.diamond);
            Assert.DoesNotContain("26", Owned);
            game.Run("click AlertPanel/cancelBtn");
            game.Run("click DressRoomDetailPanel/closeBtn");
            // Leaving with an unsaved try-on first asks for confirmation (P_Return). Confirming
            // keeps the outfit saved earlier, Hair4, not piece 26.
            game.Run("click sidePanel/returnBtn");
            Assert.Contains(Text("UI", "P_Return"), Tree(game, "MainCanvas/top/AlertPanel"));
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.Until(() => game.State == "Garden"));
            Assert.Equal("Hair4", SaveManager.mySaveData.LoadAvatarData().head);
        }

        [Fact]
        public void MakeUpChangesEyesAndMouthForTheCostOfEachChangedPart()
        {
            var game = Played();
            // Clicking the garden player opens make-up only at a high enough level; the default
            // level 40 is.
            game.Run("click GameContainer/Garden/playerAnchor/Player");
            Assert.True(game.UntilText("EyeAndMousePanel"));
            game.Run("click EyeAndMousePanel/itemContainer/listView/container/DressItem#2");
            game.Run("click mouseBtn");
            game.Run("click EyeAndMousePanel/itemContainer/listView/container/DressItem#3");
            var costs = ConfigHelper.GetManager<CostManager>();
            // Two parts change (eyes item #2 and mouth item #3), so each configured per-part price
            // counts twice. The diamond label is expected to read 10, that is twice the per-part
            // diamond price.
            double coinPrice = costs.GetTryMakeupCoinPrice() * 2, diamondPrice = costs.GetTryMakeupDiamondPrice() * 2;
            // The coin label is compared with the same one-decimal rounding that UnitUtil applies.
            Assert.Contains("coinTxt \"" + UnitUtil.RoundToString(coinPrice, 1) + "\"", Tree(game, "EyeAndMousePanel/costLayout"));
            Assert.Contains("diamondTxt \"10\"", Tree(game, "EyeAndMousePanel/costLayout"));
            game.Run("click EyeAndMousePanel/saveBtn");
            Assert.Contains(Text("UI", "AL_Tip"), Tree(game, "MainCanvas/top/AlertPanel"));
            double coins = Session.myUserData.coin, diamonds = Session.myUserData.diamond;
            // Confirming the tip alert is what charges both currencies and saves the new face.
            game.Host.Run("click AlertPanel/yesBtn");
            Assert.Equal(coins - coinPrice, Session.myUserData.coin);
            Assert.Equal(diamonds - diamondPrice, Session.myUserData.diamond);
            var face = SaveManager.mySaveData.LoadAvatarData();
            Assert.Equal(("眼睛2", "嘴巴3"), (face.eyes, face.mouth));
            // The purchase also adds piece 8 to the owned list.
            Assert.Contains("8", Owned);
            // The garden avatar shows the new mouth without a reboot.
            Assert.True(game.Until(() => Tree(game, "GameContainer/Garden/playerAnchor").Contains("嘴巴3")));
        }

        [Fact]
        public void MakeUpIsClosedBelowGardenLevel39()
        {
            // Level 38 is below the threshold. The panel's absence can only be checked after a
            // fixed wait, because there is nothing to wait for.
            var game = Played(level: 38);
            game.Run("click GameContainer/Garden/playerAnchor/Player");
            game.Wait(1);
            Assert.DoesNotContain("EyeAndMousePanel", game.Tree());
        }

        [Fact]
        public void SharingTheOutfitWritesTheShotAndCountsTheShareAchievementOnSuccess()
        {
            var game = Played();
            OpenDressRoom(game);
            game.Run("click shareContainer/shareBtn");
            // A successful share writes dressshot.png into the session's data directory and sets
            // the Share achievement counter to 1.
            Assert.True(game.UntilText(Text("Common", "ShareSuccess")), game.Tree());
            Assert.True(File.Exists(Path.Combine(game.DataDir, "dressshot.png")));
            Assert.Equal("1", SaveManager.mySaveData.LoadAchieveData().GetAttribute("Share"));
        }

        [Fact]
        public void AFailedOrCancelledShareCountsNothing()
        {
            var game = Played();
            OpenDressRoom(game);
            try
            {
                // The share result is static, and the finally block resets it to null, which
                // leaves the success path seen in the previous test for later tests.
                cn.sharesdk.unity3d.ShareSDK.Result = cn.sharesdk.unity3d.ResponseState.Fail;
                game.Run("click shareContainer/shareBtn");
                Assert.True(game.UntilText(Text("Common", "ShareFail")), game.Tree());
                game.Run("click AlertPanel/yesBtn");
                cn.sharesdk.unity3d.ShareSDK.Result = cn.sharesdk.unity3d.ResponseState.Cancel;
                game.Run("click shareContainer/shareBtn");
                game.Wait(1);
                // A cancelled share shows no alert at all, unlike a failed one.
                Assert.DoesNotContain("AlertPanel", game.Tree());
                // The achievement data can be null when nothing was ever counted, so a missing
                // value and an empty one both count as no share.
                Assert.Equal("", SaveManager.mySaveData.LoadAchieveData()?.GetAttribute("Share") ?? "");
            }
            finally
            {
                cn.sharesdk.unity3d.ShareSDK.Result = null;
            }
        }

        [Fact]
        public void DressShowListsPagesWhenSwipedToTheEndAndSortsByTheChosenTab()
        {
            GameSession.RestartServer();
            long other = OtherPlayer("Ivy"), judge = OtherPlayer("Judge");
            // Twelve shows exceed the first page of ten, so swiping is needed to load the rest.
            for (int i = 1; i <= 12; i++) Post(other, "Look" + i);
            // After the restart, ids start at 1, so show 3 is Look3 and show 5 is Look5. Show 3
            // gets cute 1 and 5 elsewhere (total 21), and show 5 the reverse (total 9). So Look3
            // leads Total and Look5 leads Cute.
            GameSession.Call("/show/score", "u", judge, "s", 3, "s1", 1, "s2", 5, "s3", 5, "s4", 5, "s5", 5);
            GameSession.Call("/show/score", "u", judge, "s", 5, "s1", 5, "s2", 1, "s3", 1, "s4", 1, "s5", 1);
            var game = Played();
            game.Run("click dressShowBtn");
            var shows = DressShowManager.GetInstance();
            Assert.True(game.Until(() => shows.GetShowList(DressShowData.Sort.Total).Count == 10));
            Assert.Equal("Look3", shows.GetShowList(DressShowData.Sort.Total).GetValueByIndex(0).title);
            // Before swiping, no fourth renderer exists; it appears only after the list reaches
            // its end and page two arrives.
            Assert.DoesNotContain("DressShowItemRenderer#3", game.Host.Run("find DressShowItemRenderer").Output);
            for (int i = 0; i < 3; i++) { game.Run("swipe left"); game.Wait(1); }
            Assert.True(game.Until(() => game.Host.Run("find DressShowItemRenderer").Output.Contains("DressShowItemRenderer#3")));
            Assert.Equal(12, shows.GetShowList(DressShowData.Sort.Total).Count);
            // Tab1 selects the Cute sort, which loads its own first page of ten.
            game.Run("click Tab1");
            Assert.True(game.Until(() => shows.GetShowList(DressShowData.Sort.Cute).Count == 10));
            Assert.Equal("Look5", shows.GetShowList(DressShowData.Sort.Cute).GetValueByIndex(0).title);
        }

        [Fact]
        public void DressShowListLoadsThePageAtItsEndAndKeepsTheChosenTabsListWhenAnotherTabAnswersLate()
        {
            GameSession.RestartServer();
            long other = OtherPlayer("Ivy"), judge = OtherPlayer("Judge");
            int top = Post(other, "Look1"), cute = Post(other, "Look2");
            for (int i = 3; i <= 11; i++) Post(other, "Look" + i);
            GameSession.Call("/show/score", "u", judge, "s", top, "s1", 1, "s2", 5, "s3", 5, "s4", 5, "s5", 5);
            GameSession.Call("/show/score", "u", judge, "s", cute, "s1", 5, "s2", 1, "s3", 1, "s4", 1, "s5", 1);
            // The single like lets the test recognise Look1 on screen by its praiseTxt of 1.
            GameSession.Call("/show/like", "u", judge, "s", top);
            var game = Played();
            game.Run("click dressShowBtn");
            var shows = DressShowManager.GetInstance();
            Assert.True(game.Until(() => shows.GetShowList(DressShowData.Sort.Total).Count == 10));
            // With eleven shows, one swipe is enough to bring the list's end into view and load
            // page two.
            game.Run("swipe left"); // the list's end reaches the screen's edge
            Assert.True(game.Until(() => shows.GetShowList(DressShowData.Sort.Total).Count == 11));
            // The tab switches go straight to the host, so Tab0 is selected before the Cute page
            // replies.
            game.Host.Run("click Tab1");
            game.Host.Run("click Tab0"); // back before the cute page answers
            Assert.True(game.Until(() => shows.GetShowList(DressShowData.Sort.Cute).Count == 10));
            // The wait after the late Cute page arrives gives any wrong redraw time to happen
            // before tile0 is checked.
            game.Wait(1);
            Assert.Contains("praiseTxt \"1\"", Tree(game, "DressShowItemRenderer/tile0")); // Look1 leads the total, not the cute list
        }

        [Fact]
        public void AShowWithAPieceUnknownHereOpensWithTheCostOfTheRestAndAnEmptyTileDoesNothing()
        {
            GameSession.RestartServer();
            // Hair 25 is a known piece and coat 999 is not. With a single show, tile1 stays empty.
            Post(OtherPlayer("Ivy"), "Next season", hair: 25, coat: 999);
            var game = Played();
            game.Run("click dressShowBtn");
            Assert.True(game.Until(() => game.Tree().Contains("tile1 <DressShowItemTile>")), game.Tree());
            // Clicking the empty tile must not produce an error.
            Assert.DoesNotContain("error", game.Run("click DressShowItemRenderer/tile1"));
            string click = game.Run("click DressShowItemRenderer/tile0");
            Assert.True(game.UntilText("$RateBtn"), click);
            // Only the known hair counts, at its 200 coins; the unknown coat adds nothing.
            Assert.Contains("$GoldCostTxt \"200\"", Tree(game, "DressShowDetailPanel"));
        }

        [Fact]
        public void RatingLikingAndCommentingAShowOfAnotherPlayerReachTheServerAndTheOwnCommentHasNoButtons()
        {
            GameSession.RestartServer();
            long other = OtherPlayer("Ivy");
            int show = Post(other, "Garden party");
            // The owner comments on the show first, so the comment list already holds another
            // player's row before the rater's own.
            GameSession.Call("/show/comment", "u", other, "s", show, "t", other, "c", "Thanks for looking");
            var game = Played(nick: "Rater");
            OpenFirstShow(game);
            Assert.Contains("Ivy's outfit", Tree(game, "$RecommendTxt"));
            Rate(game, 1, 2, 3, 4, 5);
            // The server stores the five scores as sa1 to sa5, in slider order.
            Assert.True(game.Until(() => GameSession.Call("/show/show", "u", other, "s", show).Contains("\"sa1\":1.0,\"sa2\":2.0,\"sa3\":3.0,\"sa4\":4.0,\"sa5\":5.0")),
                GameSession.Call("/show/show", "u", other, "s", show) + game.Tree());
            Assert.True(game.Until(() => Tree(game, "DressShowDetailPanel/rates").Contains("$CuteValueTxt \"1.0\"")));
            game.Run("click $PraiseBtn");
            // The like count on the button rises locally at once; the server count is checked
            // after.
            Assert.Contains("$PraiseTxt \"1\"", Tree(game, "$PraiseBtn"));
            Assert.True(game.Until(() => GameSession.Call("/show/show", "u", other, "s", show).Contains("\"likes\":1")));
            game.Run("click $CommentBtn");
            Assert.True(game.UntilText("Thanks for looking"), game.Tree());
            Assert.Contains("$NicknameTxt \"Ivy\"", Tree(game, "DressShowCommentPanel/$ScrollRect"));
            game.Run("type $InputField Lovely colours");
            game.Run("click $SendBtn");
            Assert.True(game.Until(() => GameSession.Call("/show/comment_list", "s", show, "p", 1).Contains("Lovely colours")));
            // The rater's comment is the second row, below the owner's earlier one.
            string own = Tree(game, "DressShowCommentPanel/$ScrollRect/$ListView/RootCommentItem#2");
            Assert.Contains("$ContentTxt \"Lovely colours\"", own);
            Assert.DoesNotContain("[button]", own); // no friend, message or visit button on the own row
        }

        [Fact]
        public void RatingNeedsEveryScoreAndIsTakenOncePerPlayer()
        {
            GameSession.RestartServer();
            long other = OtherPlayer("Ivy");
            int show = Post(other, "Rainy day");
            var game = Played();
            OpenFirstShow(game);
            // Four scores leave Glory unset. The alert appears and nothing reaches the server, so
            // num_scored stays 0.
            Rate(game, 5, 4, 3, 2);
            Assert.Contains(Text("UI", "Pg_RateDidntChange"), Tree(game, "MainCanvas/top/AlertPanel"));
            Assert.Contains("\"num_scored\":0", GameSession.Call("/show/show", "u", other, "s", show));
            game.Run("click AlertPanel/yesBtn");
            // Setting the missing score alone and submitting again completes the rating.
            game.Run("type $GlorySlider 3");
            game.Run("click $SubmitBtn");
            Assert.True(game.Until(() => GameSession.Call("/show/show", "u", other, "s", show).Contains("\"num_scored\":1")));
            // A second rating from the same player is refused, and the stored first score sa1 of 5
            // stays.
            Rate(game, 2, 2, 2, 2, 2);
            Assert.True(game.UntilText(Text("UI", "Pg_RepeatScore")), game.Tree());
            Assert.Contains("\"sa1\":5.0", GameSession.Call("/show/show", "u", other, "s", show));
        }

        [Fact]
        public void BuyingFromAShowPaysOnePieceThenTheRestInBothCurrencies()
        {
            GameSession.RestartServer();
            // Hair 25 costs 200 coins, and coat 28 brings the diamond total to 10. All other parts
            // are defaults that the player already owns.
            int show = Post(OtherPlayer("Ivy"), "Night out", hair: 25, coat: 28);
            var game = Played();
            OpenFirstShow(game);
            Assert.Contains("$GoldCostTxt \"200\"", Tree(game, "DressShowDetailPanel"));
            Assert.Contains("$DiamondCostTxt \"10\"", Tree(game, "DressShowDetailPanel"));
            // Buying only the hair item (#2) through its own button pays the 200 coins and brings
            // the gold total down to 0.
            game.Run("click $ListView/DressShowDressItem#2/buyBtn");
            double coins = Session.myUserData.coin;
            game.Host.Run("click DressRoomDetailPanel/buyBtn");
            Assert.Equal(coins - 200, Session.myUserData.coin);
            Assert.Contains("$GoldCostTxt \"0\"", Tree(game, "DressShowDetailPanel"));
            // The buy-all button asks for confirmation (Pi_BuyAllTip), then pays the remaining 10
            // diamonds.
            game.Run("click $BuyBtn");
            Assert.Contains(Text("UI", "Pi_BuyAllTip"), Tree(game, "MainCanvas/top/AlertPanel"));
            double diamonds = Session.myUserData.diamond;
            game.Run("click AlertPanel/yesBtn");
            Assert.Equal(diamonds - 10, Session.myUserData.diamond);
            Assert.Contains("28", Owned);
            Assert.Contains("$DiamondCostTxt \"0\"", Tree(game, "DressShowDetailPanel"));
        }

        [Fact]
        public void PostingAShowFromTheDressRoomSendsTheOutfitJustSavedToTheServerAndTheMineTab()
        {
            var game = Played();
            // The player's own id is needed for the user show list on the server.
            long me = Session.myUserId;
            OpenDressRoom(game);
            BuyAndSaveHair4(game);
            game.Run("click sidePanel/dressShowBtn");
            // Posting from the dress room opens the detail panel with the outfit just saved,
            // Hair4.
            Assert.Contains("Hair4", Tree(game, "DressShowDetailPanel/$AvatarAnchor"));
            Assert.Contains("$GoldCostTxt \"350\"", Tree(game, "DressShowDetailPanel"));
            game.Run("type $TitleInputField Spring walk");
            game.Run("type $ContentInputField Pink and green");
            game.Run("click $SaveBtn");
            Assert.True(game.Until(() => GameSession.Call("/show/show_list_user", "mu", me, "u", me, "p", 1).Contains("Spring walk")));
            Assert.Contains("\"content\":\"Pink and green\",", GameSession.Call("/show/show_list_user", "mu", me, "u", me, "p", 1));
            // The posted outfit is the defaults with head replaced by 25, every id sent as a
            // string.
            Assert.Contains("\"head\":\"25\",\"headwear\":\"5\",\"eyes\":\"7\",\"mouth\":\"10\",\"clothes\":\"16\",\"skirt\":\"19\",\"shoes\":\"22\",\"wing\":\"6\"",
                GameSession.Call("/show/show_list_user", "mu", me, "u", me, "p", 1));
            game.Run("click $ReturnBtn");
            game.Run("click sidePanel/returnBtn");
            Assert.True(game.Until(() => game.State == "Garden"));
            game.Run("click dressShowBtn");
            game.Wait(1);
            // Tab6 is the Mine sort, which lists only this player's shows.
            game.Run("click Tab6");
            var mine = DressShowManager.GetInstance().GetShowList(DressShowData.Sort.Mine);
            Assert.True(game.Until(() => mine.Count == 1));
            Assert.Equal("Spring walk", mine.GetValueByIndex(0).title);
            // The tree output starts with the node's name, so this checks that the show panel has
            // a share button.
            Assert.StartsWith("shareBtn", Tree(game, "DressShowPanel/shareBtn"));
        }
    }
}
