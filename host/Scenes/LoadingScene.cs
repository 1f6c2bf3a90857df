// The host's builder of the boot scene "Loading": the connection check, the Swrve SDK, the loading robot and the persistent singletons.
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The boot scene: LoadSceneChange waits for the connection check (probing the host's
    /// loopback responder) and the Swrve SDK, then loads MainMenu. It also holds the singletons the
    /// game keeps across scenes (GameData with its config components, Localizer, AudioManager,
    /// ConsoleManager with the FPS counter's container, TransitionManager, SocialManager, FBHandler, LevelInfo,
    /// WorkInProgressText).
    /// </summary>
    internal static class LoadingScene
    {
        /// <summary>Fade time of TransitionManager (an inspector value).</summary>
        public const float TransitionTime = 0.5f;

        public static void Build()
        {
            // Persistent singletons first: the others reach GameData and Localizer in their Awake/OnEnable.
            ConfigAssets.BuildGameData();
            obj<Localizer>("Localizer", null);
            obj<AudioManager>("AudioManager", null);
            ConsoleManager console = obj<ConsoleManager>("ConsoleManager", null);
            // Under the persistent console object, so the FPS counter its Start parents under it
            // (and the `stats` command) lives across scenes.
            obj<AFPSCounterContainer>("AFPSCounterContainer", console.transform);
            transitionManager();
            obj<SocialManager>("SocialManager", null);
            obj<FBHandler>("FBHandler", null);
            obj<LevelInfo>("LevelInfo", null);
            obj<LunarConsoleInit>("LunarConsoleInit", null).lunarConsole = obj("LunarConsole", null);
            workInProgressText();
            obj<SwrveComponent>("SwrveComponent", null);

            GameObject cameraObject = obj("Main Camera", null, typeof(Camera), typeof(CameraSettings));
            cameraObject.tag = "MainCamera";

            Transform canvas = SceneKit.canvas("Canvas");
            GameObject loader = ui("LoadSceneChange", canvas);
            CheckInternetConnection check = loader.AddComponent<CheckInternetConnection>();
            loader.AddComponent<LoadSceneChange>();
            PopupHandler popup = Popup(canvas, false);
            Wire(check, popup);

            loadingRobot(canvas);
        }

        /// <summary>Points a connection check at the host's loopback responder and its popup.</summary>
        public static void Wire(CheckInternetConnection check, PopupHandler popup)
        {
            check.noConnectionPopup = popup;
            check.androidPingUrlList = new[] { Scenes.PingAddress };
            check.pingUrlList = new[] { Scenes.PingAddress };
        }

        /// <summary>
        /// The inactive popup (PopupHandler) with the buttons, images and texts its OnEnable and
        /// ShowPopup use; the buttons call OnOkClick / OnBackClick / OnAdditionalClick. With an input
        /// field (the name popup) when withInput.
        /// </summary>
        public static PopupHandler Popup(Transform parent, bool withInput)
        {
            GameObject root = ui("Popup", parent, typeof(PopupHandler));
            PopupHandler popup = root.GetComponent<PopupHandler>();
            popup.BackgroundImage = image("Background", root.transform);
            popup.HeaderText = text("HeaderText", root.transform);
            popup.PopupText = text("PopupText", root.transform);

            popup.OkButton = button("OkButton", root.transform, popup.OnOkClick);
            popup.OkButtonImage = popup.OkButton.GetComponent<Image>();
            popup.OkButtonText = text("Text", popup.OkButton.transform);
            popup.BackButton = button("BackButton", root.transform, popup.OnBackClick);
            popup.BackButtonImage = popup.BackButton.GetComponent<Image>();
            popup.BackButtonText = text("Text", popup.BackButton.transform);
            popup.AdditionalButton = inactive(button("AdditionalButton", root.transform, popup.OnAdditionalClick));
            popup.AdditionalButtonImage = popup.AdditionalButton.GetComponent<Image>();
            popup.AdditionalButtonText = text("Text", popup.AdditionalButton.transform);
            popup.OkButtonColor = popup.BackButtonColor = popup.AdditionalButtonColor = Color.white;
            popup.CloseButton = inactive(button("CloseButton", root.transform, popup.ClosePopup).gameObject);

            if (withInput)
            {
                popup.mainInputField = ui<InputField>("InputField", root.transform);
                popup.mainInputFieldPlaceholder = text("Placeholder", popup.mainInputField.transform);
            }
            root.SetActive(false);
            return popup;
        }

        /// <summary>TransitionManager with its fade image (a full-screen Image, hidden until a transition).</summary>
        private static void transitionManager()
        {
            GameObject root = ui("TransitionManager", null, typeof(Canvas));
            TransitionManager manager = root.AddComponent<TransitionManager>();
            manager.transitionTime = TransitionTime;
            manager.fadeImage = image("FadeImage", root.transform);
            manager.fadeImage.color = Color.black;
            manager.fadeImage.gameObject.SetActive(false);
        }

        /// <summary>The build's "work in progress" label, kept across scenes by its own Start.</summary>
        private static void workInProgressText()
        {
            GameObject root = ui("WorkInProgressText", null, typeof(Canvas));
            label("Text", root.transform, "WORK_IN_PROGRESS");
            root.AddComponent<WorkInProgressText>();
        }

        /// <summary>The robot: an Animation playing its loading clip, and the typewriter for its comments.</summary>
        private static void loadingRobot(Transform canvas)
        {
            LoadingScreenRobot robot = obj<LoadingScreenRobot>("LoadingRobot", null);
            robot.LoadingAnimation = clip("RobotLoading");
            Animation animation = obj<Animation>("RobotModel", robot.transform);
            animation.AddClip(robot.LoadingAnimation, robot.LoadingAnimation.name);
            animation.clip = robot.LoadingAnimation;

            GameObject label = ui("RobotComment", canvas, typeof(Text));
            robot.Typewriter = label.AddComponent<Typewriter>();
        }
    }
}
