// The host's builder of the "Game" scene: the level's controllers, the player, the beacon, the cameras and the in-level UI.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using static Host.SceneKit;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers the game's prefabs, then hands GameScene.Build to the host under the scene
        /// name "Game".
        /// </summary>
        static partial void registerGame()
        {
            // Runs before the builder is registered; Build reads GamePrefabs.Spawners, PieceSize
            // and the effect paths.
            GamePrefabs.Register();
            EngineHost.RegisterScene("Game", GameScene.Build);
        }
    }

    /// <summary>
    /// Game: "LevelController" (LevelGenerator, LevelController, EnemySpawner,
    /// RoboBuddySpawner) builds the map from the session's level and planet and runs the level;
    /// "MissionController" places and activates the mission's objectives; "Player" (tagged and
    /// layered Player) lands from the PlayerBeacon; "Main Camera" (MainCamera, CameraFollow),
    /// "UICamera", "IngameUICamera"; the in-level UI on the canvas tagged "UICanvas":
    /// "IngameActionPanel" with "AttackButton", "ActionButtons" (the skill slots) and "Joystick",
    /// the pause screen, the results, failure and chest-lottery screens, the tutorial.
    /// </summary>
    internal static class GameScene
    {
        /// <summary>
        /// Record passed through every builder step. Each step stores what it creates and later
        /// steps read it, so Build's call order is a chain of dependencies. For example,
        /// pauseScreen reads PauseButton, which levelUi sets, and tutorial reads ObjectivesTracker,
        /// which mission sets.
        /// </summary>
        private sealed class Level
        {
            public Transform Canvas;
            public Camera MainCamera;
            public Camera UICamera;
            public CameraFollow CameraFollow;
            public GameObject ControllerObject;
            public LevelController Controller;
            public LevelGenerator Generator;
            public GameObject Player;
            public PlayerBeacon Beacon;
            public GameObject Joystick;
            public AttackButton AttackButton;
            public GameObject ActionButtons;
            /// <summary>
            /// Always three entries, filled by actionPanel's three-slot loop and read by
            /// KeyboardInput as skill actions 1 to 3.
            /// </summary>
            public Button[] SkillButtons = new Button[3];
            public RectTransform ObjectivesTracker;
            public DelayedButton PauseButton;
        }

        /// <summary>
        /// Creates the whole scene in a fixed order. Each step needs Level fields set by earlier
        /// steps, so moving a call earlier can leave a reference null.
        /// </summary>
        public static void Build()
        {
            Level level = new Level();
            // Every spawner that GamePrefabs holds gets the same GameData curves as the level's
            // own spawner built in controllers.
            foreach (EnemySpawner objectiveSpawner in GamePrefabs.Spawners)
            {
                SpawnerCurves(objectiveSpawner);
            }
            // Unity UI buttons receive clicks and touches only through an EventSystem in the
            // scene.
            obj<EventSystem>("EventSystem", null);
            cameras(level);
            // The canvas must exist before player runs, because player puts the player's floating
            // text on it.
            level.Canvas = canvas("IngameCanvas", "UICanvas");
            level.Canvas.gameObject.AddComponent<BackButtonHandler>();

            // Must run before player and beacon, which store level.Controller on their components
            // and write themselves back into it.
            controllers(level);
            player(level);
            beacon(level);
            // Writes the joystick, main camera and attack button back into the player's TapToMove,
            // PlayerController and PlayerShootingHandler, so player must run first.
            actionPanel(level);
            // Sets PauseButton and the controller's debug canvas, both of which pauseScreen uses
            // next.
            levelUi(level);
            pauseScreen(level);
            resultsScreen(level);
            mission(level);
            tutorial(level);
            // GameWidgets reads the tutorial message box made in levelUi and the results screen
            // made in resultsScreen, so it runs after both.
            GameWidgets.Build(level.Canvas, level.Controller);
            LevelDecor.Build(level.ControllerObject, level.Player, level.Canvas);

            // CameraFollow receives the generator and the player here, after controllers and
            // player have created them.
            level.CameraFollow.levelGen = level.Generator;
            level.CameraFollow.player = level.Player.transform;
            level.CameraFollow.playerObject = level.Player;
        }

        /// <summary>The level's enemy-wave curves, GameData's inspector values.</summary>
        public static void SpawnerCurves(EnemySpawner spawner)
        {
            // Without a GameData instance the spawner keeps whatever curves it already had, and no
            // error is raised.
            GameData data = GameData.Instance;
            if (data == null)
            {
                return;
            }
            spawner.enemiesLimitCurve = data.enemiesLimitCurve;
            spawner.smallEnemiesPerWaveCurve = data.smallEnemiesPerWaveCurve;
            spawner.largeEnemiesPerWaveCurve = data.largeEnemiesPerWaveCurve;
            spawner.smallEnemiesPerGroupCurve = data.smallEnemiesPerGroupCurve;
            spawner.waveIntervalCurve = data.waveIntervalCurve;
        }

        // --------------------------------------------------------------------
        // Cameras
        // --------------------------------------------------------------------

        private static void cameras(Level level)
        {
            // Tagged MainCamera so that Unity's Camera.main finds it. It also carries an
            // AudioListener and the vignette effect.
            GameObject main = obj("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(VignetteCameraEffect));
            main.tag = "MainCamera";
            level.MainCamera = main.GetComponent<Camera>();
            level.CameraFollow = main.AddComponent<CameraFollow>();
            level.CameraFollow.forwardOffset = 2f;
            level.CameraFollow.zOffset = -8f;
            level.CameraFollow.endRotPerSecond = 10f;
            level.CameraFollow.endDescendPerSecond = 1f;

            // The UI camera looks at the canvas, whose world units are screen pixels.
            level.UICamera = obj<Camera>("UICamera", null);
            level.UICamera.orthographic = true;
            // orthographicSize is half the view's height in world units. On a 1920x1080 screen it
            // is 540, so the view is 1080 units tall, one unit per pixel. The camera sits at (960,
            // 540, -100), centred on the canvas's pixel area. Screen size is read once, when the
            // scene is built.
            level.UICamera.orthographicSize = Screen.height / 2f;
            level.UICamera.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -100f);
            // These two cameras keep their default settings and are not stored in Level; no later
            // step here reads them.
            obj<Camera>("IngameUICamera", null);
            obj<Camera>("ShadowPass", null);
        }

        // --------------------------------------------------------------------
        // "LevelController" and the pathfinder
        // --------------------------------------------------------------------

        private static void controllers(Level level)
        {
            // One object carries the generator, level controller, enemy spawner and robo-buddy
            // spawner. Later steps reach them through ControllerObject with GetComponent.
            GameObject go = obj("LevelController", null);
            level.ControllerObject = go;
            level.Generator = go.AddComponent<LevelGenerator>();
            LevelGenerator generator = level.Generator;
            // The level container is a prefab instance; the decoration and spawn containers are
            // empty objects.
            generator.container = prefab("LevelContainer", null);
            generator.DecoContainer = obj("DecoContainer", null);
            generator.spawnContainer = obj("SpawnContainer", null);
            generator.cameraLimitsRadius = 1f;
            generator.MaxItemsPerContainer = 50;
            generator.openWidth = 2;
            generator.openHeight = 2;
            generator.wallPercentage = 0.3f;
            generator.replacementPercentage = 0.1f;
            generator.decoPercentage = 0.1f;
            generator.collectiblePercentage = 0.1f;
            generator.iterations = 2;
            // The generator and the pathfinder take the same GamePrefabs.PieceSize, so both work
            // with one piece size.
            generator.pieceSize = GamePrefabs.PieceSize;

            level.Controller = go.AddComponent<LevelController>();
            level.Controller.maxTicketCount = 5;
            level.Controller.radarDelaySeconds = 1f;
            // An empty array: no objective radar images are wired in this scene.
            level.Controller.objectiveRadar = new Image[0];

            EnemySpawner spawner = go.AddComponent<EnemySpawner>();
            // Curves are set before the spawn settings. If GameData is absent, this spawner keeps
            // its own curves.
            SpawnerCurves(spawner);
            spawner.spawnAroundPlayer = true;
            spawner.spawnDistance = 12f;
            spawner.spawnRadius = 3f;

            // Robo buddies respawn after 10 seconds. The spawner's warp effect and timer UI are
            // filled later, by beacon and levelUi.
            go.AddComponent<RoboBuddySpawner>().respawnTime = 10f;

            // The pathfinder lives on its own root object, apart from LevelController.
            Pathfinder pathfinder = obj<Pathfinder>("Pathfinder", null);
            pathfinder.nodeSize = 5f;
            pathfinder.pieceSize = GamePrefabs.PieceSize;
            pathfinder.maxIterations = 500;
            pathfinder.mapPixelSize = 1;
        }

        // --------------------------------------------------------------------
        // The player and the beacon
        // --------------------------------------------------------------------

        private static void player(Level level)
        {
            GameObject go = obj("Player", null);
            go.tag = "Player";
            // NameToLayer returns -1 when the project defines no layer called Player, so that
            // layer must exist.
            go.layer = LayerMask.NameToLayer("Player");
            level.Player = go;
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.radius = 0.4f;
            capsule.height = 1.8f;
            // Height 1.8 centred at y 0.9 spans y 0 to 1.8, so the capsule's bottom sits at the
            // player object's origin.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            go.AddComponent<Animator>();
            go.AddComponent<ThirdPersonCharacter>();
            // The status effects reuse the set that EnemyPrefabs builds for the pioneer.
            go.AddComponent<StatusEffectHandler>().effects = EnemyPrefabs.PioneerEffects();

            // An empty skinned mesh child under this name carries the Pioneer material.
            GameObject mesh = obj("Biped_Shadow:Head", go.transform);
            mesh.AddComponent<SkinnedMeshRenderer>().material = material("Pioneer");

            PlayerHealthHandler health = go.AddComponent<PlayerHealthHandler>();
            health.type = HealthType.TYPE_FRIENDLY;
            health.healthBase = 200f;
            health.autoHealTickRate = 1;
            health.fatalDamage = 10f;
            // Health works through the same capsule and rigidbody created above.
            health.bodyPosition = capsule;
            health.affectedBody = body;
            health.hitColor = Color.red;

            // The shooting handler's overheat and special-attack parts (RequireComponent adds them).
            PlayerShootingHandler shooting = go.AddComponent<PlayerShootingHandler>();
            shooting.weaponId = WeaponIds.WEAPON_PLAYER_DEFAULT;
            shooting.damageBase = 1f;
            shooting.dmgModifier = 1f;
            shooting.allowAttack = true;
            shooting.isOverheatSystemAvaible = true;
            shooting.maxAngleDelta = 360f;
            shooting.lowHealthLimit = 0.3f;
            shooting.stackDecayTime = 2f;
            shooting.stackFirerateMaxStacks = 5;
            // HeldGun, tagged Weapon, is the parent of the muzzle and the six weapon models.
            // PlayerController later receives it as heldGun.
            GameObject held = obj("HeldGun", go.transform);
            held.tag = "Weapon";
            shooting.bulletSpawn = obj("BulletSpawn", held.transform).transform;
            shooting.bulletSpawn.localPosition = new Vector3(0f, 1.2f, 0.6f);
            // The normal muzzle, the short muzzle and the single entry of bulletSpawns all point
            // to one transform.
            shooting.bulletSpawnShort = shooting.bulletSpawn;
            shooting.bulletSpawns = new Transform[] { shooting.bulletSpawn };
            shooting.rotatedTransform = go.transform;
            // GetField looks up a public instance field by name. PlayerShootingHandler must
            // declare public fields WeaponModel_1 to WeaponModel_6, or GetField returns null and
            // SetValue throws. Each model starts inactive.
            for (int i = 1; i <= 6; i++)
            {
                GameObject model = inactive(obj("WeaponModel_" + i, held.transform));
                typeof(PlayerShootingHandler).GetField("WeaponModel_" + i).SetValue(shooting, model);
            }
            GameWiring.Fill(shooting, "targetingIndicatorPrefab", "FlamethrowerViewfinder");
            OverheatHandler overheat = go.GetComponent<OverheatHandler>();
            overheat.OverheatEffectPath = GamePrefabs.OverheatEffectPath;
            GameWiring.Fill(overheat);
            // Fill hands back the component it filled, so the effect path lands on the same
            // SpecialShootingHandler.
            GameWiring.Fill(go.GetComponent<SpecialShootingHandler>()).SpecialShootEffectPath = GamePrefabs.SpecialShootEffectPath;

            // Touch movement at speed 4, with up to five tracked touches and double taps counted
            // within 0.3 seconds.
            TapToMove move = go.AddComponent<TapToMove>();
            move.speed = 4f;
            move.maxTrackedTouches = 5;
            move.doubleTapTimeThreshold = 0.3f;
            move.doubleTapDeltaThreshold = 0.05f;
            move.sprintDragDelay = 0.5f;
            move.shootingMovementModifier = 0.7f;

            go.AddComponent<AttackTarget>().defaultPriority = 1;
            IngameTextHandler textHandler = go.AddComponent<IngameTextHandler>();
            // The player's floating text is placed on the in-level canvas, which Build creates
            // before this step.
            textHandler.uiText = text("PlayerText", level.Canvas);
            textHandler.defaultDuration = 3f;

            PlayerController controller = go.AddComponent<PlayerController>();
            controller.levelController = level.Controller;
            controller.heldGun = held;
            // The standalone gun is a separate inactive root object, not a child of the player.
            controller.standaloneGun = inactive(obj("StandaloneGun", null));

            GameWiring.Fill(health, "hitAnimationBone", "affectedBody", "bodyPosition");

            // The level controller gets the player here; beacon and levelUi read the player's
            // components later.
            level.Controller.player = go;
        }

        private static void beacon(Level level)
        {
            // The beacon starts inactive. The level controller reaches it through playerBeacon.
            GameObject go = inactive(obj("PlayerBeacon", null));
            // A touch target at the pioneer's feet, clear of the drop points a unit around him (SkillSlot).
            go.AddComponent<SphereCollider>().radius = 0.4f;
            PlayerBeacon beacon = go.AddComponent<PlayerBeacon>();
            beacon.player = level.Player;
            // The impact and warp effects are prefab instances carrying TimedDisable.
            beacon.collisionEffect = prefab("BeaconImpact", null, typeof(TimedDisable));
            beacon.warpEffect = prefab("WarpEffect", null, typeof(TimedDisable));
            beacon.trail = obj("Trail", go.transform);
            beacon.cameraScript = level.CameraFollow;
            beacon.levelController = level.Controller;
            // Delays are in seconds: the player activates after 1, the warp after 0.5, and the
            // game ends 1 after the end trigger. The beacon speed is 20.
            beacon.activatePlayerDelay = 1f;
            beacon.activateWarpDelay = 0.5f;
            beacon.beaconSpeed = 20f;
            beacon.endGameDelay = 1f;
            level.Beacon = beacon;
            level.Controller.playerBeacon = beacon;

            RoboBuddySpawner buddies = level.ControllerObject.GetComponent<RoboBuddySpawner>();
            // The robo-buddy spawner is given the same warp effect object as the beacon, not a
            // separate copy.
            buddies.warpEffect = beacon.warpEffect;
        }

        // --------------------------------------------------------------------
        // In-level UI
        // --------------------------------------------------------------------

        /// <summary>"IngameActionPanel": the attack button, the skill slots ("ActionButtons") and the joystick.</summary>
        private static void actionPanel(Level level)
        {
            GameObject panel = ui("IngameActionPanel", level.Canvas);
            IngameActionPanel actionPanel = panel.AddComponent<IngameActionPanel>();

            Button attack = button("AttackButton", panel.transform);
            // Placed by screen fractions: on a 1920x1080 screen the attack button sits at (1632,
            // 216).
            attack.transform.position = new Vector3(Screen.width * 0.85f, Screen.height * 0.2f, 0f);
            level.AttackButton = attack.gameObject.AddComponent<AttackButton>();
            level.AttackButton.uiCamera = level.UICamera;
            actionPanel.attackButton = attack.gameObject;

            level.ActionButtons = ui("ActionButtons", panel.transform);
            for (int i = 0; i < 3; i++)
            {
                Button slotButton = button("SkillSlot" + (i + 1), level.ActionButtons.transform);
                // Slots step 8% of the width from 60%. On 1920x1080 they sit at x 1152, 1305.6 and
                // 1459.2, with y 108.
                slotButton.transform.position = new Vector3(Screen.width * (0.6f + 0.08f * i), Screen.height * 0.1f, 0f);
                SkillSlot slot = slotButton.gameObject.AddComponent<SkillSlot>();
                // skillIndex counts from 0, while the object names count from 1.
                slot.skillIndex = i;
                slot.playerHealthHandler = level.Player.GetComponent<HealthHandler>();
                // The cooldown's fill and seconds show on the cooldown overlay, hidden with it when the slot is ready.
                slot.cooldownBase = ui("cooldownBase", slotButton.transform);
                slot.cooldownImage = image("cooldownImage", slot.cooldownBase.transform);
                slot.cooldownText = text("cooldownText", slot.cooldownBase.transform);
                GameWiring.Fill(slot);
                // A click calls the slot's activated method.
                slotButton.onClick.AddListener(slot.activated);
                level.SkillButtons[i] = slotButton;
            }
            // The level controller gets the parent of the three slots as skillSlotsBase.
            level.Controller.skillSlotsBase = level.ActionButtons;

            // Keyboard input gets the same three buttons, in slot order.
            KeyboardInput keys = panel.AddComponent<KeyboardInput>();
            keys.skillActionNr1 = level.SkillButtons[0];
            keys.skillActionNr2 = level.SkillButtons[1];
            keys.skillActionNr3 = level.SkillButtons[2];

            // The joystick: JoystickPlacer moves it under a new touch in the lower-left area.
            level.Joystick = ui("Joystick", panel.transform, typeof(Image));
            // The joystick starts at 15% of the width and 20% of the height, (288, 216) on a
            // 1920x1080 screen.
            level.Joystick.transform.position = new Vector3(Screen.width * 0.15f, Screen.height * 0.2f, 0f);
            level.Joystick.AddComponent<JoystickHandler>();
            ui("Stick", level.Joystick.transform, typeof(Image));
            ui("JoystickArea", panel.transform).AddComponent<JoystickPlacer>();

            // Back-wires the player built earlier: TapToMove and PlayerController get the
            // joystick, and shooting gets the attack button.
            TapToMove move = level.Player.GetComponent<TapToMove>();
            move.joystick = level.Joystick;
            move.cam = level.MainCamera;
            level.Player.GetComponent<PlayerController>().joystick = level.Joystick;
            level.Player.GetComponent<PlayerShootingHandler>().attackButton = level.AttackButton;
        }

        /// <summary>Counters (keys, rank), health bars, the robo-buddy timer, the pause button, the popup.</summary>
        private static void levelUi(Level level)
        {
            LevelController controller = level.Controller;
            Transform canvasTransform = level.Canvas;
            controller.uiCamera = level.UICamera;
            controller.ingameUiCanvas = canvasTransform;
            // GameWidgets later adds TextBoxHandler and finds this Text with
            // GetComponentInChildren, which takes the first Text under the box.
            controller.tutorialMessageBox = ui("TutorialMessageBox", canvasTransform);
            text("Text", controller.tutorialMessageBox.transform);

            // Ticket (keys) and rank each get a tween image, a counter image and a count text
            // inside the counter.
            controller.ticketTween = image("TicketTween", canvasTransform);
            controller.ticketCounter = image("TicketCounter", canvasTransform);
            controller.ticketCountText = text("KeyCount", controller.ticketCounter.transform);
            controller.rankTween = image("RankTween", canvasTransform);
            controller.rankCounter = image("RankCounter", canvasTransform);
            controller.rankCountText = text("RankCount", controller.rankCounter.transform);
            image("Background", controller.rankCounter.transform);
            image("RankIcon", controller.rankCounter.transform);

            // The templates that requestHealthElement / RequestDurationElement copy beside themselves.
            Transform bars = ui("HealthBars", canvasTransform).transform;
            HealthBarElement healthBar = inactive(ui<HealthBarElement>("HealthBarElement", bars));
            GameWiring.Fill(healthBar);
            // Health bar template with a vertical offset of 50.
            healthBar.offsetY = 50f;
            controller.healthBarPrefab = healthBar;
            DurationElement duration = inactive(ui<DurationElement>("DurationElement", bars));
            GameWiring.Fill(duration);
            controller.durationElement = duration;

            PlayerHealthHandler health = level.Player.GetComponent<PlayerHealthHandler>();
            // The player's health bar lives on the canvas, not on the player. PlayerHealthHandler
            // gets its root, fill and shield fill.
            health.healthBarRoot = ui("PlayerHealthBar", canvasTransform);
            health.healthbar = image("Fill", health.healthBarRoot.transform);
            health.shieldFill = image("ShieldFill", health.healthBarRoot.transform);

            RoboBuddySpawner buddies = level.ControllerObject.GetComponent<RoboBuddySpawner>();
            // The robo-buddy spawner's timer and its fill live on the canvas.
            buddies.roboBuddyTimer = image("RoboBuddyTimer", canvasTransform);
            buddies.roboBuddyTimerFill = image("Fill", buddies.roboBuddyTimer.transform);

            // Gets its click listener in pauseScreen and is handed to the tutorial, so both depend
            // on this step.
            level.PauseButton = ui("PauseButton", canvasTransform, typeof(Image), typeof(DelayedButton)).GetComponent<DelayedButton>();
            controller.popupScreen = LoadingScene.Popup(canvasTransform, false);
            // Starts inactive. debugCanvas later adds its handler here, and the pause menu's debug
            // button activates it.
            controller.debugCanvas = inactive(ui("DebugCanvas", canvasTransform));
        }

        /// <summary>The pause screen (PauseScreenHandler): resume, sound, music, exit, the debug button.</summary>
        private static void pauseScreen(Level level)
        {
            GameObject go = ui("PauseScreen", level.Canvas);
            PauseScreenHandler pause = go.AddComponent<PauseScreenHandler>();
            pause.controller = level.Controller;
            pause.disabledColor = Color.gray;
            pause.buttonBase = ui("Buttons", go.transform);
            Transform buttons = pause.buttonBase.transform;
            // Resume, sound, music and exit each call the matching PauseScreenHandler method.
            button("ResumeButton", buttons, pause.togglePause);
            Button sound = button("SoundButton", buttons, pause.toggleSounds);
            // Sound and music each keep their background image and a Disabled overlay, which
            // PauseScreenHandler gets to show their state.
            pause.soundButtonBg = sound.GetComponent<Image>();
            pause.soundDisabledImage = image("Disabled", sound.transform);
            Button music = button("MusicButton", buttons, pause.toggleMusic);
            pause.musicButtonBg = music.GetComponent<Image>();
            pause.musicDisabledImage = image("Disabled", music.transform);
            button("ExitButton", buttons, pause.exitGame);
            // The debug button starts hidden. It must be assigned before debugCanvas runs, because
            // that method adds its click listener.
            pause.debugButton = inactive(button("DebugButton", buttons).gameObject);
            debugCanvas(level, pause);
            pause.dimmerImage = image("Dimmer", go.transform);
            level.Controller.pauseScreen = pause;
            // The in-level pause button toggles the same pause screen as its resume button.
            level.PauseButton.onClick.AddListener(pause.togglePause);
        }

        /// <summary>
        /// The pause menu's debug canvas (DebugCanvasHandler): the debug button opens it; its buttons
        /// call the handler with the arguments an inspector would give them.
        /// </summary>
        private static void debugCanvas(Level level, PauseScreenHandler pause)
        {
            // Reuses the inactive object that levelUi stored as the controller's debug canvas.
            GameObject canvasObject = level.Controller.debugCanvas;
            DebugCanvasHandler debug = canvasObject.AddComponent<DebugCanvasHandler>();
            debug.pauseScreen = pause;
            // The lambda captures the canvas object; clicking the debug button activates it.
            pause.debugButton.GetComponent<Button>().onClick.AddListener(() => canvasObject.SetActive(true));
            Transform panel = canvasObject.transform;
            button("ResetProgressButton", panel, debug.resetProgress);
            // Fixed arguments: one level unlocked, 1000 coins added, and true for a win or false
            // for a loss.
            button("UnlockLevelButton", panel, () => debug.unlockLevels(1));
            button("UnlockItemsButton", panel, debug.unlockItems);
            button("AddCoinsButton", panel, () => debug.addCoins(1000));
            button("LevelUpButton", panel, debug.levelUp);
            button("WinButton", panel, () => debug.debugEndGame(true));
            button("LoseButton", panel, () => debug.debugEndGame(false));
            button("CompleteMissionsButton", panel, debug.completeMissions);
        }

        /// <summary>
        /// "ResultsScreen": the victory panel, the success screen (XP, coins, rank columns), the
        /// failure screen (retry / back to the menu) and the chest lottery.
        /// </summary>
        private static void resultsScreen(Level level)
        {
            // The results live on their own ResultsCanvas, separate from the in-level canvas.
            Transform canvasTransform = canvas("ResultsCanvas");
            Canvas parent = canvasTransform.GetComponent<Canvas>();
            GameObject go = ui("ResultsScreen", canvasTransform);
            ResultsScreenHandler results = go.AddComponent<ResultsScreenHandler>();
            // The results object carries an AudioSource and a PlayMusic component that starts
            // disabled.
            go.AddComponent<AudioSource>();
            PlayMusic music = go.AddComponent<PlayMusic>();
            music.enabled = false;
            results.parentCanvas = parent;

            // Starts inactive. Retry calls restartMission and continue calls continuePressed.
            FailureScreenHandler failure = inactive(ui<FailureScreenHandler>("FailureScreen", go.transform));
            label("Title", failure.transform, "RESULTS_MISSION_FAILED");
            button("RetryButton", failure.transform, failure.restartMission);
            button("ContinueButton", failure.transform, failure.continuePressed);
            results.failureScreen = failure;

            // Starts inactive. Clicking the victory panel calls displayResults.
            results.victoryPanel = inactive(ui("VictoryPanel", go.transform, typeof(Image), typeof(Button), typeof(CanvasGroup)));
            results.victoryPanel.GetComponent<Button>().onClick.AddListener(results.displayResults);
            obj<ParticleSystem>("Fireworks", results.victoryPanel.transform);
            results.VictoryText = label("VictoryText", results.victoryPanel.transform, "RESULTS_VICTORY");

            results.successScreen = inactive(ui("SuccessScreen", go.transform));
            Transform success = results.successScreen.transform;
            Button successContinue = button("ContinueButton", success, results.continuePressed);
            // The column order is Rank, Xp, Coins. GameWidgets reads index 1 for XP texts and
            // index 2 for coin texts, so reordering breaks its rows.
            results.resultCols = new TableCol[3];
            string[] columns = { "Rank", "Xp", "Coins" };
            for (int i = 0; i < 3; i++)
            {
                TableCol col = new TableCol();
                Transform colTransform = ui(columns[i] + "Col", success).transform;
                col.mainObjectivesText = text("Main", colTransform);
                col.bonusObjectivesText = text("Bonus", colTransform);
                col.enemiesText = text("Enemies", colTransform);
                col.totalText = text("Total", colTransform);
                col.totalImage = ui("TotalImage", colTransform);
                results.resultCols[i] = col;
            }
            // The objective item arrays and the hide list start empty.
            results.mainObjectives = new ResultsObjectiveItem[0];
            results.bonusObjectives = new ResultsObjectiveItem[0];
            results.ObjectsToHide = new System.Collections.Generic.List<GameObject>();
            GameWiring.Fill(results, "TokenChestLottery", "ChestOpeningTutorial");

            // The lottery is built directly on ResultsCanvas, beside the results screen rather
            // than inside it.
            results.TokenChestLottery = chestLottery(canvasTransform);
            TutorialKit.Manager(canvasTransform, level.UICamera);
            // Starts inactive. It is linked to the lottery, the success screen's continue button
            // and the lottery's continue button.
            TutorialChestOpening chestTutorial = inactive(ui<TutorialChestOpening>("ChestOpeningTutorial", canvasTransform));
            chestTutorial.TokenChestLottery = results.TokenChestLottery;
            chestTutorial.ContinueButton = successContinue.gameObject;
            chestTutorial.ContinueLotteryButton = results.TokenChestLottery.ContinueButton;
            GameWiring.Fill(chestTutorial);
            results.ChestOpeningTutorial = chestTutorial;
            // The level controller gets the finished results screen, which GameWidgets reads next.
            level.Controller.resultsScreen = results;
        }

        /// <summary>
        /// "TokenChestLottery" (inactive until the results continue): eight cards (the reveal-all
        /// discount table's size), keys and coins counters, and the first lotteries' tutorial rewards.
        /// </summary>
        private static TokenChestLottery chestLottery(Transform parent)
        {
            GameObject go = inactive(ui("TokenChestLottery", parent));
            TokenChestLottery lottery = go.AddComponent<TokenChestLottery>();
            lottery.ChestFrequencies = new System.Collections.Generic.List<ChestFrequency>();
            // Frequencies are 0.6 for the common chest and 0.2 each for rare and epic, summing to
            // 1.0.
            foreach (string chest in new[] { "ChestCommon", "ChestRare", "ChestEpic" })
            {
                lottery.ChestFrequencies.Add(new ChestFrequency { Chest = ConfigAssets.Load<Chest>("Chests/" + chest), Frequency = chest == "ChestCommon" ? 0.6f : 0.2f });
            }
            // The continue button gets a child label with the text key RESULTS_CONTINUE.
            lottery.ContinueButton = button("ContinueButton", go.transform, lottery.ContinuePressed).gameObject;
            label("Text", lottery.ContinueButton.transform, "RESULTS_CONTINUE");
            lottery.OpenAllButton = button("OpenAllButton", go.transform, lottery.ContinuePressed).gameObject;
            lottery.RevealAllButton = button("RevealAllButton", go.transform, lottery.OpenAllCardsPressed).gameObject;
            lottery.ChestMaterial = material("ChestMaterial");
            // Five fixed tutorial rewards, each a skill token in a common chest.
            lottery.HealthPackTutorialReward = tutorialReward("HealthPackIncreaseHeal");
            lottery.WeaponTutorialReward = tutorialReward("AssaultRifleBody");
            lottery.PassiveTutorialReward1 = tutorialReward("PassiveIncreasedHealth");
            lottery.PassiveTutorialReward2 = tutorialReward("PassiveCriticalChance");
            lottery.PassiveTutorialReward3 = tutorialReward("PassiveFasterMovement");
            GameWiring.Fill(lottery);
            // Every card gets a card button that calls RevealChest, an open button that calls
            // OpenChest, a chest moved by SineMovement and CFX2_AutoRotate, and a skill token.
            for (int i = 0; i < 8; i++)
            {
                GameObject card = ui("Card" + (i + 1), go.transform);
                TokenChestHandler handler = card.AddComponent<TokenChestHandler>();
                handler.Card = button("CardButton", card.transform, handler.RevealChest).gameObject;
                handler.OpenChestButton = button("OpenChestButton", card.transform, handler.OpenChest).gameObject;
                handler.Chest = ui("Chest", card.transform, typeof(SineMovement), typeof(CFX2_AutoRotate));
                handler.SkillToken = ui("SkillToken", card.transform);
                // Each card's token holds an UpgradeableSkillHandler whose rarity image list
                // starts empty.
                UpgradeableSkillHandler token = handler.SkillToken.AddComponent<UpgradeableSkillHandler>();
                token.rarityImages = new System.Collections.Generic.List<Image>();
                GameWiring.Fill(token, "upgradeButton");
                GameWiring.Fill(handler);
            }
            return lottery;
        }

        /// <summary>A tutorial lottery's fixed reward: the skill's token in a common chest, which holds it.</summary>
        private static ChestReward tutorialReward(string skill)
        {
            // Loads the common chest and "Skills/" plus the name on every call; for example,
            // "AssaultRifleBody" loads Skills/AssaultRifleBody.
            return new ChestReward { Chest = ConfigAssets.Load<Chest>("Chests/ChestCommon"), Skill = ConfigAssets.Load<Skill>("Skills/" + skill) };
        }

        /// <summary>"MissionController": objective colours, the objectives tracker and the boss health bar.</summary>
        private static void mission(Level level)
        {
            MissionController missions = obj<MissionController>("MissionController", null);
            // Three colours for mandatory objectives, with yellow for optional ones and magenta
            // for the boss.
            missions.MandatoryObjectivesColors = new System.Collections.Generic.List<Color> { Color.red, Color.blue, Color.green };
            missions.OptionalObjectivesColor = Color.yellow;
            missions.BossObjectiveColor = Color.magenta;
            GameObject tracker = ui("ObjectivesTracker", level.Canvas);
            text("ObjectiveName", tracker.transform);
            missions.ObjectivesTracker = tracker;
            // The tracker's RectTransform is kept for the tutorial, which runs after this step.
            level.ObjectivesTracker = tracker.GetComponent<RectTransform>();
            // The boss health UI holds a name text and a health bar image.
            missions.BossHealthUI = ui("BossHealthUI", level.Canvas);
            text("BossName", missions.BossHealthUI.transform);
            missions.BossHealthBar = image("BossHealthBar", missions.BossHealthUI.transform);
        }

        /// <summary>The first mission's tutorial (InGameTutorial), which turns itself off once done.</summary>
        private static void tutorial(Level level)
        {
            // Takes the camera follow, joystick, attack button, pause button and objectives
            // tracker from earlier steps, so it must run after them.
            InGameTutorial tutorial = ui<InGameTutorial>("InGameTutorial", level.Canvas);
            tutorial.cameraScript = level.CameraFollow;
            tutorial.joystick = level.Joystick;
            tutorial.attackButton = level.AttackButton.gameObject;
            tutorial.pauseButton = level.PauseButton;
            tutorial.objectivesTracker = level.ObjectivesTracker;
            // The tutorial has its own IngameTextHandler, separate from the player's floating
            // text.
            tutorial.tutorialText = ui<IngameTextHandler>("TutorialText", tutorial.transform);
            tutorial.tutorialText.uiText = text("Text", tutorial.tutorialText.transform);
            tutorial.tutorialTopStripe = image("TopStripe", tutorial.transform).gameObject;
            tutorial.tutorialBottomStripe = image("BottomStripe", tutorial.transform).gameObject;
            // The hand indicator is set up by TutorialKit with the UI camera.
            tutorial.handIndicator = TutorialKit.Hand(ui("HandIndicator", tutorial.transform, typeof(Image)), level.UICamera).gameObject;
            tutorial.joystickTutorialArrow = image("JoystickTutorialArrow", tutorial.transform).gameObject;
            GameWiring.Fill(tutorial);
        }
    }
}
