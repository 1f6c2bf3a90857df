using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The level's pieces beside the map: the planet's decos, ambient effect, music and fog,
    /// and the objective arrows, in a level started from the Play panel.
    /// </summary>
    public class LevelPieceTests
    {
        [Fact]
        public void LevelPieces_DecosAmbienceMusicFogAndTheObjectiveArrow()
        {
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                GameObject player = GameObject.Find("Player");
                Assert.Contains(GameObject.Find("DecoContainer").GetComponentsInChildren<DecoPiece>(), d => d.name.StartsWith("Rock"));
                Assert.Equal(player.transform.position + Vector3.up * 6f, Object.FindObjectOfType<FollowPlayer>().transform.position);

                AudioSource[] music = GameObject.Find("LevelController").GetComponents<AudioSource>();
                Assert.True(music.Single(a => a.clip.name == "PLANET_DESERT_CALM").isPlaying);
                AudioSource combat = music.Single(a => a.clip.name == "PLANET_DESERT_COMBAT");
                Assert.True(combat.isPlaying);
                Assert.Equal(0f, combat.volume);

                Vector4 fog = Shader.GetGlobalVector("_playerpos");
                Assert.Equal(player.transform.position, new Vector3(fog.x, fog.y, fog.z));
                Assert.Equal(30f, ListConfig<LevelSpecs, PlanetIds>.getSpecs(PlanetIds.PLANET_DESERT).fog[0].fogRadius);
                Assert.Equal(ListConfig<LevelSpecs, PlanetIds>.getSpecs(PlanetIds.PLANET_DESERT).fog[0].fogEdge, Shader.GetGlobalColor("_colorEdge"));

                // The capture area's arrow: its colour, and on the side of the screen where the area lies.
                ObjectiveArrow arrow = GameObject.Find("ObjectiveArrow1").GetComponent<ObjectiveArrow>();
                Transform area = GameObject.Find("OBJECTIVE_CAPTURE_AREA").transform;
                Assert.Equal(area.GetComponent<IObjectiveHandler>().GetColor(), arrow.GetComponent<UnityEngine.UI.Image>().color);
                Vector3 onScreen = Camera.main.WorldToViewportPoint(area.position) - new Vector3(0.5f, 0.5f, 0f);
                Vector2 pointing = arrow.GetComponent<RectTransform>().anchoredPosition;
                Assert.True(Vector2.Dot(pointing.normalized, new Vector2(onScreen.x, onScreen.y).normalized) > 0.99f);

                // Fighting fades the combat music in.
                s.Run("god 1", "drag Joystick 0 150 1", "debugswitchcontrolstotype 3", "mobs 4", "wait 2");
                Assert.True(combat.volume > 0.5f);
                Assert.DoesNotContain("Exception", s.Log);
            }
        }
    }
}
