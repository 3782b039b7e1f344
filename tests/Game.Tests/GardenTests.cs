using System;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Garden jobs (issue 6): flowers, coins, abilities, skills, packs, achievements, sign-in, lottery, tutorials, ads, payment, sync.</summary>
    public class GardenTests
    {
        [Fact]
        public void PlayedGameLandsInTheGardenAtItsLevel()
        {
            var game = GameSession.BootPlayed(gardenLevel: 40);
            Assert.True(game.UntilText("Lv.40", 5), game.Tree());
        }
    }
}
