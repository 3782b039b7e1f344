// Test helper: a device whose save (written through the game's own SaveData API) is past the tutorials.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ValsaNor;

namespace Game.Tests
{
    public sealed partial class GameSession
    {
        static readonly string[] tutorialKeys =
        {
            SaveKey.TutorialIndexA, SaveKey.TutorialIndexB, SaveKey.TutorialIndexC, SaveKey.TutorialIndexD, SaveKey.TutorialIndexE,
            SaveKey.FashionShowTutorialIndex, SaveKey.TutorialIndexPlazaRoom, SaveKey.ChangeMouseTutorial, SaveKey.FindMissingMinigameTutorialIndex
        };

        /// <summary>
        /// Boots into the garden of a played game: every tutorial done, the first default avatar and a nickname, the
        /// garden (ability "1") at gardenLevel, coins, diamonds, flowers 1 x3 and 2 x2 owned, today's sign-in done.
        /// setup (optional) may write more to SaveManager.mySaveData before the boot.
        /// </summary>
        public static GameSession BootPlayed(int gardenLevel = 40, double coins = 100000, double diamonds = 1000, string account = null,
            System.Action<SaveData> setup = null, string dataDir = null)
        {
            StartServer();
            dataDir = PreparePlayed(gardenLevel, coins, diamonds, setup, dataDir);
            return Boot(account, dataDir);
        }

        /// <summary>Writes that save on a device (data folder) without booting; returns the folder.</summary>
        public static string PreparePlayed(int gardenLevel = 40, double coins = 100000, double diamonds = 1000,
            System.Action<SaveData> setup = null, string dataDir = null)
        {
            dataDir = dataDir ?? NewDataDir();
            System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
            ResetStatics();
            UnityEngine.Headless.Engine.Reset();
            SaveData save = SaveManager.mySaveData;
            foreach (string key in tutorialKeys) save.SaveTutorial(key, 100);
            save.SaveAvatarData(DefaultAvatar());
            save.SaveNick("Tester");
            var garden = new ControlSaveData("Ability1", ControlSaveData.SkillType.Ability) { status = ControlSaveData.Status.Upgrade, level = gardenLevel };
            save.SaveSkillList(new List<ControlSaveData> { garden });
            save.SaveCoin(coins);
            save.SaveDiamond(diamonds);
            var flowers = new DictList<string, int>();
            flowers.Add("1", 3);
            flowers.Add("2", 2);
            save.SaveFlowerList(flowers);
            save.SaveSignTime(System.DateTime.Now);
            setup?.Invoke(save);
            return dataDir;
        }

        /// <summary>The first default avatar of dressroom_config, as the game's DressManager builds it.</summary>
        static AvatarData DefaultAvatar()
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(System.AppContext.BaseDirectory, "Resources", "Bundles", "Android", "xml", "config", "dressroom_config.xml"));
            var dress = new DressManager();
            dress.InitByXML<DressData>(doc);
            return dress.GetDefaultAvatar(0);
        }
    }
}
