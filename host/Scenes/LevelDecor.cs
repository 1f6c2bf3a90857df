// The host's level pieces beside the map: the planets' decos, ambient effect and music (LevelConfig), and the Game scene's music, fog, shadow tint and objective arrows.
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Assets that LevelConfig names (deco pieces, the ambient effect that follows the pioneer, the
    /// planets' calm, combat and ambient clips) and the pooled item beacon's ring; and, in the Game
    /// scene, LevelMusic on "LevelController", FogShaderHelper, ShadowHandler on the player,
    /// ObjectiveIndicators with its ObjectiveArrows on the in-level canvas and the chest lottery's
    /// ParticleAttractor.
    /// </summary>
    internal static class LevelDecor
    {
        private static readonly string[] _planets = { "PLANET_DESERT", "PLANET_ICE", "PLANET_JUNGLE" };

        /// <summary>The prefabs and clips, registered with the other Game-scene assets before the configs are read.</summary>
        public static void Register()
        {
            // A rock blocks its tile (collider) and scatters pebbles around it; a shrub is walked through.
            DecoPiece pebble = deco("Pebble", 0.3f, 0.6f, false);
            DecoPiece rock = deco("Rock", 0.6f, 1.4f, true);
            rock.weight = 1f;
            rock.childObjects = new[] { pebble };
            rock.maxChildren = 2;
            rock.maxChildDepth = 1;
            rock.childDistance = 1.5f;
            deco("Shrub", 0.8f, 1.2f, false).weight = 2f;

            // The planet's ambient particles (LevelGenerator.createDecos) hang above the pioneer.
            GameObject ambient = prefab("AmbientParticles", "Effects/Ambient/AmbientParticles", typeof(ParticleSystem));
            ambient.AddComponent<FollowPlayer>().height = 6f;

            foreach (string planet in _planets)
            {
                clip(planet + "_CALM", "Audio/Music/");
                clip(planet + "_COMBAT", "Audio/Music/");
                clip(planet + "_AMBIENT", "Audio/Ambient/");
            }

            // The item beacon's marker is a ring on the ground where the item lands.
            GameObject beacon = Resources.Load("Prefabs/Pooled/POOLED_ITEM_BEACON") as GameObject;
            ProceduralRing ring = beacon.GetComponent<ItemBeacon>().marker.gameObject.AddComponent<ProceduralRing>();
            ring.ReferenceRadius = 1.5f;
            ring.Radius = 1.5f;
            ring.Thickness = 0.15f;
            ring.Color = Color.cyan;
        }

        /// <summary>The Game scene's level pieces, on the objects that the scene builder made.</summary>
        public static void Build(GameObject controller, GameObject player, Transform canvas)
        {
            LevelMusic music = controller.AddComponent<LevelMusic>();
            music.explorationGroup = new AudioMixerGroup { name = "Exploration" };
            music.combatGroup = new AudioMixerGroup { name = "Combat" };
            controller.GetComponent<LevelGenerator>().ambientAudio = obj<AudioSource>("AmbientAudio", controller.transform);
            controller.GetComponent<LevelGenerator>().ambientAudio.outputAudioMixerGroup = music.explorationGroup;

            // The planet's fog replaces these inspector values in Start.
            FogShaderHelper fog = obj<FogShaderHelper>("FogShaderHelper", null);
            fog.player = player.transform;
            fog.specs = new FogSpecs { fogCenter = Color.white, fogEdge = Color.gray, ShadowColor = Color.black, fogRadius = 30f };

            // Tints the pioneer's mesh and gun toward the shadow colour while something stands over him.
            ShadowHandler shadow = player.AddComponent<ShadowHandler>();
            shadow.Player = player.transform.Find("Biped_Shadow:Head").gameObject;
            shadow.playerGun = player.GetComponent<PlayerController>().heldGun;
            renderer(shadow.playerGun);
            shadow.RayDir = Vector3.up;
            shadow.White = Color.white;
            shadow.ShadowColor = new Color(0.3f, 0.3f, 0.4f, 1f);

            // Once the free keys are spent, a click on a chest sends a spark to the lottery's Continue button.
            TokenChestLottery lottery = controller.GetComponent<LevelController>().resultsScreen.TokenChestLottery;
            ParticleAttractor spark = lottery.ContinueButtonParticleSystem.gameObject.AddComponent<ParticleAttractor>();
            typeof(ParticleAttractor).GetField("_attractorTransform", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spark, lottery.ContinueButton.transform);

            // One arrow a mandatory objective colour, circling the screen's centre.
            ObjectiveIndicators indicators = ui<ObjectiveIndicators>("ObjectiveIndicators", canvas);
            indicators.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            indicators.ObjectiveArrows = new System.Collections.Generic.List<ObjectiveArrow>();
            for (int i = 0; i < 3; i++)
            {
                ObjectiveArrow arrow = ui("ObjectiveArrow" + (i + 1), indicators.transform, typeof(Image), typeof(ObjectiveArrow)).GetComponent<ObjectiveArrow>();
                arrow.arrowImage = arrow.GetComponent<Image>();
                arrow.radius = Screen.height * 0.4f;
                arrow.onScreenMargin = 0.1f;
                indicators.ObjectiveArrows.Add(arrow);
            }
        }

        private static DecoPiece deco(string name, float minScale, float maxScale, bool solid)
        {
            GameObject go = prefab(name, "Prefabs/Decos/" + name);
            if (solid)
            {
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(1.5f, 2f, 1.5f);
                box.center = new Vector3(0f, 1f, 0f);
            }
            renderer(go);
            DecoPiece piece = go.AddComponent<DecoPiece>();
            piece.minScale = minScale;
            piece.maxScale = maxScale;
            piece.minColliderScale = 0.8f;
            piece.weight = 1f;
            piece.childObjects = new DecoPiece[0];
            return piece;
        }

        /// <summary>A blank looping clip of a minute, registered for LevelConfig.</summary>
        private static void clip(string name, string folder)
        {
            EngineHost.RegisterPrefab(folder + name, AudioClip.Create(name, 60 * 44100, 2, 44100, false));
        }
    }
}
