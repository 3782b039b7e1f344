using Xunit;

namespace Game.Tests
{
    public class SettingTests
    {
        [Fact]
        public void Scratch()
        {
            if (System.IO.Directory.Exists("/tmp/h11/played")) System.IO.Directory.Delete("/tmp/h11/played", true);
            var game = GameSession.BootPlayed(dataDir: "/tmp/h11/played");
            game.Wait(2);
            System.IO.File.WriteAllText("/tmp/h11/played.tree", game.Tree());
        }
    }
}
