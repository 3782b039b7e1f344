/*
 * Drives the headless game with text commands ("click", "type", "find", "tree") and checks the
 * minigame flow by matching quoted text in the printed UI tree with regular expressions. The
 * helpers all work the same way: run a command, take its Output, and pull a value from the last
 * regex match. The tests follow the screens in order: the garden's enter button, then either the
 * choice panel or the game itself depending on the garden level, then beginBtn and its 3-2-1
 * countdown, then scoring, then the leave panel with its reward. The cooldown shown on the enter
 * button is checked after every exit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ValsaNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>Minigame jobs (issue 8): entering, choosing, the cooldown, the four games and their common reward flow.</summary>
    public class MinigameTests
    {
        /// <summary>
        /// Reads the live balance on every access, so a test can snapshot it into a local before a
        /// step and compare afterwards.
        /// </summary>
        static double Coin => Session.myUserData.coin;
        static double Diamond => Session.myUserData.diamond;

        /// <summary>
        /// The failure message carries the whole output, so a failing test prints the tree it
        /// searched.
        /// </summary>
        static void Has(string output, string part) => Assert.True(output.Contains(part), "no " + part + " in:\n" + output);

        /// <summary>
        /// Sends the command straight to the host and returns the printed subtree under that path.
        /// </summary>
        static string Tree(GameSession game, string path) => game.Host.Run("tree " + path).Output;

        /// <summary>
        /// Returns capture group 1 of the last match, or null when nothing matches. For example,
        /// two matches yielding "A" and "B" give "B". The cooldown test depends on the null to show
        /// that no countdown text is displayed.
        /// </summary>
        static string Last(string output, string pattern)
        {
            var m = Regex.Matches(output, pattern);
            return m.Count == 0 ? null : m[m.Count - 1].Groups[1].Value;
        }

        /// <summary>The game the choice panel's column stops on (its last name).</summary>
        static string Chosen(GameSession game) => Last(Tree(game, "ChooseMinigamePanel/textContainer"), "text \"([^\"]+)\"");

        /// <summary>Opens the choice panel, rolls Change until it stops on `name`, plays it and presses Start (3-2-1).</summary>
        static void Play(GameSession game, string name)
        {
            // Rolls at most 30 times. Each roll charges the change cost, and the 4-second wait
            // lets the column stop before Chosen reads it. If `name` never comes up, the game is
            // confirmed anyway and the wrong panel makes the test's later asserts fail.
            game.Run("click EnterMinigameButton/button");
            for (int i = 0; i < 30 && Chosen(game) != name; i++)
            {
                game.Run("click ChooseMinigamePanel/changeBtn");
                game.Wait(4);
            }
            game.Run("click ChooseMinigamePanel/confirmBtn");
            Begin(game);
        }

        /// <summary>
        /// The 4.1 s wait covers the 3-2-1 countdown, and then "Go!" has up to one more second to
        /// appear.
        /// </summary>
        static void Begin(GameSession game)
        {
            Assert.Equal("Minigame", game.State);
            game.Run("click beginBtn");
            game.Wait(4.1f);
            Assert.True(game.UntilText("Go!", 1), game.Tree());
        }

        /// <summary>Slot, flower sprite and animator state of each planted minigame flower.</summary>
        static List<(string slot, string flower, string anim)> Flowers(GameSession game) =>
            Regex.Matches(Tree(game, "GameContainer/MinigameBackground"),
                    @"(slot\d) <MinigameSlot>\n\s+\$FlowerAnchor\n\s+Flower(?: \[anim (\w+)\])?\n\s+flowerSpriteRenderer \[sprite (\w+)\]")
                .Select(m => (m.Groups[1].Value, m.Groups[3].Value, m.Groups[2].Value)).ToList();

        /// <summary>Answer boxes (anchor name, flower sprite) under a panel path.</summary>
        static List<(string box, string flower)> Boxes(GameSession game, string path) =>
            Regex.Matches(Tree(game, path), @"(box\d)\n\s+MinigameBox(?: \[anim \w+\])? \[button\]\n\s+flowerImg \[sprite (\w+)\]")
                .Select(m => (m.Groups[1].Value, m.Groups[2].Value)).ToList();

        /// <summary>
        /// Takes the last quoted "Score: n" from the find output, or null if none is shown.
        /// </summary>
        static string Score(GameSession game) => Last(game.Host.Run("find gameScoreTxt").Output, "\"(Score: \\d+)\"");

        /// <summary>A wrong box gives the penalty (taps ignored for a second), then the right one scores `points`.</summary>
        static void WrongThenRight(GameSession game, string panel, string wrong, string right, int points)
        {
            // Expects the score to be 0 beforehand. The right box tapped inside the penalty second
            // must leave it at 0, and only the tap after Wait(1) adds `points`.
            game.Run("click " + panel + "/" + wrong + "/MinigameBox");
            Has(game.Host.Run("find gameStatusTxt").Output, "Oops! Wait a moment");
            game.Run("click " + panel + "/" + right + "/MinigameBox");
            Assert.Equal("Score: 0", Score(game));
            game.Wait(1);
            game.Run("click " + panel + "/" + right + "/MinigameBox");
            Assert.Equal("Score: " + points, Score(game));
        }

        /// <summary>Runs a command and returns the exceptions the game logged meanwhile.</summary>
        static string Errors(GameSession game, string command)
        {
            // Only Exception entries are collected, and only while this one command runs. The
            // handler is removed afterwards so it does not keep collecting during later steps.
            string errors = "";
            Action<UnityEngine.LogType, string> log = (type, message) => { if (type == UnityEngine.LogType.Exception) errors += message; };
            UnityEngine.Headless.Engine.LogReceived += log;
            game.Run(command);
            UnityEngine.Headless.Engine.LogReceived -= log;
            return errors;
        }

        /// <summary>
        /// Gives each id a count of 1 and writes the list into the save before boot, which controls
        /// which flowers the games can plant.
        /// </summary>
        static void OwnFlowers(SaveData save, params string[] ids)
        {
            var flowers = new DictList<string, int>();
            foreach (var id in ids) flowers.Add(id, 1);
            save.SaveFlowerList(flowers);
        }

        /// <summary>Plays the only game of a low level and quits it at once: back in the garden with the cooldown running.</summary>
        static void PlayAndQuit(GameSession game)
        {
            // At a low level the enter button opens the single game directly with no choice panel,
            // so quitBtn is pressed before Start and $QuitBtn confirms the quit.
            game.Run("click EnterMinigameButton/button");
            game.Run("click quitBtn");
            game.Run("click $QuitBtn");
            Assert.Equal("Garden", game.State);
        }

        [Fact]
        public void J18_TheChoiceRollsAPaidAvailableGameAndPlayStartsItsScreenAndTheCooldown()
        {
            // Level 40 offers the choice panel, whose column first shows "Flower Care".
            var game = GameSession.BootPlayed(gardenLevel: 40);
            game.Run("click EnterMinigameButton/button");
            Has(Tree(game, "ChooseMinigamePanel"), "title \"Choose a minigame\"");
            Assert.Equal("Flower Care", Chosen(game));
            // The price comes from config rather than a literal. The click goes through Host.Run,
            // and the balance is checked at once, which shows the charge happens on the click
            // itself.
            double price = ConfigHelper.GetManager<MinigameConfigManager>().GetSwitchGameCost().value, coin = Coin;
            game.Host.Run("click ChooseMinigamePanel/changeBtn");
            Assert.Equal(coin - price, Coin);
            // Waits for the roll to stop before reading the chosen type, which must match the
            // column's name and the saved type.
            game.Wait(4);
            var type = ChooseMinigamePanel.currentMinigameType;
            var names = new Dictionary<MinigameType, string>
            {
                [MinigameType.FindMatch] = "Flower Care", [MinigameType.RememberOrder] = "Remember the Order",
                [MinigameType.FindDifferent] = "Odd One Out", [MinigameType.FindMissing] = "Missing Flower",
            };
            Assert.Equal(names[type], Chosen(game));
            Assert.Equal(type, SaveManager.mySaveData.LoadCurrentMinigameType());
            game.Run("click ChooseMinigamePanel/confirmBtn");
            Assert.Equal("Minigame", game.State);
            var rules = new Dictionary<MinigameType, string>
            {
                [MinigameType.FindMatch] = "Give each flower the tool", [MinigameType.RememberOrder] = "Remember the order",
                [MinigameType.FindDifferent] = "Find the flower that appears only once", [MinigameType.FindMissing] = "pick the one that went missing",
            };
            Has(game.Host.Run("find gameDescriptionTxt").Output, rules[type]);
            // The last play time is set within 5 s of confirming, so the cooldown starts when the
            // game opens, not when it ends.
            Assert.InRange((DateTime.Now - EnterMinigameButton.GetLastPlayMiniGameTime()).TotalSeconds, 0, 5);
        }

        [Fact]
        public void J19_TimeUpShowsStarsScoreCoinsAndFlowerAndCreditsTheSave()
        {
            // Level 10 enters the game directly. The test scores nothing and only taps the gold
            // drop, so the reward is the score-0 award plus the dropped gold.
            var game = GameSession.BootPlayed(gardenLevel: 10);
            game.Run("click EnterMinigameButton/button");
            game.Run("click beginBtn");
            Has(Tree(game, "gamePrepareText"), "txt \"3\"");
            Assert.True(game.UntilText("DropGold", 8), game.Tree());
            game.Wait(0.3f);
            Has(game.Run("click GameContainer/DropGold"), "tapped");
            // `shown` is the +n of the last fading HUD icon. The recorded drop may be one lower
            // than that label.
            int shown = int.Parse(Last(Tree(game, "MainCanvas/bottom"), "IconFadeOutHUD\\n.*\\n\\s+text \"\\+(\\d+)\"")), dropped = MinigameManager.instance.minigameResult.dropGold;
            Assert.InRange(dropped, shown - 1, shown);
            double before = 0;
            // Until keeps copying the balance on every poll until the over panel exists, so
            // `before` holds the balance just before the reward is credited.
            Assert.True(game.Until(() => { if (MinigameOverPanel.instance != null) return true; before = Coin; return false; }, 50));
            Assert.True(game.UntilText("$AwardBtn", 10), game.Tree());
            string panel = Tree(game, "LeaveMinigamePanel");
            Has(panel, "$Title \"Time's up!\"");
            Has(panel, "$ScoreContent \"0\"");
            // A score of 0 still shows exactly one star.
            Assert.Single(Regex.Matches(panel, @"\$Star\d <MinigameStar>"));
            int gold = ConfigHelper.GetManager<AwardConfigManager>().GetMinigameGoldAward(0) + dropped;
            Has(panel, "$GoldTxt \"" + gold + "\"");
            Assert.Equal(before + gold, SaveManager.mySaveData.LoadCoin());
            string flower = MinigameOverPanel.instance.newFlowerId;
            if (MinigameOverPanel.instance.hasNewFlower) Has(panel, "$FlowerTxt \"" + FlowerUtil.GetName(flower) + "\"");
            else Has(panel, "$FlowerTxt \"Score higher to win the flower!\"");
            Assert.Equal("1", SaveManager.mySaveData.LoadAchieveData().GetAttribute("MiniGame"));
            game.Run("click $AwardBtn");
            Assert.Equal("Garden", game.State);
            // The enter button counts down from 300 seconds after leaving.
            Assert.InRange(int.Parse(Last(Tree(game, "EnterMinigameButton"), "text \"(\\d+)\"")), 298, 300); // a slow machine may pass a second or two
        }

        [Fact]
        public void J20_FindMatchScoresTheToolTheFirstRequestAsksFor()
        {
            // Level 10 enters the Flower Care game directly, with no choice.
            var game = GameSession.BootPlayed(gardenLevel: 10);
            game.Run("click EnterMinigameButton/button");
            Begin(game);
            Assert.True(game.UntilText("outline", 3), game.Tree());
            // The first "outline" path, with "/outline" removed, is the pending request, and its
            // icon sprite names the tool it asks for.
            string first = game.Host.Run("find outline").Output.Split('\n')[0].Replace("/outline", "");
            string tool = Last(Tree(game, first), @"icon \[sprite (\w+)\]");
            var buttons = new Dictionary<string, string> { ["Watercan"] = "watercanButton", ["Fertilizer"] = "fertilizerButton", ["Shovel"] = "shovelButton" };
            // Taps some other tool first to trigger the penalty, then waits out the penalty second
            // before the right tool scores 15.
            game.Run("click " + buttons.First(b => b.Key != tool).Value);
            Has(game.Host.Run("find gameStatusTxt").Output, "Oops! Wait a moment");
            game.Wait(1);
            game.Run("click " + buttons[tool]);
            Assert.Equal("Score: 15", Score(game));
            Assert.Contains("nothing found", game.Host.Run("find outline").Output); // no request pending: a tool tap is ignored
            Assert.Empty(Errors(game, "click " + buttons[tool]));
            Assert.Equal("Score: 15", Score(game));
        }

        [Fact]
        public void J21_RememberOrderScoresTheBoxesTappedInTheOrderTheFlowersVanished()
        {
            // Level 18 offers "Remember the Order" on the choice panel.
            var game = GameSession.BootPlayed(gardenLevel: 18);
            Play(game, "Remember the Order");
            var order = new List<string>();
            Assert.True(game.Until(() =>
            {
                // Records each slot the first time it is seen fading out, so `order` is the
                // vanishing order once all six have gone.
                foreach (var f in Flowers(game)) if (f.anim == "FadeOut" && !order.Contains(f.slot)) order.Add(f.slot);
                return order.Count == 6;
            }, 15), game.Tree());
            // Maps a planted slot to its answer box by position in this list. For example, slot3
            // is box2 and slot7 is box5.
            var slots = new[] { "slot0", "slot1", "slot3", "slot4", "slot6", "slot7" };
            string Box(string slot) => "box" + Array.IndexOf(slots, slot);
            Assert.Equal(6, Boxes(game, "RememberOrderMinigamePanel/boxes").Count);
            // The box of the second flower to vanish is the wrong one. The first flower's box then
            // scores 20, and the remaining five taps bring the score to 6 × 20 = 120.
            WrongThenRight(game, "boxes", Box(order[1]), Box(order[0]), 20);
            foreach (var slot in order.Skip(1)) game.Run("click boxes/" + Box(slot) + "/MinigameBox");
            Assert.Equal("Score: 120", Score(game));
            Assert.Empty(Errors(game, "click boxes/box0/MinigameBox")); // the last flower is still fading in
            Assert.Equal("Score: 120", Score(game));
        }

        [Fact]
        public void J22_FindDifferentScoresTheBoxOfTheFlowerPlantedOnce()
        {
            // Level 22 offers "Odd One Out". The test waits until all 3 answer boxes and 9 planted
            // flowers are present.
            var game = GameSession.BootPlayed(gardenLevel: 22);
            Play(game, "Odd One Out");
            List<(string slot, string flower, string anim)> flowers = null;
            Assert.True(game.Until(() => Boxes(game, "containerCanvas").Count == 3 && (flowers = Flowers(game)).Count == 9, 3), game.Tree());
            // Exactly one sprite occurs once among the nine flowers, and that box is worth 40.
            string odd = flowers.GroupBy(f => f.flower).Single(g => g.Count() == 1).Key;
            var boxes = Boxes(game, "containerCanvas");
            WrongThenRight(game, "containerCanvas", boxes.First(b => b.flower != odd).box, boxes.First(b => b.flower == odd).box, 40);
        }

        [Fact]
        public void J23_FindMissingScoresTheBoxOfTheFlowerThatStayedAway()
        {
            // Level 31 with flowers 1 to 4 owned. The game is ready once 8 flowers are fading back
            // in. The single one still fading out is the missing flower, and its box is worth 60.
            var game = GameSession.BootPlayed(gardenLevel: 31, setup: s => OwnFlowers(s, "1", "2", "3", "4"));
            Play(game, "Missing Flower");
            List<(string slot, string flower, string anim)> flowers = null;
            Assert.True(game.Until(() => Boxes(game, "containerCanvas").Count == 3
                && (flowers = Flowers(game)).Count(f => f.anim == "FadeIn") == 8, 6), game.Tree());
            string missing = flowers.Single(f => f.anim == "FadeOut").flower;
            var boxes = Boxes(game, "containerCanvas");
            WrongThenRight(game, "containerCanvas", boxes.First(b => b.flower != missing).box, boxes.Single(b => b.flower == missing).box, 60);
        }

        [Fact]
        public void AGameTheLevelDoesNotReachStaysOutOfTheChoice()
        {
            // At level 17 the button goes straight into the Flower Care game without a choice
            // panel.
            var game = GameSession.BootPlayed(gardenLevel: 17);
            game.Run("click EnterMinigameButton/button");
            Assert.Equal("Minigame", game.State);
            Has(game.Tree(), "FindMatchMinigamePanel");

            // At level 30 with a single owned flower, every roll lands on one of only two games,
            // and the available list holds exactly those, in that order.
            game = GameSession.BootPlayed(gardenLevel: 30, setup: s => OwnFlowers(s, "1"));
            game.Run("click EnterMinigameButton/button");
            game.Run("click ChooseMinigamePanel/changeBtn");
            game.Wait(4);
            var shown = Regex.Matches(Tree(game, "ChooseMinigamePanel/textContainer"), "text \"([^\"]+)\"").Select(m => m.Groups[1].Value).Distinct();
            Assert.Empty(shown.Except(new[] { "Flower Care", "Remember the Order" }));
            Assert.Equal(new[] { MinigameType.FindMatch, MinigameType.RememberOrder }, ChooseMinigamePanel.availableMinigameTypes);
        }

        [Fact]
        public void FindMissingTutorialStartsItsGameOnceTheFindDifferenceTutorialIsDone()
        {
            // Tutorial index 0 makes the Missing Flower tutorial run. At level 31 the button opens
            // that game directly, and tapping the tutorial's button scores the 60 points for the
            // player.
            var game = GameSession.BootPlayed(gardenLevel: 31, setup: s => { OwnFlowers(s, "1", "2", "3", "4"); s.SaveTutorial(SaveKey.FindMissingMinigameTutorialIndex, 0); });
            game.Run("click EnterMinigameButton/button");
            Has(game.Host.Run("find gameDescriptionTxt").Output, "pick the one that went missing");
            Begin(game);
            Assert.True(game.UntilText("TutoRememberLostPanel", 8), game.Tree());
            game.Run("click TutoRememberLostPanel/button");
            Assert.Equal("Score: 60", Score(game));
        }

        [Fact]
        public void QuittingMidwayPausesTheGameAndLeavesWithoutRewards()
        {
            // The quit panel promises nothing ("1000+" is the most on offer).
            var game = GameSession.BootPlayed(gardenLevel: 10);
            game.Run("click EnterMinigameButton/button");
            Begin(game);
            game.Run("click quitBtn");
            string panel = Tree(game, "LeaveMinigamePanel");
            Has(panel, "$Title \"Quit the minigame?\"");
            Has(panel, "$Tip \"If you quit now you get nothing.\"");
            Has(panel, "$GoldTxt \"1000+\"");
            // While the quit panel is open the timer text must not change over 2 s. After Cancel
            // it must change again within 1 s.
            string timer = game.Host.Run("find gameTimerTxt").Output;
            game.Wait(2);
            Assert.Equal(timer, game.Host.Run("find gameTimerTxt").Output);
            game.Run("click $CancelBtn");
            game.Wait(1);
            Assert.NotEqual(timer, game.Host.Run("find gameTimerTxt").Output);
            game.Run("click quitBtn");
            // Quitting leaves the coins and the "MiniGame" achievement untouched but still starts
            // the full 300 s cooldown.
            double coin = Coin;
            game.Host.Run("click $QuitBtn");
            Assert.Equal("Garden", game.State);
            Assert.Equal(coin, Coin);
            Assert.Equal("", SaveManager.mySaveData.LoadAchieveData()?.GetAttribute("MiniGame") ?? "");
            Assert.InRange(int.Parse(Last(Tree(game, "EnterMinigameButton"), "text \"(\\d+)\"")), 298, 300); // a slow machine may pass a second or two
        }

        [Fact]
        public void CooldownIsClearedWithTheDiamondsShownForGoodOrCutByTheAdWhichLocksTheButton()
        {
            // After one quit the enter button opens the cooldown panel, which offers a paid 60 s
            // cut and a 120 s cut from an ad.
            var game = GameSession.BootPlayed(gardenLevel: 10);
            PlayAndQuit(game);
            game.Run("click EnterMinigameButton/button");
            string panel = Tree(game, "CoolMinigamePanel");
            Has(panel, "titleTxt \"Minigame cooldown\"");
            Has(panel, "goldDesc \"Cut the wait by 60 s\"");
            Has(panel, "adsDesc \"Cut the wait by 120 s\"");
            game.Run("click diamondToggle");
            // With the diamond option, the price shown is exactly what the confirm deducts, and
            // afterwards the button is enabled with no countdown.
            string shown = Last(Tree(game, "CoolMinigamePanel"), "diamondTxt \"(\\d+)\"");
            double diamond = Diamond;
            game.Host.Run("click CoolMinigamePanel/confirmBtn");
            Assert.Equal(shown, (diamond - Diamond).ToString("0"));
            game.Wait(0.1f);
            Has(Tree(game, "EnterMinigameButton"), "button [button]");
            Assert.Null(Last(Tree(game, "EnterMinigameButton"), "text \"(\\d+)\""));
            // Booting again from the same account and data directory must still show no countdown.
            game = GameSession.Boot(game.Account, game.DataDir); // the garden's button is built anew
            Assert.Null(Last(Tree(game, "EnterMinigameButton"), "text \"(\\d+)\""));
            PlayAndQuit(game);

            game.Run("click EnterMinigameButton/button");
            game.Run("click adsToggle");
            // The ad option cuts 120 s from the fresh 300 s wait, giving 180 or a little less
            // after the elapsed time. It also disables the button until the wait ends.
            game.Run("click CoolMinigamePanel/confirmBtn");
            game.Wait(0.5f);
            string button = Tree(game, "EnterMinigameButton");
            Has(button, "button [button, disabled]");
            Assert.InRange(int.Parse(Last(button, "text \"(\\d+)\"")), 170, 180);
        }

        [Fact]
        public void TooFewCoinsRefuseTheGameChangeAndTheCooldownCut()
        {
            // With 0 coins the change is refused behind an alert, and after the 4 s wait the
            // column still holds a single game name.
            var game = GameSession.BootPlayed(gardenLevel: 40, coins: 0);
            game.Run("click EnterMinigameButton/button");
            game.Run("click ChooseMinigamePanel/changeBtn");
            Has(Tree(game, "AlertPanel"), "\"Not enough coins.\"");
            game.Run("click AlertPanel/cancelBtn");
            game.Wait(4);
            Assert.Single(Regex.Matches(Tree(game, "ChooseMinigamePanel/textContainer"), "MinigameTypeText"));
            game.Run("click ChooseMinigamePanel/confirmBtn");
            game.Run("click quitBtn");
            game.Run("click $QuitBtn");

            game.Run("click EnterMinigameButton/button");
            // Confirming the cut with too few coins is refused as well. The button stays enabled
            // and the countdown keeps running from about 300.
            game.Run("click CoolMinigamePanel/confirmBtn");
            Has(Tree(game, "AlertPanel"), "\"Not enough coins.\"");
            string button = Tree(game, "EnterMinigameButton");
            Has(button, "button [button]");
            Assert.InRange(int.Parse(Last(button, "text \"(\\d+)\"")), 295, 300);
        }
    }
}
