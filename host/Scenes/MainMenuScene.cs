// The host's builder of the "MainMenu" scene: the menu hub, the galaxy map, the top bar, the tutorials and the intro.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// MainMenu: MenuStateManager picks the first-run path; MenuNavigationBar and
    /// MenuPanelsManager switch the panels (Play = "ChooseMissionPanel" over the galaxy map, Gear,
    /// Weapons, Skills, Store, Profile, Tournament); "TopBar" shows coins, level and league;
    /// the guided tutorials and the intro sequence wait inactive until MenuStateManager starts them.
    /// </summary>
    internal static partial class MainMenuScene
    {
        /// <summary>Game time into the intro ship's clip at which its ActivateRotation event fires.</summary>
        public const float IntroRotationEventTime = 8f;

        /// <summary>
        /// Holds the objects that one build step creates and a later step reads, so the call order
        /// in Build decides which fields are already filled when each step runs.
        /// </summary>
        private sealed class Menu
        {
            public Transform Canvas;
            public MenuStateManager State;
            public MenuPanelsManager Panels;
            public MenuNavigationBar NavigationBar;
            /// <summary>
            /// Keyed by panel object name ("ChooseMissionPanel", "GearPanel", …), not by section
            /// name; later steps look panels up here instead of searching the hierarchy.
            /// </summary>
            public readonly Dictionary<string, MenuPanel> PanelByName = new Dictionary<string, MenuPanel>();
            /// <summary>
            /// Keyed by the plain section name from _sections ("Play", "Store", …), filled by
            /// navigationBar; every read from it must come after that step.
            /// </summary>
            public readonly Dictionary<string, NavigationButton> ButtonByName = new Dictionary<string, NavigationButton>();
            public GalaxyUIHandler GalaxyUI;
            public GalaxyManager Galaxy;
            public GameObject MenuBackground;
            public GameObject GalaxyGrid;
            public FreeChestsHandler FreeChests;
            public LeaderboardsMiniPanel MiniLeaderboard;
            public Camera UICamera;
            public GearsPanelHandler Gear;
            /// <summary>
            /// The tutorials step reads element 0, so this must be assigned and hold at least one
            /// tile before tutorials runs.
            /// </summary>
            public UpgradeableSkillHandler[] WeaponSkillTiles;
            public LeaderboardsMainPanel Leaderboard;
        }

        /// <summary>
        /// The order is load-bearing: cameras tags the main camera before galaxy reads Camera.main;
        /// panels builds the Store panel (setting FreeChests) before navigationBar reads it; topBar
        /// creates "TopBar" before settings looks it up; the popup and end-of-season wiring come
        /// before tutorials, which read PopupScreen, GalaxyUI, Gear and the free chests.
        /// </summary>
        public static void Build()
        {
            Menu menu = new Menu();
            cameras(menu);
            galaxy(menu);

            // Every later UI element is parented under this canvas, and both settings and the
            // tutorials search for objects beneath it.
            menu.Canvas = canvas("MainCanvas", "UICanvas");
            GameObject manager = ui("MenuManager", menu.Canvas);
            // MenuStateManager finds MenuPanelsManager and CheckInternetConnection on its own object.
            menu.Panels = manager.AddComponent<MenuPanelsManager>();
            // Kept in a local so it can be handed to LoadingScene.Wire together with the popup
            // once the popup exists.
            CheckInternetConnection check = manager.AddComponent<CheckInternetConnection>();
            // The state manager is added last of the three, so the panels manager and the
            // connection check are already on the object when it is attached.
            menu.State = manager.AddComponent<MenuStateManager>();

            menuAssets();
            topBar(menu);
            panels(menu);
            navigationBar(menu);
            fillPanels(menu);
            settings(menu);

            // One popup is shared: the connection check is wired to it, MenuStateManager shows it,
            // and the daily-reward tutorial gets the same reference through PopupScreen.
            PopupHandler popup = LoadingScene.Popup(menu.Canvas, true);
            LoadingScene.Wire(check, popup);
            menu.State.PopupScreen = popup;
            // The Play section's panel serves as the state manager's main panel, and "Play" is
            // also the button it treats as the play button.
            menu.State.mainPanel = menu.PanelByName["ChooseMissionPanel"];
            menu.State.navigationBar = menu.NavigationBar;
            menu.State.playButton = menu.ButtonByName["Play"];
            menu.State.FreeChestsHandler = menu.FreeChests;
            menu.State.galaxyUIHandler = menu.GalaxyUI;
            // The same end-of-season panel object is handed to both the state manager and the
            // leaderboard, so menu.Leaderboard must already be assigned by an earlier step or this
            // line throws.
            menu.State.endOfSeasonPanel = endOfSeasonPanel(menu);
            menu.Leaderboard.endOfSeasonPanel = menu.State.endOfSeasonPanel;

            // Runs after the popup wiring because TutorialDailyReward copies
            // menu.State.PopupScreen, which is only set a few lines above.
            tutorials(menu);
            intro(menu);
            widgets(menu);
        }

        // --------------------------------------------------------------------
        // Cameras and the galaxy map
        // --------------------------------------------------------------------

        private static void cameras(Menu menu)
        {
            // The "MainCamera" tag set next is what lets Camera.main find this object in galaxy();
            // without it that lookup returns null and the Sector3DHandler wiring fails.
            GameObject main = obj("Main Camera", null, typeof(Camera), typeof(CameraLogic), typeof(CameraSettings));
            main.tag = "MainCamera";
            // Pulled back 100 units on z so it looks toward the origin, where the galaxy objects
            // are created with default positions.
            main.transform.position = new Vector3(0f, 0f, -100f);
            // Stored so the tutorials step can give it to TutorialKit.Manager.
            menu.UICamera = obj<Camera>("UICamera", null);
        }

        /// <summary>GalaxyManager with its Sector3DHandler (driving the main camera) and background renderer.</summary>
        private static void galaxy(Menu menu)
        {
            menu.MenuBackground = obj("MenuBackground", null);
            // Reading .material gives this renderer its own material instance, so the black tint
            // below affects only the menu background.
            MeshRenderer background = renderer(menu.MenuBackground);
            background.material.SetColor("_TintColor", Color.black);
            menu.GalaxyGrid = obj("GalaxyGrid", null);

            GameObject galaxyObject = obj("MenuGalaxy", null);
            menu.Galaxy = galaxyObject.AddComponent<GalaxyManager>();
            menu.Galaxy.BackgroundRenderer = background;
            // An empty array rather than null, so code that walks the bosses sees zero entries.
            menu.Galaxy.bosses3D = new GameObject[0];
            Sector3DHandler sectors = obj<Sector3DHandler>("Sectors", galaxyObject.transform);
            // Depends on cameras() having run first; Camera.main resolves through the tag set
            // there.
            sectors.MainCamera = Camera.main.GetComponent<CameraLogic>();
            menu.Galaxy.Sector3DHandler = sectors;
        }

        // --------------------------------------------------------------------
        // Top bar, navigation bar, panels
        // --------------------------------------------------------------------

        /// <summary>The object named "TopBar" (GameData finds it) with TopBarHandler and its texts.</summary>
        private static void topBar(Menu menu)
        {
            // The object name "TopBar" is relied on: settings() finds it with Canvas.Find to place
            // the settings button.
            TopBarHandler bar = ui<TopBarHandler>("TopBar", menu.Canvas);
            Transform t = bar.transform;
            bar.coinsText = text("Coins", t);
            bar.levelText = text("Level", t);
            bar.nextLevelText = text("NextLevel", t);
            bar.levelProgressFill = image("LevelProgressFill", t);
            bar.levelUpgradeFill = image("LevelUpgradeFill", t);
            bar.leaderboardScore = text("LeaderboardScore", t);
            bar.playerNameText = text("PlayerName", t);
            bar.leaderboardIcon = image("LeaderboardIcon", t);
            // The lambda reads menu.State when clicked, not when built, so it picks up the state
            // manager that Build assigned.
            button("ChangeNameButton", t, () => menu.State.ShowPopupChooseName());
        }

        /// <summary>
        /// Order matters twice: the first entry becomes the initial panel (list[0] in panels) and
        /// the entries are stacked top to bottom in this order on the navigation bar.
        /// </summary>
        private static readonly string[] _sections = { "Play", "Gear", "Weapons", "Skills", "Store", "Profile", "Tournament" };

        /// <summary>The panels (MenuPanel + CanvasGroup), only the Play panel active at start.</summary>
        private static void panels(Menu menu)
        {
            Transform root = ui("Panels", menu.Canvas).transform;
            List<MenuPanel> list = new List<MenuPanel>();
            foreach (string section in _sections)
            {
                // Example: "Gear" gives "GearPanel", while "Play" gives "ChooseMissionPanel";
                // navigationBar repeats this rule to look panels up, so the two must stay in step.
                string name = section == "Play" ? "ChooseMissionPanel" : section + "Panel";
                GameObject go = ui(name, root, typeof(CanvasGroup));
                MenuPanel panel = go.AddComponent<MenuPanel>();
                panel.ObjectsVisibleWithThisPanel = new List<GameObject>();
                menu.PanelByName[name] = panel;
                list.Add(panel);
                if (section != "Play")
                {
                    // Only the Play panel stays active at start; the others wait for
                    // MenuPanelsManager to switch to them.
                    go.SetActive(false);
                }
            }
            menu.Panels.MenuPanels = list;
            // list[0] is the Play panel because "Play" is the first entry of _sections.
            menu.Panels.InitialMenuPanel = list[0];

            // These three are filled here, before navigationBar, because navigationBar needs
            // menu.FreeChests from storePanel and later steps read GalaxyUI and MiniLeaderboard.
            playPanel(menu, menu.PanelByName["ChooseMissionPanel"].transform);
            storePanel(menu, menu.PanelByName["StorePanel"].transform);
            profilePanel(menu, menu.PanelByName["ProfilePanel"].transform);
        }

        /// <summary>The panels that refer to the navigation bar (MainMenuPanels.cs): Gear, Weapons, Skills, Tournament, the shop.</summary>
        private static void fillPanels(Menu menu)
        {
            gearPanel(menu, menu.PanelByName["GearPanel"].transform);
            weaponsPanel(menu, menu.PanelByName["WeaponsPanel"].transform);
            skillsPanel(menu, menu.PanelByName["SkillsPanel"].transform);
            tournamentPanel(menu, menu.PanelByName["TournamentPanel"].transform);
            // The shop is added to the same StorePanel transform that storePanel already filled
            // with the free chests.
            shop(menu, menu.PanelByName["StorePanel"].transform);
        }

        /// <summary>The Play panel over the galaxy map: GalaxyUIHandler with its buttons, names and the mini leaderboard.</summary>
        private static void playPanel(Menu menu, Transform panel)
        {
            GalaxyUIHandler handler = panel.gameObject.AddComponent<GalaxyUIHandler>();
            menu.GalaxyUI = handler;
            // The galaxy manager and the state manager share this one handler, so galaxy() must
            // have run to make menu.Galaxy non-null.
            menu.Galaxy.GalaxyUiHandler = handler;
            handler.SectorViewPanel = ui("SectorView", panel);
            handler.SystemViewPanel = ui("SystemView", panel);
            handler.SectorNameText = text("SectorName", handler.SectorViewPanel.transform);
            handler.SystemNameText = text("SystemName", handler.SystemViewPanel.transform);
            handler.LevelNameText = text("LevelName", handler.SystemViewPanel.transform);
            handler.PlayButton = button("PlayButton", handler.SystemViewPanel.transform);
            // Carries the fixed caption "PLAY", unlike the navigation labels, which use "MENU_"
            // keys.
            label("Text", handler.PlayButton.transform, "PLAY");
            handler.BackButton = button("BackButton", handler.SystemViewPanel.transform);

            // The zoom button (SectorViewLogicToken sets its alpha every frame) with its lock image.
            Button zoom = button("ZoomButton", handler.SectorViewPanel.transform);
            ZoomButton zoomButton = zoom.gameObject.AddComponent<ZoomButton>();
            zoom.gameObject.AddComponent<AlphaAnimator>();
            zoomButton.ButtonObject = zoom;
            zoomButton.Lock = image("Lock", zoom.transform);
            zoomButton.Lock.gameObject.AddComponent<AlphaAnimator>();
            // The handler holds the zoom button's GameObject, not the Button component.
            handler.ZoomButton = zoom.gameObject;

            LeaderboardsMiniPanel mini = ui<LeaderboardsMiniPanel>("LeaderboardsMiniPanel", panel);
            Transform m = mini.transform;
            mini.leagueInfo = text("LeagueInfo", m);
            mini.timer = text("Timer", m);
            // Both rows use the same child names "Rank", "Name" and "Score"; they stay distinct
            // only because each set sits under its own row parent.
            Transform top = ui("TopRow", m).transform;
            mini.topRank = text("Rank", top);
            mini.topName = text("Name", top);
            mini.topScore = text("Score", top);
            Transform player = ui("PlayerRow", m).transform;
            mini.playerRank = text("Rank", player);
            mini.playerName = text("Name", player);
            mini.playerScore = text("Score", player);
            handler.leaderboardsPanel = mini;
            menu.MiniLeaderboard = mini;
            // The progress indicator lives under the system view, beside the level name and the
            // play button.
            handler.PlanetProgressIndicator = planetProgress(handler.SystemViewPanel.transform);
        }

        /// <summary>The Store panel: the two free chests (FreeChestsHandler) and their buttons.</summary>
        private static void storePanel(Menu menu, Transform panel)
        {
            GameObject chestsObject = ui("FreeChests", panel, typeof(CanvasGroup));
            FreeChestsHandler chests = chestsObject.AddComponent<FreeChestsHandler>();
            chests.readyChestMaterial = material("ChestReady");
            chests.grayedChestMaterial = material("ChestGrayed");
            chests.NewShop = inactive(ui("NewShop", panel));
            // Exactly two slots: the loop gives SlotIndex 0 and 1 and names the buttons
            // "FreeChest1" and "FreeChest2".
            chests.FreeChests = new FreeChest[2];
            for (int i = 0; i < 2; i++)
            {
                Button chestButton = button("FreeChest" + (i + 1), chestsObject.transform);
                chestButton.gameObject.AddComponent<CanvasGroup>();
                FreeChest chest = chestButton.gameObject.AddComponent<FreeChest>();
                // The button's click goes straight to the chest's own handler; the chest reaches
                // the shared handler through FreeChestsHandler set next.
                chestButton.onClick.AddListener(chest.OnClick);
                chest.FreeChestsHandler = chests;
                chest.SlotIndex = i;
                Transform t = chest.transform;
                chest.TopText = ui("TopText", t, typeof(CanvasGroup)).AddComponent<Text>();
                Transform bottom = ui("Bottom", t, typeof(CanvasGroup)).transform;
                chest.BottomText = text("BottomText", bottom);
                chest.BottomCoinImage = inactive(image("BottomCoinImage", bottom).gameObject);
                // The coin image carries a Rigidbody and starts inactive.
                chest.CoinImage = ui("CoinImage", t, typeof(Image), typeof(Rigidbody));
                chest.CoinImage.SetActive(false);
                chest.CoinHolder = ui("CoinHolder", t).transform;
                GameObject model = obj("ChestModel", t, typeof(CFX2_AutoRotate));
                chest.ChestAnimation = model.AddComponent<Animation>();
                // A 1.5-second "Open" clip is added under its own name and also made the default
                // clip, so playing the Animation without a clip name plays it.
                AnimationClip open = clip("Open", 1.5f);
                chest.ChestAnimation.AddClip(open, open.name);
                chest.ChestAnimation.clip = open;
                chest.MeshRenderer = model.AddComponent<SkinnedMeshRenderer>();
                // Each chest starts with the ready material; the grayed material is also kept on
                // the handler.
                chest.MeshRenderer.material = chests.readyChestMaterial;
                chests.FreeChests[i] = chest;
            }
            menu.FreeChests = chests;
        }

        /// <summary>The Profile panel: PlayerPanelHandler with its stat texts, the pioneer model and the credits.</summary>
        private static void profilePanel(Menu menu, Transform panel)
        {
            PlayerPanelHandler handler = panel.gameObject.AddComponent<PlayerPanelHandler>();
            // An empty array rather than null, so code that walks it sees no stats entries.
            handler.infos = new StatsInfo[0];
            handler.levelsCompletedText = text("LevelsCompleted", panel);
            handler.randomQuoteText = text("Quote", panel);
            handler.itemsUsedText = text("ItemsUsed", panel);
            handler.totalKillsText = text("TotalKills", panel);
            handler.totalDeathsText = text("TotalDeaths", panel);
            handler.totalCoinsText = text("TotalCoins", panel);
            handler.levelText = text("Level", panel);
            handler.nextLevelText = text("NextLevel", panel);
            handler.levelProgressFill = image("LevelProgressFill", panel);
            handler.xpText = text("Xp", panel);
            handler.target = obj("PioneerModel", panel);
            // The credits panel starts hidden; the CreditsButton below calls the handler's
            // creditsPressed.
            handler.creditsPanel = inactive(ui("CreditsPanel", panel, typeof(CreditsPanel)));
            label("Text", handler.creditsPanel.transform, "CREDITS");
            button("CreditsButton", panel, handler.creditsPressed);
            button("TermsOfServiceButton", panel, handler.termsOfServicePressed);
        }

        /// <summary>
        /// MenuNavigationBar: one NavigationButton a section, each switching the ribbon and the panel;
        /// the skills badge and the shop badge.
        /// </summary>
        private static void navigationBar(Menu menu)
        {
            GameObject barObject = ui("NavigationBar", menu.Canvas);
            MenuNavigationBar bar = barObject.AddComponent<MenuNavigationBar>();
            menu.NavigationBar = bar;
            bar.Ribbon = ui<RectTransform>("Ribbon", barObject.transform);
            bar.RibbonImage = image("RibbonImage", bar.Ribbon).GetComponent<RectTransform>();
            bar.NavigationButtons = new List<NavigationButton>();
            bar.NotificationHandlers = new List<SkillsNotificationHandler>();
            bar.FreeChestsHandler = menu.FreeChests;
            menu.FreeChests.menuNavigationBar = bar;

            // Each button sits 120 units below the previous one: Play at 0, Gear at -120, down to
            // Tournament at -720.
            float y = 0f;
            foreach (string section in _sections)
            {
                // The same naming rule as in panels(), so each button is paired with the panel
                // built for its section.
                MenuPanel panel = menu.PanelByName[section == "Play" ? "ChooseMissionPanel" : section + "Panel"];
                Button btn = button(section + "SectionButton", barObject.transform);
                btn.transform.localPosition = new Vector3(0f, y, 0f);
                y -= 120f;
                NavigationButton navigation = btn.gameObject.AddComponent<NavigationButton>();
                navigation.SectionIcon = image("SectionIcon", btn.transform);
                // The label key is built from the section, e.g. "Store" gives "MENU_STORE".
                navigation.SectionName = label("SectionName", btn.transform, "MENU_" + section.ToUpperInvariant());
                // navigation and panel are declared inside the loop, so each listener captures its
                // own button and panel rather than the last ones.
                btn.onClick.AddListener(() =>
                {
                    bar.ChangeActiveButton(navigation);
                    menu.Panels.ChangeActivePanel(panel);
                });
                bar.NavigationButtons.Add(navigation);
                // The key is the section name, so later lookups use "Play", "Gear", "Store" and so
                // on, not the panel names.
                menu.ButtonByName[section] = navigation;
            }

            // The skills badge sits on the Skills button and starts hidden; the bar keeps it in a
            // list, while the shop badge below is held in a single field.
            SkillsNotificationHandler skills = menu.ButtonByName["Skills"].gameObject.AddComponent<SkillsNotificationHandler>();
            skills.NotificationObject = inactive(ui("Notification", skills.transform));
            skills.SkillsCountText = text("Count", skills.NotificationObject.transform);
            bar.NotificationHandlers.Add(skills);

            ShopNotificationHandler shop = menu.ButtonByName["Store"].gameObject.AddComponent<ShopNotificationHandler>();
            shop.NotificationObject = inactive(ui("Notification", shop.transform));
            shop.NotificationNameText = text("Name", shop.NotificationObject.transform);
            bar.ShopNotificationHandler = shop;
        }

        /// <summary>The settings screen (hidden by its own Start) and the top bar's button opening it.</summary>
        private static void settings(Menu menu)
        {
            // Parented directly under the main canvas, beside the top bar rather than inside it.
            SettingsScreenHandler handler = ui<SettingsScreenHandler>("SettingsScreen", menu.Canvas);
            Transform t = handler.transform;
            handler.dimmerImage = image("Dimmer", t);
            handler.buttonBase = ui("ButtonBase", t);
            Button sound = button("SoundButton", handler.buttonBase.transform, handler.toggleSounds);
            handler.soundButtonBg = sound.GetComponent<Image>();
            handler.soundDisabledImage = image("Disabled", sound.transform);
            Button music = button("MusicButton", handler.buttonBase.transform, handler.toggleMusic);
            handler.musicButtonBg = music.GetComponent<Image>();
            handler.musicDisabledImage = image("Disabled", music.transform);
            button("FacebookButton", handler.buttonBase.transform, handler.openFacebook);
            button("TwitterButton", handler.buttonBase.transform, handler.openTwitter);
            button("CloseButton", handler.buttonBase.transform, handler.closeSettings);
            handler.syncStateText = text("SyncState", t);
            // Gray is the color the handler keeps for its disabled state.
            handler.disabledColor = Color.gray;
            // Transform.Find looks only at direct children of the canvas, so this depends on
            // topBar() having created "TopBar" right under it.
            button("SettingsButton", menu.Canvas.Find("TopBar"), handler.openSettings);
        }

        // --------------------------------------------------------------------
        // Tutorials and the intro
        // --------------------------------------------------------------------

        /// <summary>TutorialManager (fade, hand, hint) and the three guided tutorials, inactive.</summary>
        private static void tutorials(Menu menu)
        {
            Transform canvas = menu.Canvas;
            // The tutorial manager gets the UI camera stored by cameras().
            TutorialKit.Manager(canvas, menu.UICamera);

            Transform gearSection = menu.ButtonByName["Gear"].transform;
            Transform play = menu.GalaxyUI.PlayButton.transform;
            // All three tutorials are created inactive; only the state manager, which receives
            // them at the end, holds references to start them.
            TutorialAbilityUpgrade ability = inactive(ui<TutorialAbilityUpgrade>("TutorialAbilityUpgrade", canvas));
            ability.GearSectionButton = gearSection.gameObject;
            ability.PlaySectionButton = menu.ButtonByName["Play"].gameObject;
            ability.PlayBigButton = play.gameObject;
            ability.UpgradedSkill = skill("HealthPackIncreaseHeal");
            ability.GearPanel = menu.Gear;
            // Takes the first element of the gear panel's skill tree, so menu.Gear must be set
            // with a non-empty skillTreeElements, and that element must carry an
            // UpgradeableSkillHandler.
            ability.AbilitySelectButton = menu.Gear.skillTreeElements[0];
            ability.AbilityUpgradeButton = menu.Gear.skillTreeElements[0].GetComponent<UpgradeableSkillHandler>().upgradeButton;

            TutorialUpgradeWeapon weapon = inactive(ui<TutorialUpgradeWeapon>("TutorialUpgradeWeapon", canvas));
            weapon.WeaponsSectionButton = menu.ButtonByName["Weapons"].gameObject;
            weapon.PlaySectionButton = menu.ButtonByName["Play"].gameObject;
            weapon.PlayBigButton = play.gameObject;
            // Uses the first weapon tile and its upgrade button, so WeaponSkillTiles must hold at
            // least one entry.
            weapon.WeaponSkillButton = menu.WeaponSkillTiles[0].gameObject;
            weapon.WeaponUpgradeButton = menu.WeaponSkillTiles[0].upgradeButton;
            // skill() returns null when the asset cannot be loaded, in which case the tutorial
            // gets a null UpgradedSkill.
            weapon.UpgradedSkill = skill("AssaultRifleBarrel");

            TutorialDailyReward daily = inactive(ui<TutorialDailyReward>("TutorialDailyReward", canvas));
            daily.StoreNavigationButton = menu.ButtonByName["Store"].gameObject;
            daily.FreeChestButton = menu.FreeChests.FreeChests[0].gameObject;
            daily.PlayNavigationButton = menu.ButtonByName["Play"].gameObject;
            daily.PopupHandler = menu.State.PopupScreen;
            // ChestAnimation sits on the chest model object, so this hands the tutorial the first
            // chest's 3D model.
            daily.Chest3DTexture = menu.FreeChests.FreeChests[0].ChestAnimation.gameObject;
            daily.LeaderboardsMiniPanel = menu.MiniLeaderboard;

            menu.State.TutorialAbilityUpgrade = ability;
            menu.State.TutorialUpgradeWeapon = weapon;
            menu.State.TutorialDailyReward = daily;
        }

        /// <summary>A Skill asset of GameData's PioneerSkills by its asset name (null when absent).</summary>
        private static Skill skill(string name)
        {
            try
            {
                // Loads from the "Skills/" folder by asset name, e.g. "AssaultRifleBarrel" gives
                // "Skills/AssaultRifleBarrel".
                return ConfigAssets.Load<Skill>("Skills/" + name);
            }
            catch (System.Exception e)
            {
                // Any exception from the load is logged as a warning and turned into a null result
                // instead of stopping the scene build.
                Debug.LogWarning("MainMenu: no skill asset " + name + ": " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// The intro sequence (inactive until MenuStateManager starts it): the ship circling its
        /// planet (IntroShipController; the clip's ActivateRotation event played by the host), the
        /// story typewriter, the skip button and the fader.
        /// </summary>
        private static void intro(Menu menu)
        {
            GameObject sequence = obj("IntroSequence", null);
            GameObject planet = obj("IntroPlanet", sequence.transform);
            GameObject ship = obj("IntroShip", sequence.transform, typeof(Animator));
            // The ship starts 20 units along z from the sequence origin, where the planet sits at
            // default position.
            ship.transform.localPosition = new Vector3(0f, 0f, 20f);
            IntroShipController controller = ship.AddComponent<IntroShipController>();
            // The event player fires the animation event named "ActivateRotation" at
            // IntroRotationEventTime, 8 seconds of game time.
            AnimationEventPlayer rotationEvent = ship.AddComponent<AnimationEventPlayer>();
            rotationEvent.functionName = "ActivateRotation";
            rotationEvent.time = IntroRotationEventTime;

            controller.ParentObj = planet;
            controller.beaconEffect = prefab("BeaconEffect", null);
            // The controller is given the main canvas, background, galaxy and grid objects built
            // earlier, so it can act on the menu scene from the intro.
            controller.MainCanvas = menu.Canvas.gameObject;
            controller.MenuBackground = menu.MenuBackground;
            controller.MenuGalaxy = menu.Galaxy.gameObject;
            controller.GalaxyGrid = menu.GalaxyGrid;

            // The intro gets its own Canvas under the sequence, so its text and buttons are
            // separate from the main menu canvas.
            Transform introCanvas = ui("IntroCanvas", sequence.transform, typeof(Canvas)).transform;
            controller.introTypewriter = ui("IntroText", introCanvas, typeof(Text)).AddComponent<Typewriter>();
            Button skip = button("SkipIntroButton", introCanvas, controller.skipIntro);
            controller.skipIntroText = label("SkipIntroText", skip.transform, "INTRO_SKIP");
            controller.Fader = image("Fader", introCanvas).gameObject;
            // The fader starts fully transparent, so it covers nothing until the controller
            // changes its color.
            controller.Fader.GetComponent<Image>().color = Color.clear;
            // Deactivated only after all parts are attached, so the whole sequence stays dormant
            // until MenuStateManager activates IntroSequence.
            sequence.SetActive(false);
            menu.State.IntroSequence = sequence;
        }
    }
}
