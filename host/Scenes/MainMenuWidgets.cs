// The host's builder of the MainMenu's smaller widgets: the boss holograms, the pioneer menu's tabbed pages, the coming-soon section and the decorations.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The first commit's menu widgets, each on the object its fields and comments name: the galaxy
    /// map's boss holograms; the pioneer menu (TabbedMenu) with its pages, tabs, swipe, XP bar,
    /// currency labels and bestiary, opened from the Profile panel; the coming-soon Base
    /// section (FakeMenuSection); the credits' auto-scroll, the Gear stats' containers, the galaxy
    /// grid's combined mesh, the screen fader. Art is a blank placeholder.
    /// </summary>
    internal static partial class MainMenuScene
    {
        /// <summary>The pioneer menu's pages in TabbedMenu.moveToTab's order (its events name them).</summary>
        private static readonly string[] _pioneerPages = { "PioneerStatus", "Weapons", "Combat", "Survival", "PioneerSkills", "Bestiary" };

        private static readonly string[] _pioneerPageTitles = { "PIONEER_STATUS", "PIONEER_WEAPONS", "PIONEER_COMBAT", "PIONEER_SURVIVAL", "PIONEER_SKILLS", "PIONEER_BESTIARY" };

        private static void widgets(Menu menu)
        {
            bossHologram(menu);
            pioneerMenu(menu);
            comingSoonSection(menu);
            decorations(menu);
        }

        /// <summary>A button that sounds on press (ButtonSound) before its own action.</summary>
        private static Button soundButton(string name, Transform parent, UnityAction onClick)
        {
            Button btn = button(name, parent);
            ButtonSound sound = btn.gameObject.AddComponent<ButtonSound>();
            sound.sound = SoundIds.SOUND_BUTTONS;
            btn.onClick.AddListener(sound.playSound);
            btn.onClick.AddListener(onClick);
            return btn;
        }

        // --------------------------------------------------------------------
        // The boss holograms
        // --------------------------------------------------------------------

        /// <summary>
        /// "BossHologram": its sub-object (placed before the camera by SystemViewLogicToken, shown in
        /// system view on a boss planet) holds one slowly animated model a boss type (BossTypeHint),
        /// GalaxyManager.bosses3D; generated boss fights may pick any enemy, so every enemy has one.
        /// </summary>
        private static void bossHologram(Menu menu)
        {
            BossHologram hologram = obj<BossHologram>("BossHologram", null);
            hologram.MainCamera = Camera.main;
            hologram.HologramSubObject = inactive(obj("Hologram", hologram.transform));
            List<GameObject> bosses = new List<GameObject>();
            foreach (EnemySpecs specs in ListConfig<EnemySpecs, EnemyIds>.getSpecsList())
            {
                GameObject model = obj(specs.id.ToString(), hologram.HologramSubObject.transform);
                model.AddComponent<BossTypeHint>().EnemyType = specs.id;
                renderer(obj("Mesh", model.transform));
                Animation animation = model.AddComponent<Animation>();
                animation.clip = clip("Idle");
                animation.wrapMode = WrapMode.Loop;
                model.AddComponent<AnimationSpeed>();
                model.SetActive(false);
                bosses.Add(model);
            }
            menu.Galaxy.bosses3D = bosses.ToArray();
        }

        // --------------------------------------------------------------------
        // The pioneer menu's tabbed pages
        // --------------------------------------------------------------------

        /// <summary>
        /// "PioneerMenu" (inactive): TabbedMenu over six pages stacked a screen apart, their tabs
        /// (TabHandler, tabSelected) and the swipe; the mask wipe that opens and closes it
        /// (ImageMaskAnimationHandler); the info bar flipping the level and the coins
        /// (TopbarAnimatedInfoHandler); the 3D planet helper moving in and out. The Profile panel's
        /// buttons open it at a page (moveToTab, which sends the page's event).
        /// </summary>
        private static void pioneerMenu(Menu menu)
        {
            GameObject root = ui("PioneerMenu", menu.Canvas);
            TabbedMenu tabbed = root.AddComponent<TabbedMenu>();
            tabbed.parentCanvas = menu.Canvas.GetComponent<Canvas>();
            ImageMaskAnimationHandler mask = root.AddComponent<ImageMaskAnimationHandler>();
            mask.MaskImage = image("Mask", root.transform);

            PlanetHelperScript helper = obj<PlanetHelperScript>("PlanetHelper", null);
            helper.switchSound = SoundIds.SOUND_BUTTONS;
            renderer(helper.gameObject);
            // Moveout leaves the helper in place off screen; the menu's hideMenu hides it after the move.
            mask.ObjectToHide = helper.gameObject;
            mask.hidetime = 1f;

            GameObject[] pages = new GameObject[_pioneerPages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                pages[i] = ui(_pioneerPages[i] + "Page", mask.MaskImage.transform);
                label("Title", pages[i].transform, _pioneerPageTitles[i]);
            }
            statusPage(pages[0].transform);
            CurrencyUpdater weaponsCoins = ui<CurrencyUpdater>("Coins", pages[1].transform);
            weaponsCoins.coinsText = weaponsCoins.gameObject.AddComponent<Text>();
            bestiaryPage(pages[5].transform);

            Transform tabBar = ui("Tabs", root.transform).transform;
            tabbed.tabs = new TabHandler[pages.Length];
            for (int i = 0; i < pages.Length; i++)
            {
                TabHandler tab = ui<TabHandler>(_pioneerPages[i] + "Tab", tabBar);
                tab.targetItem = pages[i];
                soundButton("Button", tab.transform, () => tabbed.tabSelected(tab));
                tabbed.tabs[i] = tab;
            }

            infoBar(root.transform);
            soundButton("CloseButton", root.transform, () =>
            {
                helper.Moveout("right");
                mask.hideMenu();
                mask.FadeMaskOut();
            });
            root.SetActive(false);

            Transform entries = ui("PioneerMenuButtons", menu.PanelByName["ProfilePanel"].transform).transform;
            for (int i = 0; i < pages.Length; i++)
            {
                int page = i;
                soundButton("Open" + _pioneerPages[i], entries, () =>
                {
                    root.SetActive(true);
                    mask.FadeMaskIn();
                    tabbed.moveToTab(page);
                    helper.MoveIn("left");
                });
            }
        }

        /// <summary>The pioneer status page: the XP bar, read from the save when it first shows (XpBarUpdater).</summary>
        private static void statusPage(Transform page)
        {
            XpBarUpdater bar = ui<XpBarUpdater>("XpBar", page);
            bar.levelNumber = text("Level", bar.transform);
            bar.nextLevelText = text("NextLevel", bar.transform);
            bar.progressImage = image("Fill", bar.transform);
        }

        /// <summary>
        /// The top info bar flipping between the level (XpBarUpdater without its optional next-level
        /// text) and the coins (CurrencyUpdater) every few seconds.
        /// </summary>
        private static void infoBar(Transform parent)
        {
            TopbarAnimatedInfoHandler bar = ui<TopbarAnimatedInfoHandler>("InfoBar", parent);
            bar.animationDuration = 0.5f;
            bar.timeBetweenChanges = 3f;
            XpBarUpdater level = ui<XpBarUpdater>("LevelInfo", bar.transform);
            level.levelNumber = text("Level", level.transform);
            level.progressImage = image("Fill", level.transform);
            CurrencyUpdater coins = ui<CurrencyUpdater>("CoinsInfo", bar.transform);
            coins.coinsText = text("Coins", coins.transform);
            bar.informationsToShow = new[] { level.gameObject, coins.gameObject };
        }

        /// <summary>
        /// The bestiary page: a BestiaryButton an enemy (a tap selects it and deselects the others)
        /// and the enemy's 3D model, rendered into the page's image (RuntimeRenderTexture) by a
        /// drifting camera (RandomUI2DMovement), cycling its idle, run and attack clips
        /// (AnimationRotator reads them from its AI and attack handlers, which stay off). The 3D
        /// showcase is active while the page is (LinkActiveState).
        /// </summary>
        private static void bestiaryPage(Transform page)
        {
            GameObject showcase = inactive(obj("BestiaryShowcase", null));
            Camera camera = obj<Camera>("BestiaryCamera", showcase.transform);
            camera.transform.localPosition = new Vector3(0f, 1f, -5f);
            camera.gameObject.AddComponent<RandomUI2DMovement>().useOnCamera = true;

            GameObject model = obj("EnemyModel", showcase.transform, typeof(BoxCollider));
            renderer(obj("Mesh", model.transform));
            Animation animation = model.AddComponent<Animation>();
            AIHandler ai = model.AddComponent<AIHandler>();
            ai.idle = clip("Idle", 1f);
            ai.idle.wrapMode = WrapMode.Loop;
            ai.run = clip("Run", 1f);
            ai.run.wrapMode = WrapMode.Loop;
            ai.enabled = false;
            ShootingHandler attack = model.AddComponent<ShootingHandler>();
            attack.attackAnimation = clip("Attack", 1f);
            attack.enabled = false;
            foreach (AnimationClip animationClip in new[] { ai.idle, ai.run, attack.attackAnimation })
            {
                animation.AddClip(animationClip, animationClip.name);
            }
            animation.clip = ai.idle;
            model.AddComponent<AnimationRotator>();

            RuntimeRenderTexture render = ui<RuntimeRenderTexture>("EnemyImage", page);
            render.RenderCamera = camera;
            render.outPutImage = render.gameObject.AddComponent<RawImage>();
            page.gameObject.AddComponent<LinkActiveState>().linkedObjects = new[] { showcase };

            Transform list = ui("Enemies", page).transform;
            List<BestiaryButton> buttons = new List<BestiaryButton>();
            foreach (EnemySpecs specs in ListConfig<EnemySpecs, EnemyIds>.getSpecsList())
            {
                Button enemyButton = button(specs.id.ToString(), list);
                BestiaryButton bestiary = enemyButton.gameObject.AddComponent<BestiaryButton>();
                bestiary.bgImage = enemyButton.GetComponent<Image>();
                bestiary.bgImage.color = Color.white;
                bestiary.iconImage = image("Icon", enemyButton.transform);
                bestiary.iconImage.color = Color.gray;
                enemyButton.onClick.AddListener(() =>
                {
                    buttons.ForEach(b => b.deselect());
                    bestiary.select();
                });
                buttons.Add(bestiary);
            }
        }

        // --------------------------------------------------------------------
        // The coming-soon section
        // --------------------------------------------------------------------

        /// <summary>
        /// "BaseSectionButton" below the navigation bar's sections: the base is not in the menu yet
        /// (only the console loads it), so the section shows its "coming soon" panel for a while
        /// (FakeMenuSection) and sends its event. The panel's text pulses (ScalePulse).
        /// </summary>
        private static void comingSoonSection(Menu menu)
        {
            GameObject panelObject = ui("BaseInfoPanel", menu.Canvas, typeof(CanvasGroup));
            MenuPanel panel = panelObject.AddComponent<MenuPanel>();
            panel.ObjectsVisibleWithThisPanel = new List<GameObject>();
            Text info = label("Text", panelObject.transform, "COMING_SOON");
            ScalePulse pulse = info.gameObject.AddComponent<ScalePulse>();
            pulse.amount = 0.5f;
            pulse.alpha = 0.5f;
            pulse.alphaSpeed = 3f;
            panelObject.SetActive(false);

            Transform bar = menu.NavigationBar.transform;
            FakeMenuSection section = null;
            Button sectionButton = soundButton("BaseSectionButton", bar, () =>
            {
                section.ShowInfoPanel();
                section.SendSWRVEEvent("menu.enterBase");
            });
            section = sectionButton.gameObject.AddComponent<FakeMenuSection>();
            section.SectionInfoPanel = panel;
            sectionButton.transform.localPosition = new Vector3(0f, -120f * _sections.Length, 0f);
            label("SectionName", sectionButton.transform, "MENU_BASE");
        }

        // --------------------------------------------------------------------
        // Smaller widgets on the panels already built
        // --------------------------------------------------------------------

        /// <summary>
        /// The credits' scrolling list (ScrollRectAutoScroll); the Gear stats' containers
        /// (SkillStatsContainer); the Gear panel's skill-selection animator (MainMenuCharacterPanel:
        /// a slot shows the selection, Equip hides it); the mini leaderboard passing swipes to the
        /// galaxy map (DragSender); the galaxy grid's lines merged into one mesh (MeshCombine, with
        /// MeshTools' weld settings); the menu's fade in from black (FadeInOut).
        /// </summary>
        private static void decorations(Menu menu)
        {
            PlayerPanelHandler profile = menu.PanelByName["ProfilePanel"].GetComponent<PlayerPanelHandler>();
            GameObject scroll = ui("CreditsList", profile.creditsPanel.transform, typeof(ScrollRect));
            scroll.AddComponent<ScrollRectAutoScroll>().scrollSpeed = 0.05f;
            ui("Content", scroll.transform);

            foreach (GameObject stat in menu.Gear.statsContainers)
            {
                SkillStatsContainer container = stat.AddComponent<SkillStatsContainer>();
                container.skillCurrentText = stat.transform.Find("StatValue").GetComponent<Text>();
                container.rectTrans = stat.transform.Find("FillBg/Fill").GetComponent<RectTransform>();
                container.isActive = true;
            }

            Transform gear = menu.Gear.transform;
            gear.gameObject.AddComponent<Animator>();
            MainMenuCharacterPanel character = gear.gameObject.AddComponent<MainMenuCharacterPanel>();
            foreach (GameObject slot in menu.Gear.activeSkillSelector.activeSkillButtons)
            {
                slot.GetComponent<Button>().onClick.AddListener(character.showSkills);
            }
            menu.Gear.activeSkillSelector.equipButton.GetComponent<Button>().onClick.AddListener(character.hideSkills);

            DragSender drag = menu.MiniLeaderboard.gameObject.AddComponent<DragSender>();
            drag.targetGameObject = menu.GalaxyUI.gameObject;

            Material lines = material("GridLines");
            Mesh line = quad();
            for (int i = 0; i < 3; i++)
            {
                GameObject lineObject = obj("Line" + (i + 1), menu.GalaxyGrid.transform);
                lineObject.transform.localPosition = new Vector3(0f, i * 10f, 0f);
                lineObject.AddComponent<MeshFilter>().sharedMesh = line;
                renderer(lineObject, lines);
            }
            menu.GalaxyGrid.AddComponent<MeshCombine>();
            MeshTools tools = menu.GalaxyGrid.AddComponent<MeshTools>();
            tools.mesh = line;
            tools.threshold = 0.0001f;
            tools.bucketStep = 1f;

            image("ScreenFader", menu.Canvas).gameObject.AddComponent<FadeInOut>();
        }

        /// <summary>A blank quad (placeholder art) for the grid's lines.</summary>
        private static Mesh quad()
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new[] { new Vector3(-50f, 0f, 0f), new Vector3(50f, 0f, 0f), new Vector3(50f, 0.1f, 0f), new Vector3(-50f, 0.1f, 0f) };
            mesh.triangles = new[] { 0, 2, 1, 0, 3, 2 };
            return mesh;
        }
    }
}
