/*
 * Drives a booted game session through the garden by scripted clicks and checks coins, diamonds,
 * owned and planted flowers, save data and server replies against the rules each feature follows.
 * Each test starts from GameSession.BootPlayed and may seed the save through a setup callback with
 * the Saved and Plant helpers. It then presses UI paths with Open, Step and Click, and waits for a
 * result with Until or UntilText. Coin, Diamond and Flowers read the live session and config
 * state, so every assertion sees the values the last click left. Rebooting with the same account
 * and data folder checks that progress survives a new session, while booting with only the account
 * starts with no local save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameServer;
using ValsaNor;
using Xunit;

namespace Game.Tests
{
    /// <summary>Garden jobs (issue 6): flowers, coins, abilities, skills, packs, achievements, sign-in, lottery, tutorials, ads, payment, sync.</summary>
    public class GardenTests
    {
        /// <summary>
        /// Read live on every access, so a value captured into a local before a click can be
        /// compared with the one after it. Unseeded, BootPlayed leaves 100000 coins and 1000
        /// diamonds, as the sums in the tests show: 100408 after +408, and 995 after paying 5.
        /// </summary>
        static double Coin => Session.myUserData.coin;
        static double Diamond => Session.myUserData.diamond;
        /// <summary>
        /// Looked up through ConfigHelper on each access, so it follows whichever session was
        /// booted last.
        /// </summary>
        static FlowerManager Flowers => ConfigHelper.GetManager<FlowerManager>();

        /// <summary>
        /// Seeds the saved control list. An id starting with "Skill" becomes a bought Skill, and
        /// any other id becomes an Ability at Upgrade status; both take the given level. The list
        /// is saved whole in place of what the save held.
        /// </summary>
        static void Saved(SaveData s, params (string id, int level)[] items)
        {
            var list = new List<ControlSaveData>();
            foreach (var (id, level) in items)
                list.Add(new ControlSaveData(id, id.StartsWith("Skill") ? ControlSaveData.SkillType.Skill : ControlSaveData.SkillType.Ability)
                    { status = id.StartsWith("Skill") ? ControlSaveData.Status.Buy : ControlSaveData.Status.Upgrade, level = level });
            s.SaveSkillList(list);
        }

        /// <summary>
        /// Seeds the plant list with one entry per slot, each mapping that slot to flowerId. With
        /// no slots given, the saved list is empty.
        /// </summary>
        static void Plant(SaveData s, string flowerId, params int[] slots)
        {
            var plants = new DictList<int, string>();
            foreach (int slot in slots) plants.Add(slot, flowerId);
            s.SavePlantList(plants);
        }

        /// <summary>
        /// The full output goes into the failure message so a missing part can be seen against what
        /// the command actually returned.
        /// </summary>
        static void Has(string output, string part) => Assert.True(output.Contains(part), "no " + part + " in:\n" + output);

        /// <summary>
        /// Sums the owned counts of flower ids "1" to "8", passed as strings. It is used to show
        /// that a lottery prize added exactly one flower of any kind.
        /// </summary>
        static int OwnedFlowers()
        {
            int n = 0;
            for (int i = 1; i <= 8; i++) n += Flowers.GetOwnCount(i.ToString());
            return n;
        }

        /// <summary>
        /// Clicks the button, then waits up to 2 for the panel name to appear in the UI text. On
        /// timeout the whole tree is printed to show where the click led.
        /// </summary>
        static void Open(GameSession game, string panel, string button)
        {
            game.Run("click " + button);
            Assert.True(game.UntilText(panel, 2), game.Tree());
        }

        /// <summary>Upgrades the garden one level from its unlock alert in the control panel.</summary>
        static void UpgradeGarden(GameSession game)
        {
            // Uses the first ControlItem in the garden view, whose unlock the callers expect to
            // raise the garden level by one.
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            Open(game, "UnlockAlertPanel", "GardenView/listView/ControlItem/button");
            game.Run("click UnlockAlertPanel/unlockBtn");
        }

        /// <summary>
        /// Checks the whole round trip: the slot sprite, GetPlantFlowers and the saved XML must
        /// agree after planting, and both the sprite and PlantList must be empty again after
        /// retrieving.
        /// </summary>
        [Fact]
        public void J01_PlantingPutsTheFlowerInTheFirstFreeSlotAndTakingItBackEmptiesIt()
        {
            var game = GameSession.BootPlayed();
            Open(game, "FlowerManagePanel", "GardenPage/slot0");
            Open(game, "FlowerDetailPanel", "FlowerManagePanel/listView/container/FlowerItem");
            game.Run("click FlowerDetailPanel/flowerBtn");
            Has(game.Run("tree GameContainer/Garden/pageAnchor/GardenPage/slot0"), "flowerSpriteRenderer");
            Has(game.Run("tree MainCanvas/middle/FlowerDetailPanel"), "numberTxt \"x2\"");
            Assert.Equal("1", Flowers.GetPlantFlowers()[0]);
            Assert.Contains("PlantList value=\"1,0\"", SaveManager.mySaveData.GetSaveXml());
            game.Run("click FlowerDetailPanel/retrieveBtn");
            // Polled, because the sprite may take up to a second to go after the retrieve click.
            Assert.True(game.Until(() => !game.Run("tree GameContainer/Garden/pageAnchor/GardenPage/slot0").Contains("flowerSpriteRenderer"), 1));
            Assert.Contains("PlantList value=\"\"", SaveManager.mySaveData.GetSaveXml());
        }

        /// <summary>
        /// Flowers fill slots 0 to 2, which are all the slots open at the default level. So slot5
        /// only shows the unlock hint, and planting from FlowerItem#2 is refused with the count
        /// left at 3.
        /// </summary>
        [Fact]
        public void J01_LockedSlotAndAFullGardenAreRefused()
        {
            var game = GameSession.BootPlayed(setup: s => Plant(s, "1", 0, 1, 2));
            game.Run("click GardenPage/slot5");
            Assert.True(game.UntilText("Upgrade your garden to unlock this slot.", 1));
            Open(game, "FlowerDetailPanel", "GardenPage/slot0"); // a planted slot opens its flower
            Has(game.Run("tree MainCanvas/middle/FlowerDetailPanel"), "titleTxt \"Pink Rose\"");
            game.Run("click FlowerDetailPanel/closeBtn");
            Open(game, "FlowerDetailPanel", "FlowerManagePanel/listView/container/FlowerItem#2");
            game.Run("click FlowerDetailPanel/flowerBtn");
            Assert.True(game.UntilText("No free slot. Unlock more slots first.", 1));
            Assert.Equal(3, Flowers.GetPlantFlowers().Count);
        }

        /// <summary>
        /// FlowerItem#3 costs 100 coins, so 1000 - 100 = 900. FlowerItem#6 is paid from the default
        /// diamonds, so 1000 - 5 = 995.
        /// </summary>
        [Fact]
        public void J02_BuyingANewFlowerPaysItsPriceAndOwnsOne()
        {
            var game = GameSession.BootPlayed(coins: 1000);
            Open(game, "FlowerManagePanel", "GardenPage/slot0");
            Open(game, "FlowerDetailPanel", "FlowerManagePanel/listView/container/FlowerItem#3");
            Has(game.Run("tree MainCanvas/middle/FlowerDetailPanel"), "buyTxt \"100\"");
            game.Run("click FlowerDetailPanel/buyBtn");
            Assert.Equal(1, Flowers.GetOwnCount("3"));
            Assert.Equal(900, Coin);
            Assert.Equal("GrayImageMaterial", FlowerDetailPanel.instance.flowerIcon.material.name); // the unlock fades a copy of the grey look
            Has(game.Run("tree MainCanvas/middle/FlowerDetailPanel"), "numberTxt \"x1\"");
            game.Run("click FlowerDetailPanel/closeBtn");
            Open(game, "FlowerDetailPanel", "FlowerManagePanel/listView/container/FlowerItem#6"); // 5 diamonds
            game.Run("click FlowerDetailPanel/buyBtn");
            Assert.Equal(1, Flowers.GetOwnCount("6"));
            Assert.Equal(995, Diamond);
        }

        /// <summary>
        /// 50 coins are below the 100 price, so nothing is bought or paid. Accepting the alert
        /// closes the flower detail and opens the control panel on tab index 2.
        /// </summary>
        [Fact]
        public void J02_NotEnoughCoinsIsRefusedAndOffersTheMagicTab()
        {
            var game = GameSession.BootPlayed(coins: 50);
            Open(game, "FlowerManagePanel", "GardenPage/slot0");
            Open(game, "FlowerDetailPanel", "FlowerManagePanel/listView/container/FlowerItem#3");
            game.Run("click FlowerDetailPanel/buyBtn");
            Assert.True(game.UntilText("Not enough coins.", 2));
            Assert.Equal(0, Flowers.GetOwnCount("3"));
            Assert.Equal(50, Coin);
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.UntilText("ControlPanel", 2));
            Assert.Equal(2, ControlPanel.instance.navTab.navTabIndex);
            Has(game.Run("find FlowerDetailPanel"), "nothing found");
        }

        /// <summary>
        /// Trace: 40 coins x 1 visitor x 10 s = 400, and 2 % of 400 adds 8, so 408 lands on top of
        /// the default 100000. The tick also stores a fresh quit time, which the last assertion
        /// checks to within 5 s.
        /// </summary>
        [Fact]
        public void J03_IncomeTickPaysTenSecondsOfVisitorsWithAPlusN()
        {
            // Garden level 40: 1 visitor/s x 40 coins, flower "1" planted adds 2 %: 10 s give 408.
            var game = GameSession.BootPlayed(setup: s => { s.SaveQuitTime(DateTime.Now.AddSeconds(-20)); Plant(s, "1", 0); });
            Assert.True(game.UntilText("+408", 5), game.Tree());
            Assert.Equal(100408, Coin);
            Assert.True((DateTime.Now - SaveManager.mySaveData.LoadQuitTime()).TotalSeconds < 5);
        }

        /// <summary>
        /// The payout is already in the balance while the panel is open, 100000 + 144000 = 244000,
        /// and confirm only closes the panel. Because the absence passed the cap, the panel also
        /// shows the limit message.
        /// </summary>
        [Fact]
        public void J04_OfflineCoinsAreHalfTheIncomeOfTheAbsenceCappedAtTwoHours()
        {
            // 3 h away, capped to 7200 s: 7200 x 40 / 2 = 144000.
            var game = GameSession.BootPlayed(setup: s => s.SaveQuitTime(DateTime.Now.AddHours(-3)));
            Assert.True(game.UntilText("OfflineCoinPanel", 5), game.Tree());
            string panel = game.Run("tree MainCanvas/top/OfflineCoinPanel");
            Has(panel, "priceTxt \"144K\"");
            Has(panel, "Offline earnings reached the limit.");
            Assert.Equal(244000, Coin);
            game.Run("click OfflineCoinPanel/confirmBtn");
            Has(game.Run("find OfflineCoinPanel"), "nothing found");
        }

        /// <summary>
        /// Waits up to 13 for gold to appear over the planted flower. At level 40 the formula gives
        /// 40 x 2 + 5 = 85, paid once and shown as "+85", and the gold then goes away.
        /// </summary>
        [Fact]
        public void J05_TappingFlowerGoldPaysTheLevelFormula()
        {
            var game = GameSession.BootPlayed(setup: s => Plant(s, "1", 0));
            Assert.True(game.UntilText("FlowerGold", 13));
            double before = Coin;
            game.Run("click GardenPage/slot0/$FlowerAnchor/Flower/goldAnchor/FlowerGold");
            Assert.Equal(before + 85, Coin); // flower_coin = l*2+5
            Assert.True(game.UntilText("+85", 1));
            Assert.True(game.Until(() => game.Run("find FlowerGold").Contains("nothing found"), 2));
        }

        /// <summary>
        /// ResetCD fixes the minigame time before the star is caught, so the expected value is that
        /// time minus exactly 30 s.
        /// </summary>
        [Fact]
        public void J06_CatchingAGardenStarMovesTheMinigameTimeBack()
        {
            var game = GameSession.BootPlayed(setup: s => s.SaveAdsPlayTime()); // no ad chest over the slots
            EnterMinigameButton.ResetCD();
            DateTime last = EnterMinigameButton.GetLastPlayMiniGameTime();
            Assert.True(game.UntilText("GardenStar", 41));
            // The first word of the first find line is the star's path, used as the click target
            // because the star's place in the tree is not known beforehand.
            string star = game.Run("find GardenStar").Split('\n')[0].Split(' ')[0];
            Has(Click(game, star), "sound StarClip");
            Assert.Equal(last.AddSeconds(-30), EnterMinigameButton.GetLastPlayMiniGameTime());
            Assert.True(game.Until(() => game.Run("find GardenStar").Contains("nothing found"), 2));
        }

        /// <summary>
        /// Clears the host event log before clicking, so the returned lines hold only events raised
        /// by this click, such as the sound it played.
        /// </summary>
        static string Click(GameSession game, string path)
        {
            game.Host.Events.Clear();
            game.Run("click " + path);
            return string.Join("\n", game.Host.Events);
        }

        /// <summary>
        /// The rainbow object is present right after boot without waiting, while a bee may take up
        /// to 31 to reach the flower planted in slot 0.
        /// </summary>
        [Fact]
        public void J07_UnlockedElvesVisitPlantedFlowersAndTheRainbowShows()
        {
            var game = GameSession.BootPlayed(setup: s => { Saved(s, ("Ability1", 40), ("Ability2", 1), ("Ability8", 1)); Plant(s, "1", 0); });
            Has(game.Run("find rainbow"), "GameContainer/Garden/rainbow");
            Assert.True(game.UntilText("Bee", 31));
            Has(game.Run("find Bee"), "elfAnchor/Bee");
        }

        /// <summary>
        /// At level 7 the visit button is absent. One upgrade costs 35, leaving 1000 - 35 = 965,
        /// and level 8 adds the button. The flower bed takes the unlocked slots from 3 to 6. The
        /// big tree shows its price of 4 and takes 10 - 4 = 6 diamonds.
        /// </summary>
        [Fact]
        public void J08_UpgradingTheGardenOpensFeaturesSlotsAndEarlyUnlock()
        {
            var game = GameSession.BootPlayed(gardenLevel: 7, coins: 1000, diamonds: 10);
            Has(game.Run("find VisitButton"), "nothing found");
            UpgradeGarden(game); // upgrade price 5 + 6 x 5 = 35
            Assert.True(game.UntilText("Lv.8", 1));
            Assert.Equal(965, Coin);
            Has(game.Run("find VisitButton"), "VisitButton");
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            Open(game, "UnlockAlertPanel", "GardenView/listView/ControlItem#3/button"); // Flower Bed I: 30 coins, 3 slots
            game.Run("click UnlockAlertPanel/unlockBtn");
            Assert.Equal(6, Garden.instance.GetUnlockedSlotNumber());
            game.Run("click UnlockAlertPanel/closeBtn");
            Open(game, "UnlockAlertPanel", "GardenView/listView/ControlItem#6/button"); // Big Tree, level 10: 2 + 2 x 1 diamonds
            Has(game.Run("tree MainCanvas/middle/UnlockAlertPanel"), "unlockRightTxt \"4)\"");
            game.Run("click UnlockAlertPanel/unlockBtn");
            Assert.Equal(6, Diamond);
            Has(game.Run("find bigTree"), "GameContainer/Garden/bigTree");
        }

        /// <summary>
        /// Ability1 at level 10 gives 60 visitors, and Skill1 doubles them to 120 for about a
        /// minute. SkillItem#2 pays 300 x 10 = 3000 coins at once and SkillItem#4 pays 5 diamonds.
        /// A second tap on SkillItem#2 during its cooldown pays nothing.
        /// </summary>
        [Fact]
        public void J09_SkillsBoostVisitorsForAMinuteOrGiveCoinsAndDiamondsAtOnce()
        {
            var game = GameSession.BootPlayed(gardenLevel: 10, setup: s => Saved(s, ("Ability1", 10), ("Skill1", 1), ("Skill2", 1), ("Skill4", 1)));
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            Has(game.Run("tree MainCanvas/middle/ControlPanel/personBtn"), "personTxt \"60\"");
            game.Run("click GardenView/skillView/SkillItem");
            Has(game.Run("tree MainCanvas/middle/ControlPanel/personBtn"), "personTxt \"120\"");
            Assert.Matches("label \"00:[345]\\d\"", // about a minute left (here game time runs ahead of the clock)
                 game.Run("tree MainCanvas/middle/ControlPanel/viewStack/GardenView/skillView/SkillItem"));
            double coin = Coin, diamond = Diamond;
            game.Run("click GardenView/skillView/SkillItem#2"); // 300 visitors x 10 coins
            Assert.Equal(coin + 3000, Coin);
            Has(game.Run("tree MainCanvas/middle/ChestAwardPanel"), "awardTxt \"x3K\"");
            game.Run("click ChestAwardPanel/confirmBtn");
            game.Run("click GardenView/skillView/SkillItem#4");
            Assert.Equal(diamond + 5, Diamond);
            Has(game.Run("tree MainCanvas/middle/ChestAwardPanel"), "awardTxt \"x5\"");
            game.Run("click GardenView/skillView/SkillItem#2"); // still cooling down: nothing
            Assert.Equal(coin + 3000, Coin);
        }

        /// <summary>
        /// Trace: used at end - 180 s, the effect runs to end - 120 s and the cooldown runs to end,
        /// 20 s after boot. The mask must show while cooling down and be gone, with the person icon
        /// back, once that time has passed.
        /// </summary>
        [Fact]
        public void J09_WhenTheCooldownEndsTheMaskHidesAndTheIconReturns()
        {
            // Skill1 (60 s effect, 120 s cooldown) used 160 s ago: its cooldown ends 20 s from now.
            DateTime end = DateTime.Now.AddSeconds(20);
            var game = GameSession.BootPlayed(gardenLevel: 10, setup: s => s.SaveSkillList(new List<ControlSaveData>
            {
                new ControlSaveData("Ability1", ControlSaveData.SkillType.Ability) { status = ControlSaveData.Status.Upgrade, level = 10 },
                new ControlSaveData("Skill1", ControlSaveData.SkillType.BigSkill) { status = ControlSaveData.Status.Buy, level = 1, useTime = end.AddSeconds(-180) },
            }));
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            const string item = "tree MainCanvas/middle/ControlPanel/viewStack/GardenView/skillView/SkillItem";
            // Gives the panel a second to draw its items before the mask is looked for.
            game.Wait(1);
            Has(game.Run(item), "maskImg");
            // Uses a limit of 200, well past the 20 s left, then waits one more second so the item
            // has refreshed before it is read.
            Assert.True(game.Until(() => DateTime.Now > end.AddSeconds(1), 200));
            game.Wait(1);
            string tree = game.Run(item);
            Assert.DoesNotContain("maskImg", tree);
            Has(tree, "icon [sprite SkillPerson]");
        }

        /// <summary>
        /// The numbers fit c = 10. The coin bag costs 5 of the 10 diamonds and pays 10 x 600 =
        /// 6000, so 1000 + 6000 = 7000. The ad pays 10 x 300 = 3000, making 10000. The trade then
        /// takes 500 coins, leaving 9500, and adds 5 diamonds back to 10.
        /// </summary>
        [Fact]
        public void J10_PacksForDiamondsCoinsAndAnAdGiveTheirContents()
        {
            var game = GameSession.BootPlayed(gardenLevel: 10, coins: 1000, diamonds: 10);
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            game.Run("click ControlPanel/navTab/tabContainer/Tab2");
            Open(game, "UnlockAlertPanel", "MagicView/listView/ControlItem#3/button"); // Coin Bag: 5 diamonds, c*600
            game.Run("click UnlockAlertPanel/unlockBtn");
            Assert.Equal(5, Diamond);
            Assert.Equal(7000, Coin);
            Has(game.Run("tree MainCanvas/middle/ChestAwardPanel"), "awardTxt \"x6K\"");
            game.Run("click ChestAwardPanel/confirmBtn");
            game.Run("click MagicView/listView/ControlItem#4/button"); // Free Coins: an ad, c*300
            // Polled, because the ad reward arrives after the click returns.
            Assert.True(game.Until(() => Coin == 10000, 1));
            game.Run("click ChestAwardPanel/confirmBtn");
            game.Run("click ControlPanel/navTab/tabContainer/Tab3");
            Open(game, "UnlockAlertPanel", "StoreView/listView/ControlItem/button"); // Diamond Trade: 500 coins, 5 diamonds
            game.Run("click UnlockAlertPanel/unlockBtn");
            Assert.Equal(9500, Coin);
            Assert.Equal(10, Diamond);
        }

        /// <summary>
        /// Two sources are seeded. The big tree adds 20 % of the 40 base coins, +8, and is the only
        /// item in the coin breakdown. The visitor breakdown shows a base of 60 with the rainbow as
        /// its source.
        /// </summary>
        [Fact]
        public void J11_IncomeBreakdownShowsBaseBonusAndSources()
        {
            // Rainbow level 1: visitors +20 %; Big Tree level 1: coins per visitor +20 %.
            var game = GameSession.BootPlayed(setup: s => Saved(s, ("Ability1", 40), ("Ability2", 1), ("Ability3", 1)));
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            Open(game, "GardenStatePanel", "ControlPanel/coinPersonBtn");
            Assert.True(game.Until(() => game.Run("tree MainCanvas/middle/GardenStatePanel").Contains("[sprite Tree]"), 2));
            string panel = game.Run("tree MainCanvas/middle/GardenStatePanel");
            Has(panel, "leftLabel \"Base: 40\"");
            Has(panel, "rightLabel \"+8\"");
            Has(panel, "GardenStateItem [sprite Tree]");
            Assert.True(!panel.Contains("GardenStateItem#2"), panel);
            game.Run("click GardenStatePanel/closeBtn");
            Open(game, "GardenStatePanel", "ControlPanel/personBtn");
            Assert.True(game.Until(() => game.Run("tree MainCanvas/middle/GardenStatePanel").Contains("[sprite Rainbow]"), 2));
            panel = game.Run("tree MainCanvas/middle/GardenStatePanel");
            Has(panel, "leftLabel \"Base: 60\"");
            Has(panel, "[sprite Rainbow]");
        }

        /// <summary>
        /// At level 10 the first gardener tier is reached, so its button is enabled. Claiming it
        /// adds 5 diamonds and 100 coins to the defaults, giving 1005 and 100100, and stores "11"
        /// as got. The row then moves to the next tier, with its button disabled.
        /// </summary>
        [Fact]
        public void J40_ReachedAchievementIsClaimedOnceAndTheNextTierFollows()
        {
            var game = GameSession.BootPlayed(gardenLevel: 10);
            Open(game, "AchivementPanel", "MainPanel/rightTopContainer/achieveBtn");
            string row = game.Run("tree MainCanvas/middle/AchivementPanel/listView/AchieveItem");
            Has(row, "title \"Gardener I\"");
            Has(row, "button [button]");
            game.Run("click AchivementPanel/listView/AchieveItem/button");
            Assert.Equal(1005, Diamond);
            Assert.Equal(100100, Coin);
            Assert.Contains("11", SaveManager.mySaveData.LoadAchieveGot());
            row = game.Run("tree MainCanvas/middle/AchivementPanel/listView/AchieveItem");
            Has(row, "title \"Gardener II\"");
            Has(row, "button [button, disabled]");
        }

        /// <summary>
        /// A sign time of yesterday opens the panel. Day one pays 100 coins and stores index 1 and
        /// today's date. Rewinding the time and rebooting on the same data folder shows day one
        /// ticked, and the next claim pays 5 diamonds.
        /// </summary>
        [Fact]
        public void J41_SignInGivesTheDayRewardAndTheNextDayTheNext()
        {
            var game = GameSession.BootPlayed(setup: s => s.SaveSignTime(DateTime.Now.AddDays(-1)));
            Assert.True(game.UntilText("SignInPanel", 2));
            game.Run("click SignInPanel/getBtn");
            Assert.Equal(100100, Coin);
            game.Run("click SignInPanel/confirmBtn");
            Assert.Equal(1, SaveManager.mySaveData.LoadSignIndex());
            Assert.Equal(DateTime.Now.Date, SaveManager.mySaveData.LoadSignTime().Date);
            // Moves the stored sign time back a day so the next boot treats today as a new sign-in
            // day.
            SaveManager.mySaveData.SaveSignTime(DateTime.Now.AddDays(-1));
            game = GameSession.Boot(game.Account, game.DataDir);
            Assert.True(game.UntilText("SignInPanel", 2));
            Has(game.Run("tree MainCanvas/top/SignInPanel/container/SignInItem"), "tick");
            game.Run("click SignInPanel/getBtn");
            Assert.Equal(1005, Diamond);
        }

        /// <summary>
        /// The sign time is written under en-GB and read under en-US, whose day and month orders
        /// differ. After the reboot the panel must stay shut and the loaded date must still be
        /// today.
        /// </summary>
        [Fact]
        public void J41_SignInTimeIsReadBackAfterTheDeviceCultureChanges()
        {
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-GB");
                var game = GameSession.BootPlayed(setup: s => s.SaveSignTime(DateTime.Now.AddDays(-1)));
                Assert.True(game.UntilText("SignInPanel", 2));
                game.Run("click SignInPanel/getBtn");
                game.Run("click SignInPanel/confirmBtn");
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                game = GameSession.Boot(game.Account, game.DataDir);
                game.Wait(2);
                Assert.DoesNotContain("SignInPanel", game.Tree());
                Assert.Equal(DateTime.Now.Date, SaveManager.mySaveData.LoadSignTime().Date);
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave the changed culture in
                // place for later tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Sign index 4 makes the day reward the lottery. Each kind must change only its own
        /// balance: coins by 40 x 10 + 50 = 450 up to 40 x 20 + 100 = 900 at level 40, diamonds by
        /// exactly 3, and flowers or dresses by exactly one.
        /// </summary>
        [Fact]
        public void J42_LotteryGrantsTheDrawnPrizeOfEachKind()
        {
            // The seed decides the first draw: 2 coins, 5 diamonds, 7 a flower, 0 clothes.
            foreach (var (seed, kind) in new[] { (2, "coin"), (5, "diamond"), (7, "flower"), (0, "clothes") })
            {
                var game = GameSession.BootPlayed(setup: s => { s.SaveSignTime(DateTime.Now.AddDays(-1)); s.SaveSignIndex(4); });
                Assert.True(game.UntilText("SignInPanel", 2));
                double coin = Coin, diamond = Diamond;
                int dresses = SaveManager.mySaveData.LoadPossessedDresses().Count, flowers = OwnedFlowers();
                // Seeded right before the click so the draw it makes is the one the seed fixes.
                UnityEngine.Random.InitState(seed);
                game.Run("click SignInPanel/getBtn");
                Assert.True(game.UntilText("LotteryPanel", 1));
                game.Run("click LotteryPanel/lotteryBoxAnchorLeft/LotteryBox/button");
                string tip = game.Run("tree MainCanvas/top/LotteryPanel/tipTxt");
                Has(tip, "You got:");
                if (kind == "coin") Assert.InRange(Coin - coin, 450, 900); // l*10+50 .. l*20+100
                else Assert.Equal(coin, Coin);
                if (kind == "diamond") Assert.Equal(diamond + 3, Diamond);
                else Assert.Equal(diamond, Diamond);
                if (kind == "flower") Assert.Equal(flowers + 1, OwnedFlowers());
                if (kind == "clothes") Assert.Equal(dresses + 1, SaveManager.mySaveData.LoadPossessedDresses().Count);
                var won = (Coin, Diamond, OwnedFlowers(), SaveManager.mySaveData.LoadPossessedDresses().Count);
                // Compares all four totals as one tuple so any change from the second tap fails
                // the test.
                game.Run("click LotteryPanel/lotteryBoxAnchorLeft/LotteryBox/button"); // tapping the won box again gives nothing more
                Assert.Equal(won, (Coin, Diamond, OwnedFlowers(), SaveManager.mySaveData.LoadPossessedDresses().Count));
            }
        }
            /// <summary>
            /// Asks the server API for the user's save and returns the value under key "l", or null
            /// while no save has been uploaded. The tests poll it both for null and for text in the
            /// XML.
            /// </summary>
            static string ServerSave(long uid)
        {
            foreach (var kv in GameServerHost.Api.Handle("/user/load", new Dictionary<string, string> { ["u"] = uid.ToString() }))
                if (kv.Key == "l") return (string)kv.Value;
            return null;
        }

        [Fact]
        public void J56_SyncSavesEveryMinuteAndANewerServerSaveIsOfferedForRestore()
        {
            var game = GameSession.BootPlayed();
            long uid = Session.myUserId;
            // Polled for up to 90 because the first upload happens only a minute after sync
            // starts.
            Assert.True(game.Until(() => ServerSave(uid) != null, 90)); // the first save a minute after sync starts
            Has(ServerSave(uid), "Level=\"40\"");
            // Booted without the data folder, so the new session has no local save while the
            // server holds the level 40 one.
            game = GameSession.Boot(game.Account); // a new device of the same account, at level 0
            Assert.True(game.UntilText("A level 40 garden is saved on the server. Restore it?", 5), game.Tree());
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.UntilText("Lv.40", 30), game.Tree());
        }

        /// <summary>
        /// Declining keeps the local save at version 1 and uploads it. Within 20 the server save
        /// carries version 1 and no longer holds level 40, and the local garden stays at level 0.
        /// </summary>
        [Fact]
        public void J56_DecliningTheRestoreUploadsTheLocalSaveOverTheServerOne()
        {
            var game = GameSession.BootPlayed();
            long uid = Session.myUserId;
            Assert.True(game.Until(() => ServerSave(uid) != null, 90));
            game = GameSession.Boot(game.Account);
            Assert.True(game.UntilText("Restore it?", 5));
            game.Run("click AlertPanel/noBtn");
            Assert.Equal(1, SaveManager.mySaveData.LoadVersion());
            Assert.True(game.Until(() => ServerSave(uid).Contains("<Version value=\"1\""), 20));
            Assert.True(!ServerSave(uid).Contains("Level=\"40\""));
            Has(game.Run("find levelTxt"), "Lv.0");
        }

        /// <summary>
        /// Waits up to 60 for the panel to appear, then clicks the given child. The long limit
        /// covers steps that are slow to show.
        /// </summary>
        static void Step(GameSession game, string panel, string button = "button")
        {
            Assert.True(game.UntilText(panel, 60), panel + " missing:\n" + game.Tree());
            game.Run("click " + panel + "/" + button);
        }

        /// <summary>
        /// Runs the first-start tutorial from a fresh boot, clicking a tool only if that tool shows
        /// in the pot panel. After the reboot the remaining steps must end at garden level 1 and
        /// TutorialIndexA 15, with flower "1" planted first, skill "1" at level 1 and no Tuto panel
        /// left.
        /// </summary>
        [Fact]
        public void J57_FirstRunTutorialLeadsFromTheAvatarToTheFirstUnlocks()
        {
            var game = GameSession.Boot();
            Step(game, "TutoChooseCharactersPanel", "panel/confirm");
            Assert.True(game.UntilText("NicknamePanel", 5));
            // The nickname is "T" plus ten characters of the account from index 5, so the account
            // must be at least 15 characters long.
            game.Run("type NicknamePanel/inputField T" + game.Account.Substring(5, 10));
            Step(game, "NicknamePanel", "confirmBtn");
            Step(game, "TutoPlayGamePanel");
            Step(game, "TutoStartMiniGamePanel");
            Assert.True(game.UntilText("TutoChoosePotPanel", 10));
            foreach (string tool in new[] { "fertilizer/manureButton", "watercan/potButton", "shovel/shovelButton" })
                if (game.Run("tree MainCanvas/middle/TutoChoosePotPanel").Contains(tool.Split('/')[0])) game.Run("click TutoChoosePotPanel/" + tool);
            Step(game, "TutoGetRewardPanel");
            Assert.True(game.UntilText("TutoChooseSlotPanel", 5));
            game = GameSession.Boot(game.Account, game.DataDir); // a new session goes on from the step after the reward
            foreach (string panel in new[] { "TutoChooseSlotPanel", "TutoChooseFlowerPanel", "TutoPinkFlowerPanel", "TutoClosePanel",
                "TutoChooseControlPanel", "TutoChooseUnlockPanel", "TutoUnlockPanel", "TutoChooseSecondUnlockPanel", "TutoUnlockPanel", "TutoCoinDiamondPanel" })
                Step(game, panel);
            Assert.True(game.UntilText("Lv.1", 1));
            Assert.Equal(15, SaveManager.mySaveData.LoadTutorial(SaveKey.TutorialIndexA));
            Assert.Equal("1", Flowers.GetPlantFlowers()[0]);
            Assert.Equal(1, ConfigHelper.GetManager<SkillManager>().GetData("1").GetLevel());
            Assert.Contains("nothing found", game.Run("find Tuto"));
        }

        /// <summary>
        /// TutorialIndexA 11 still needs the choose-unlock step, while 12 starts at the first
        /// unlock. The empty skill list means the control panel starts from no saved items. Both
        /// paths must reach level 1 and index 15.
        /// </summary>
        [Fact]
        public void J57_ANewSessionAtTheUnlockStepsBuildsTheControlPanelAndGoesOn()
        {
            foreach (int index in new[] { 11, 12 }) // the choose-unlock prompt, then the first unlock prompt, was closed
            {
                var game = GameSession.BootPlayed(gardenLevel: 0, setup: s => { s.SaveTutorial(SaveKey.TutorialIndexA, index); s.SaveSkillList(new List<ControlSaveData>()); });
                if (index == 11) Step(game, "TutoChooseUnlockPanel");
                foreach (string panel in new[] { "TutoUnlockPanel", "TutoChooseSecondUnlockPanel", "TutoUnlockPanel", "TutoCoinDiamondPanel" })
                    Step(game, panel);
                Assert.True(game.UntilText("Lv.1", 1));
                Assert.Equal(15, SaveManager.mySaveData.LoadTutorial(SaveKey.TutorialIndexA));
            }
        }

        /// <summary>
        /// Starts at fashion show index 3 with a level 20 garden. One upgrade brings the share
        /// step, and clicking it must open the dress room and then its tutorial panel.
        /// </summary>
        [Fact]
        public void J57_DressShowTutorialResumedAtTheShareStepOpensTheDressRoom()
        {
            var game = GameSession.BootPlayed(gardenLevel: 20, setup: s => s.SaveTutorial(SaveKey.FashionShowTutorialIndex, 3));
            UpgradeGarden(game);
            Step(game, "TutoDressSharePanel");
            Assert.True(game.UntilText("DressRoomPanel", 2), game.Tree());
            Assert.True(game.UntilText("TutoDressRoomPanel", 2), game.Tree());
        }

        /// <summary>
        /// From level 7 with TutorialIndexC at 0, upgrading to 8 shows the visit tutorial with
        /// price 80. Its button stores index 2, CheckFinished turns true and the panel closes.
        /// </summary>
        [Fact]
        public void J57_ReachingLevel8StartsTheVisitTutorialOnce()
        {
            var game = GameSession.BootPlayed(gardenLevel: 7, setup: s => s.SaveTutorial(SaveKey.TutorialIndexC, 0));
            UpgradeGarden(game);
            Assert.True(game.UntilText("TutoVisitFriendPanel", 1));
            Has(game.Run("tree MainCanvas/middle/TutoVisitFriendPanel"), "priceTxt \"80\"");
            game.Run("click TutoVisitFriendPanel/button");
            Assert.Equal(2, SaveManager.mySaveData.LoadTutorial(SaveKey.TutorialIndexC));
            Assert.True(TutoVisitFriendPanel.CheckFinished());
            Assert.Contains("nothing found", game.Run("find TutoVisitFriendPanel"));
        }

        /// <summary>
        /// Unlike the star test, no ad time is seeded here, so a chest appears within 6. Accepting
        /// the ad opens the lottery, records the ad time as now and removes the chest from the
        /// garden page.
        /// </summary>
        [Fact]
        public void J58_WatchingTheChestAdOpensTheLottery()
        {
            var game = GameSession.BootPlayed();
            Assert.True(game.UntilText("GardenChest", 6));
            // Clicks the first path that find returns, since the chest's place is not known before
            // it appears.
            game.Run("click " + game.Run("find GardenChest").Split('\n')[0].Split(' ')[0]);
            Assert.True(game.UntilText("Watch an ad to open the chest?", 1));
            game.Run("click AlertPanel/yesBtn");
            Assert.True(game.UntilText("LotteryPanel", 1));
            Assert.True((DateTime.Now - SaveManager.mySaveData.LoadAdsPlayTime()).TotalSeconds < 5);
            Assert.True(game.Until(() => !game.Run("find GardenChest").Contains("GardenPage"), 1));
        }

        /// <summary>
        /// The real-money pack fails to pay and leaves 10 diamonds. A reward put on the server is
        /// then paid by the periodic pay check: 10 + 60 = 70, with "x60" shown.
        /// </summary>
        [Fact]
        public void J59_RealMoneyPurchaseStaysUnpaidAndAServerRewardIsDeliveredOnce()
        {
            var game = GameSession.BootPlayed(gardenLevel: 10, diamonds: 10);
            Open(game, "ControlPanel", "MainPanel/leftTopContainer/statusLayout/manageBtn");
            game.Run("click ControlPanel/navTab/tabContainer/Tab3");
            Open(game, "UnlockAlertPanel", "StoreView/listView/ControlItem#3/button"); // Diamond Pouch, 6 CNY: 60 diamonds
            game.Run("click UnlockAlertPanel/unlockBtn");
            Assert.True(game.UntilText("Purchase failed.", 1));
            Assert.Equal(10, Diamond);
            game.Run("click AlertPanel/yesBtn");
            // Puts a reward straight on the server for this user, without any purchase.
            GameServerHost.Api.Handle("/test/put_reward", new Dictionary<string, string> { ["uid"] = Session.myUserId.ToString(), ["reward"] = "pack,5" });
            Assert.True(game.Until(() => Diamond == 70, 60)); // the pay check 30 s after sync starts
            Has(game.Run("tree MainCanvas/middle/ChestAwardPanel"), "awardTxt \"x60\"");
            // An empty reply shows the server has no reward left for this user after the one
            // delivery.
            Assert.Empty(GameServerHost.Api.Handle("/pay/get_reward", new Dictionary<string, string> { ["user_id"] = Session.myUserId.ToString() }));
        }
    }
}
