/*
 * Writes a coin count through the save data, resets the session statics and the headless engine,
 * and checks that the same count loads back from a fresh data directory.
 */
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        [Fact]
        public void SaveDataIsWrittenAndReadBackThroughPlayerPrefs()
        {
            System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", GameSession.NewDataDir());
            GameSession.ResetStatics();
            UnityEngine.Headless.Engine.Reset();
            SaveManager.mySaveData.SaveCoin(1234);
            GameSession.ResetStatics();
            UnityEngine.Headless.Engine.Reset();
            Assert.Equal(1234, SaveManager.mySaveData.LoadCoin());
        }
    }
}
