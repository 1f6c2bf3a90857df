using System.IO;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        /// <summary>The boot scene waits for the connection probe and Swrve, then loads the main menu.</summary>
        [Fact]
        public void BootReachesTheMainMenuAndSavesCoins()
        {
            using (GameSession game = new GameSession())
            {
                Assert.Equal("Loading", SceneManager.GetActiveScene().name);
                game.Run("skiptut", "wait 10", "addCoins 250");

                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                Assert.Contains("Swrve event: general.sessionStart", game.Log);
                Assert.Equal(250, GameData.Instance.getCoins());
                Assert.Contains("TopBar/Coins: 250", game.Screen);
                Assert.True(File.Exists(Path.Combine(game.SaveFolder, "data.sav")));
            }
        }

        /// <summary>A new profile plays the intro, then asks for the tutorial mission in the Game scene.</summary>
        [Fact]
        public void NewProfileStartsTheIntro()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("wait 20");
                Assert.Contains("tutorial.startTutorial", game.Log);
            }
        }
    }
}
