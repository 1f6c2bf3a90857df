using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main menu's smaller first-commit widgets at their work on the objects the MainMenu
    /// builder puts them on: the fader, the galaxy grid's merged mesh, the mini leaderboard passing
    /// swipes to the map, the pioneer menu's planet helper, info bar, bestiary and its animated
    /// model, and the credits' auto-scroll.
    /// </summary>
    public class MenuWidgetTests
    {
        private static bool shown(string path)
        {
            return GameObject.Find(path) != null;
        }

        /// <summary>A player with a league (the mini leaderboard shows only then), on level 2 of the map.</summary>
        [Fact]
        public void MenuWidgetsDoTheirWorkWhereTheyAreShown()
        {
            using (GameSession game = new GameSession().Run("wait 10", "tap SkipIntroButton", "wait 1", "tap SkipIntroButton", "wait 3", "skiptut", "unLvl 1", "wait 3"))
            {
                Assert.Equal(0f, GameObject.Find("ScreenFader").GetComponent<Image>().color.a);
                Transform grid = GameObject.Find("GalaxyGrid").transform;
                Assert.Equal(12, grid.Find("Combined mesh").GetComponent<MeshFilter>().sharedMesh.vertices.Length);
                Assert.False(grid.Find("Line1").GetComponent<MeshRenderer>().enabled);

                Assert.Equal(1, GalaxyManager.Instance.GetCurrentPlanetIndex());
                game.Run("drag LeaderboardsMiniPanel 300 0 0.1");
                Assert.Equal(0, GalaxyManager.Instance.GetCurrentPlanetIndex());

                game.Run("tap ProfileSectionButton", "wait 1", "tap OpenBestiary", "wait 1", "tap ENEMY_DESERT_TANK");
                Assert.True(shown("PlanetHelper"));
                Assert.True(shown("InfoBar/LevelInfo"));
                Assert.Equal(Color.gray, GameObject.Find("ENEMY_DESERT_TANK").GetComponent<Image>().color);
                Assert.NotNull(GameObject.Find("EnemyImage").GetComponent<RawImage>().texture);
                game.Run("wait 4.5");
                Assert.True(shown("InfoBar/CoinsInfo"));
                Assert.False(shown("InfoBar/LevelInfo"));
                Assert.True(GameObject.Find("EnemyModel").GetComponent<Animation>().IsPlaying("Run"));

                game.Run("tap CloseButton", "wait 2");
                Assert.False(shown("PlanetHelper"));
                game.Run("tap CreditsButton", "wait 2");
                Assert.InRange(GameObject.Find("CreditsList").GetComponent<ScrollRect>().verticalNormalizedPosition, 0.8f, 0.95f);
            }
        }
    }
}
