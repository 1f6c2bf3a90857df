// The host's builder of the "BaseBuilding" scene: the base's slots and buildings, the player who walks among them, the base UI.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using static Host.SceneKit;

namespace Host
{
    public static partial class Scenes
    {
        static partial void registerBaseBuilding()
        {
            BaseScene.RegisterAssets();
            EngineHost.RegisterScene(BaseScene.SceneName, BaseScene.Build);
        }
    }

    /// <summary>
    /// Plays the part of a Unity persistent listener on a Button (target object + method name), for
    /// buttons inside prefabs: the target is a field, so Instantiate points it into the copy.
    /// The method is sent as GameObject.SendMessage, as an inspector listener can do.
    /// </summary>
    public class ButtonMessage : MonoBehaviour
    {
        public Component target;
        public string method;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(send);
        }

        private void send()
        {
            target.gameObject.SendMessage(method);
        }
    }

    /// <summary>
    /// BaseBuilding, reached by the console's openBaseBuilding. PlayerBeacon drops, lands
    /// the player and calls ActivateBaseSlots on "BaseController" (its values: src/Data/BaseController.json).
    /// The player walks with the joystick (JoystickPlacer over the lower left of the screen, TapToMove,
    /// ThirdPersonCharacter); a slot within its ProximityValue is selected and the base canvas shows
    /// its buttons: Build (the buildings list), Upgrade (the upgrade panel), Cancel, Complete now.
    /// </summary>
    public static class BaseScene
    {
        public const string SceneName = "BaseBuilding";

        /// <summary>Where the beacon lands the player: the config's BaseCenter.</summary>
        public static readonly Vector3 LandingPoint = new Vector3(50f, 0f, 75f);

        /// <summary>How near (units) the player must stand to a slot to select it (slot prefab's inspector value).</summary>
        public const float SlotProximity = 1.5f;

        private static GameObject _standardSlot;
        private static GameObject _defenceSlot;
        private static GameObject _buildingElement;
        private static GameObject _effect;

        /// <summary>The buildings' prefabs and material that BaseController.json names by Resources path, and the scene's prefabs.</summary>
        public static void RegisterAssets()
        {
            foreach (string name in new[] { "CrystalMine1", "CrystalMine2", "DefenseTurret1", "DefenseTurretDestroyed" })
            {
                GameObject building = prefab(name, "Prefabs/Base/" + name);
                building.tag = "BaseBuilding";
                renderer(building);
            }
            material("BuildingInProgress", "Materials/Base/BuildingInProgress");

            _standardSlot = slotPrefab("StandardSlot");
            _defenceSlot = slotPrefab("DefenceSlot");
            _buildingElement = buildingElementPrefab();
            _effect = prefab("BeaconEffect", null);
        }

        public static void Build()
        {
            // Cameras: the main camera follows the player; the UI camera maps the screen onto the
            // overlay canvases (one unit a pixel), as the joystick's point conversions expect.
            GameObject mainCamera = obj("Main Camera", null, typeof(Camera), typeof(CameraFollow));
            mainCamera.tag = "MainCamera";
            CameraFollow follow = mainCamera.GetComponent<CameraFollow>();
            Camera uiCamera = obj<Camera>("UICamera", null);
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = Screen.height * 0.5f;
            uiCamera.transform.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, -100f);
            obj<EventSystem>("EventSystem", null);

            Transform hud = canvas("HUD");
            // An overlay canvas sits at the screen's centre, so its children's positions are pixels.
            hud.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            GameObject joystick = joystickArea(hud);
            GameObject player = playerObject(mainCamera.GetComponent<Camera>(), joystick);
            follow.player = player.transform;
            follow.playerObject = player;

            BaseController controller = obj<BaseController>("BaseController", null);
            ConfigAssets.FillComponent(controller, "BaseController");
            controller.StandardSlotPrefab = _standardSlot;
            controller.DefenceSlotPrefab = _defenceSlot;
            controller.ResourceAmountText = text("ResourceAmountText", hud);
            controller.CoinAmountText = text("CoinAmountText", hud);
            controller.PlayerLevelText = text("PlayerLevelText", hud);
            text("DEBUGTXT", hud);
            baseCanvas(controller);

            beacon(player, follow);
        }

        // --------------------------------------------------------------------
        // The player, the beacon, the joystick
        // --------------------------------------------------------------------

        /// <summary>The player (inactive until the beacon lands it): TapToMove drives ThirdPersonCharacter by the joystick.</summary>
        private static GameObject playerObject(Camera camera, GameObject joystick)
        {
            GameObject player = obj("Player", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(ThirdPersonCharacter));
            player.SetActive(false);
            player.tag = "Player";
            player.layer = LayerMask.NameToLayer("Player");
            player.GetComponent<Rigidbody>().isKinematic = true;
            player.GetComponent<Rigidbody>().useGravity = false;

            HealthHandler health = player.AddComponent<HealthHandler>();
            health.type = HealthType.TYPE_FRIENDLY;
            health.healthBase = 100f;

            // TapToMove needs an AttackHandler on the player; the base has nothing to shoot at.
            ShootingHandler shooting = player.AddComponent<ShootingHandler>();
            shooting.weaponId = WeaponIds.WEAPON_PLAYER_LAUNCHER;

            TapToMove move = player.AddComponent<TapToMove>();
            move.cam = camera;
            move.joystick = joystick;
            move.maxTrackedTouches = 5;
            move.sprintDragDelay = 0.5f;
            move.shootingMovementModifier = 0.5f;
            return player;
        }

        /// <summary>JoystickPlacer over the screen, and the "Joystick" it places under a touch in the lower left.</summary>
        private static GameObject joystickArea(Transform hud)
        {
            RectTransform area = ui("JoystickArea", hud, typeof(JoystickPlacer)).GetComponent<RectTransform>();
            area.anchorMin = Vector2.zero;
            area.anchorMax = Vector2.one;
            area.sizeDelta = Vector2.zero;

            GameObject joystick = ui("Joystick", area, typeof(Image), typeof(JoystickHandler));
            RectTransform stick = joystick.GetComponent<RectTransform>();
            stick.anchorMin = Vector2.zero;
            stick.anchorMax = Vector2.zero;
            stick.sizeDelta = new Vector2(200f, 200f);
            // Resting in the lower left, where a drag that starts on it is taken by JoystickPlacer.
            stick.anchoredPosition = new Vector2(Screen.width * 0.15f, Screen.height * 0.2f);
            image("Stick", joystick.transform);
            return joystick;
        }

        /// <summary>The beacon falls from above the base centre and lands the player there.</summary>
        private static void beacon(GameObject player, CameraFollow follow)
        {
            GameObject beaconObject = obj("PlayerBeacon", null);
            beaconObject.transform.position = LandingPoint + Vector3.up * 10f;
            PlayerBeacon beacon = beaconObject.AddComponent<PlayerBeacon>();
            beacon.player = player;
            beacon.cameraScript = follow;
            beacon.trail = obj("Trail", beaconObject.transform);
            beacon.collisionEffect = _effect;
            beacon.warpEffect = _effect;
            beacon.beaconSpeed = 20f;
            beacon.activatePlayerDelay = 0.5f;
            beacon.activateWarpDelay = 0.3f;
        }

        // --------------------------------------------------------------------
        // The base UI
        // --------------------------------------------------------------------

        /// <summary>
        /// The canvas shown while a slot is selected: the B/U/CN/C buttons, the upgrade panel, the
        /// complete-now panel and the buildings list. The Build button's listener is
        /// SendMessage("ShowBuildingsList") on the controller (the list's only opener).
        /// </summary>
        private static void baseCanvas(BaseController controller)
        {
            Transform canvasTransform = canvas("BaseCanvas");
            controller.BaseCanvas = canvasTransform.GetComponent<Canvas>();

            controller.BButton = button("BButton", canvasTransform, () => controller.gameObject.SendMessage("ShowBuildingsList")).gameObject;
            label("Text", controller.BButton.transform, "BASE_BUILD");
            controller.UButton = button("UButton", canvasTransform, controller.ShowUpgradePanel).gameObject;
            label("Text", controller.UButton.transform, "BUTTON_UPGRADE");
            controller.CNButton = button("CNButton", canvasTransform, () => controller.CompleteBuildingNow()).gameObject;
            label("Text", controller.CNButton.transform, "BASE_COMPLETE_NOW");
            controller.CButton = button("CButton", canvasTransform, controller.CancelBuilding).gameObject;
            label("Text", controller.CButton.transform, "BASE_CANCEL");

            GameObject upgrade = buildingPanel("UpgradeBuildingPanel", canvasTransform, false);
            BaseBuildingPanel upgradePanel = upgrade.GetComponent<BaseBuildingPanel>();
            upgradePanel.BuildUpgradeButton.onClick.AddListener(upgradePanel.UpgradePressed);
            controller.UpgradeBuildingPanel = inactive(upgrade);

            GameObject inProgress = ui("UpgradeInProgressPanel", canvasTransform, typeof(BaseBuildingCompleteNowPanel));
            BaseBuildingCompleteNowPanel completeNow = inProgress.GetComponent<BaseBuildingCompleteNowPanel>();
            completeNow.BaseController = controller;
            completeNow.MainText = text("MainText", inProgress.transform);
            completeNow.Button = button("CompleteButton", inProgress.transform, completeNow.CompleteForHcButtonPressed);
            completeNow.ButtonText = text("Text", completeNow.Button.transform);
            controller.UpgradeInProgressPanel = inactive(inProgress);

            GameObject scroll = ui("BuildingsScroll", canvasTransform);
            controller.BuildingsScroll = scroll;
            controller.BuildingsContainer = ui("BuildingsContainer", scroll.transform);
            controller.BuildingsContainerNoElementsText = inactive(label("NoElementsText", scroll.transform, "BASE_NO_BUILDINGS"));
            controller.BuildingsContainerElementPrefab = _buildingElement;
            scroll.SetActive(false);

            canvasTransform.gameObject.SetActive(false);
        }

        /// <summary>A BaseBuildingPanel with its texts, cost images and its Build/Upgrade button (child "Text").</summary>
        private static GameObject buildingPanel(string name, Transform parent, bool asPrefab)
        {
            GameObject root = asPrefab ? prefab(name, null) : ui(name, parent);
            if (asPrefab)
            {
                root.AddComponent<RectTransform>();
            }
            BaseBuildingPanel panel = root.AddComponent<BaseBuildingPanel>();
            Transform t = root.transform;
            panel.MainPanel = root;
            panel.BuildingIcon = image("Icon", t);
            panel.BuildingName = text("Name", t);
            panel.BuildingDescription = text("Description", t);
            panel.BuildingTime = text("Time", t);
            panel.Resource1Image = image("CrystalIcon", t);
            panel.Resource1Amount = text("Crystals", t);
            panel.Resource2Image = image("CoinIcon", t);
            panel.Resource2Amount = text("Coins", t);
            panel.BuildUpgradeButton = button("BuildUpgradeButton", t);
            text("Text", panel.BuildUpgradeButton.transform);
            return root;
        }

        /// <summary>An entry of the buildings list: its button sends BuildPressed to its own panel.</summary>
        private static GameObject buildingElementPrefab()
        {
            GameObject element = buildingPanel("BuildingElement", null, true);
            BaseBuildingPanel panel = element.GetComponent<BaseBuildingPanel>();
            ButtonMessage call = panel.BuildUpgradeButton.gameObject.AddComponent<ButtonMessage>();
            call.target = panel;
            call.method = "BuildPressed";
            return element;
        }

        /// <summary>
        /// A slot: "Area" (BaseSlotActivityHandler, its MeshRenderer; selected when the player is within
        /// SlotProximity) and "Debugs" with the handler's debug TextMeshes.
        /// </summary>
        private static GameObject slotPrefab(string name)
        {
            GameObject slot = prefab(name, null);
            GameObject area = obj("Area", slot.transform);
            renderer(area);
            BaseSlotActivityHandler handler = area.AddComponent<BaseSlotActivityHandler>();
            handler.ActiveMaterial = material("SlotSelected");
            handler.ProximityValue = SlotProximity;

            Transform debugs = obj("Debugs", slot.transform).transform;
            handler.TextId = obj<TextMesh>("Id", debugs);
            handler.TextTier = obj<TextMesh>("Tier", debugs);
            handler.TextType = obj<TextMesh>("Type", debugs);
            handler.TextLevel = obj<TextMesh>("Level", debugs);
            handler.TextState = obj<TextMesh>("State", debugs);
            handler.TextInfo = obj<TextMesh>("Info", debugs);
            handler.TextName = obj<TextMesh>("Name", debugs);
            handler.TextBuildingTime = inactive(obj<TextMesh>("BuildingTime", debugs));
            return slot;
        }
    }
}
