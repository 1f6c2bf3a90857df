// The host's shared assets: blank placeholders for what the config files and the scripts load by Resources path.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Assets registered under Resources paths that more than one scene uses, or that the config
    /// assets refer to ("res:" references in src/Data). Art is blank: a prefab is an empty object
    /// with the components its users look for, a material has no content.
    /// </summary>
    internal static class SharedAssets
    {
        public static void Register()
        {
            // Materials the scripts load and copy (new Material(Resources.Load(...) as Material) throws on null).
            foreach (string path in new[]
            {
                "Materials/UI/UIBlackAndWhiteMaterial", "Materials/UI/UIDefaultMaterial", "Materials/PlayerMaterialForUI",
                "Materials/EnemiesMenuNilus", "Materials/Enemieselite_1", "Materials/Enemieselite_2", "Models/Materials/m_hologram",
            })
            {
                material(path.Substring(path.LastIndexOf('/') + 1), path);
            }

            // Meshes of the galaxy map (RuntimeSectorSystem, DottedLink).
            EngineHost.RegisterPrefab("Models/taper", new Mesh { name = "taper" });
            EngineHost.RegisterPrefab("Models/smartQuad", new Mesh { name = "smartQuad" });

            // GalaxyConfig: the system star and the low/high detail planets of each planet type.
            planet("SystemStar", "Prefabs/Galaxy/SystemStar");
            foreach (string type in new[] { "Desert", "Ice", "Jungle" })
            {
                planet("Planet" + type, "Prefabs/Galaxy/Planet" + type);
                planet("Planet" + type + "HighPoly", "Prefabs/Galaxy/Planet" + type + "HighPoly");
            }

            // SoundConfig's pooled sources (every SoundSpecs names this prefab): one AudioSource.
            prefab("SoundSource", "Prefabs/Audio/SoundSource", typeof(AudioSource));

            // Chest assets (TokenChestLottery instantiates Chest.Prefab); the Game scene may register its own.
            GameObject chest = prefab("Chest", "Prefabs/Chests/Chest");
            Animation chestAnimation = chest.AddComponent<Animation>();
            chestAnimation.AddClip(clip("Open"), "Open");
            renderer(chest);
        }

        private static void planet(string name, string path)
        {
            GameObject go = prefab(name, path);
            renderer(go);
        }
    }
}
