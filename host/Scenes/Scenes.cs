// The host's scene registry: one builder a scene name, plus the assets the config files and the code load by path.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Registers the scene builders ("Loading", "MainMenu"; "Game" and "BaseBuilding" through the
    /// partial hooks below, implemented in GameScene.cs / BaseScene.cs when present) and the assets
    /// the code loads with Resources.Load. Runs the loopback responder that the boot scene's
    /// CheckInternetConnection probes.
    /// </summary>
    public static partial class Scenes
    {
        private static LoopbackResponder _responder;

        /// <summary>The loopback address the connection checks probe ("127.0.0.1:port/").</summary>
        public static string PingAddress
        {
            get
            {
                ensureResponder();
                return _responder.PingAddress;
            }
        }

        /// <summary>
        /// Registers every scene and shared asset. Call after EngineHost.Reset and before the first
        /// LoadScene: the config assets (read when the boot scene builds GameData) refer to prefabs by
        /// Resources path, so those are registered first.
        /// </summary>
        public static void RegisterAll()
        {
            ensureResponder();
            ConfigAssets.ClearCache();

            SharedAssets.Register();
            EngineHost.RegisterScene("Loading", LoadingScene.Build);
            EngineHost.RegisterScene("MainMenu", MainMenuScene.Build);

            // Other scenes: each file registers its scene and its Resources assets here.
            registerGame();
            registerBaseBuilding();
        }

        /// <summary>Stops the loopback responder.</summary>
        public static void Shutdown()
        {
            if (_responder != null)
            {
                _responder.Dispose();
                _responder = null;
            }
        }

        /// <summary>GameScene.cs: EngineHost.RegisterScene("Game", ...) and the Game scene's prefabs.</summary>
        static partial void registerGame();

        /// <summary>BaseScene.cs: EngineHost.RegisterScene("BaseBuilding", ...) and its prefabs.</summary>
        static partial void registerBaseBuilding();

        private static void ensureResponder()
        {
            if (_responder == null)
            {
                _responder = new LoopbackResponder();
            }
        }
    }
}
