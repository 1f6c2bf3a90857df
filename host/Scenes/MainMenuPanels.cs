// The host's builder of the MainMenu's section panels: Gear, Weapons, Skills, Tournament, the shop, the end-of-season panel and the planet progress indicator.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The panels of the menu jobs: each object named and wired as its script finds or is
    /// handed it, blank art. Tiles of upgradeable skills share one layout (UpgradeableSkillHandler).
    /// </summary>
    internal static partial class MainMenuScene
    {
        /// <summary>The active skills the Gear selector lists (PLAYER_SKILL_NONE is what an empty slot holds).</summary>
        private static readonly SkillIds[] _gearSkills =
        {
            SkillIds.PLAYER_SKILL_NONE, SkillIds.PLAYER_SKILL_GRENADE, SkillIds.PLAYER_SKILL_TURRET_BASIC,
            SkillIds.PLAYER_SKILL_HEALTH_PACK, SkillIds.PLAYER_SKILL_AIR_STRIKE, SkillIds.PLAYER_SKILL_CHARGE,
            SkillIds.PLAYER_SKILL_FRAG_MINEFIELD,
        };

        /// <summary>The Weapons panel's guns, in the order of its buttons and 3D models.</summary>
        private static readonly WeaponIds[] _menuWeapons =
        {
            WeaponIds.WEAPON_PLAYER_DEFAULT, WeaponIds.WEAPON_PLAYER_FLAMER, WeaponIds.WEAPON_PLAYER_SHOTGUN,
            WeaponIds.WEAPON_PLAYER_HAND_CANNON, WeaponIds.WEAPON_PLAYER_LASER_GUN, WeaponIds.WEAPON_PLAYER_TESLA_GUN,
        };

        /// <summary>
        /// Assets the menu loads by Resources path: the upgrade fireworks and the active skills' prefabs
        /// (GearsPanelHandler reads its stats from them). A path some other builder registered is kept.
        /// </summary>
        private static void menuAssets()
        {
            // The fireworks are registered only when the path loads nothing, so calling this
            // twice, or after another builder has filled the path, leaves a single asset under it.
            if (Resources.Load("Effects/Particles/VFX_UI_Fireworks") == null)
            {
                prefab("VFX_UI_Fireworks", "Effects/Particles/VFX_UI_Fireworks", typeof(ParticleSystem));
            }
            // Covers all seven entries of _gearSkills, PLAYER_SKILL_NONE included. An id with no
            // specs, or with an empty resourcePath, is passed over and gets no prefab.
            foreach (SkillIds id in _gearSkills)
            {
                SkillSpecs specs = ListConfig<SkillSpecs, SkillIds>.getSpecs(id);
                // Three tests in order: specs exist, a path is set, and nothing is loaded there
                // yet. The last test keeps a prefab that another builder has already put under the
                // same path.
                if (specs != null && !string.IsNullOrEmpty(specs.resourcePath) && Resources.Load(specs.resourcePath) == null)
                {
                    // The prefab is named after the enum id and registered under the specs' own
                    // path. PLAYER_SKILL_GRENADE, for example, gives an object named
                    // "PLAYER_SKILL_GRENADE" at whatever resourcePath its SkillSpecs holds.
                    prefab(id.ToString(), specs.resourcePath);
                }
            }
        }

        // --------------------------------------------------------------------
        // Gear
        // --------------------------------------------------------------------

        /// <summary>
        /// GearsPanelHandler: the skill's name, description, stats and upgrade tree, the 3D models
        /// (camera, then the models in its order) and the active skill selector (three slots, the
        /// other skills, the equip button).
        /// </summary>
        private static void gearPanel(Menu menu, Transform panel)
        {
            // The handler sits on the section panel itself. menu.Gear keeps a reference to it so
            // other menu pieces can reach it, and the navigation bar is shared from the Menu.
            GearsPanelHandler gear = panel.gameObject.AddComponent<GearsPanelHandler>();
            menu.Gear = gear;
            gear.menuNavigationBar = menu.NavigationBar;
            gear.rightPanelHeader = text("SkillName", panel);
            gear.skillDescription = text("SkillDescription", panel);
            gear.tokenName = typewriter("TokenName", panel);
            gear.tokenDescription = typewriter("TokenDescription", panel);

            gear.statsPanel = ui("Stats", panel);
            // The array length fixes the number of stat rows at four. Each row holds a name and a
            // value text, plus a FillBg image with both fills nested under it, so the fills sit
            // inside the bar background.
            gear.statsContainers = new GameObject[4];
            for (int i = 0; i < gear.statsContainers.Length; i++)
            {
                GameObject stat = ui("Stat" + (i + 1), gear.statsPanel.transform);
                text("StatName", stat.transform);
                text("StatValue", stat.transform);
                Image fillBg = image("FillBg", stat.transform);
                image("Fill", fillBg.transform);
                image("UpgradeFill", fillBg.transform);
                gear.statsContainers[i] = stat;
            }

            Transform tree = ui("Tree", panel).transform;
            // Six upgrade-tree tiles. Each is the shared skillTile layout, with a click that
            // selects its tree index on the handler.
            gear.skillTreeElements = new GameObject[6];
            for (int i = 0; i < gear.skillTreeElements.Length; i++)
            {
                UpgradeableSkillHandler tile = skillTile("TreeSkill" + (i + 1), tree);
                // The loop variable is copied before the lambda captures it. A C# for-variable is
                // shared across iterations, so without the copy every tile would call
                // selectTreeSkill(6) once the loop had ended.
                int index = i;
                tile.GetComponent<Button>().onClick.AddListener(() => gear.selectTreeSkill(index));
                gear.skillTreeElements[i] = tile.gameObject;
            }

            // Models in GearsPanelHandler's order: healpack, airstrike, charge, fragmine, turret, grenade.
            gear.skills3D = obj("Skills3D", panel);
            // The camera is the first child of Skills3D and the Models group the second. The model
            // objects are created in the order listed, and each gets a Mesh child with a renderer.
            obj<Camera>("Skills3DCamera", gear.skills3D.transform);
            Transform models = obj("Models", gear.skills3D.transform).transform;
            foreach (string model in new[] { "HealthPack", "AirStrike", "Charge", "FragMinefield", "Turret", "Grenade" })
            {
                GameObject go = obj(model, models);
                renderer(obj("Mesh", go.transform));
                // Every model starts inactive, so no skill model is visible until something
                // activates one.
                go.SetActive(false);
            }
            // The 3D view is a RawImage on the panel. The rotator sits on a child that also
            // carries an Image, because Unity UI pointer events reach only objects with a
            // raycastable Graphic.
            gear.skills3DImage = ui("Skills3DImage", panel, typeof(RawImage));
            ui("SkillRotator", gear.skills3DImage.transform, typeof(Image), typeof(ObjectInputRotator));

            // The selector and the gear handler are given references to each other, so each can
            // call the other.
            MenuActiveSkillSelector selector = ui<MenuActiveSkillSelector>("SkillSelector", panel);
            gear.activeSkillSelector = selector;
            selector.gearsPanelHandler = gear;
            selector.disactiveIconColor = Color.gray;
            // One definition per gear skill, in the same order, so definition i is _gearSkills[i].
            // Only skillId is filled in; every other field keeps its default.
            selector.skillsDefinitions = new MenuActiveSkillSelector.SkillDefinition[_gearSkills.Length];
            for (int i = 0; i < _gearSkills.Length; i++)
            {
                selector.skillsDefinitions[i].skillId = _gearSkills[i];
            }

            Transform slots = ui("ActiveSlots", selector.transform).transform;
            // Three equipped-skill slots. The slot index is copied for the same closure reason as
            // the tree tiles, so slot 2 calls selectActiveSkill(2).
            selector.activeSkillButtons = new GameObject[3];
            for (int i = 0; i < selector.activeSkillButtons.Length; i++)
            {
                int slot = i;
                Button slotButton = button("ActiveSkillButton" + (i + 1), slots, () => selector.selectActiveSkill(slot));
                image("IconImage", slotButton.transform);
                inactive(ui("SelectionEffect", slotButton.transform));
                selector.activeSkillButtons[i] = slotButton.gameObject;
            }

            Transform others = ui("Skills", selector.transform).transform;
            // One button fewer than the skill list: seven gear skills give six selector buttons,
            // indices 0 to 5.
            selector.skillSelectorButtons = new GameObject[_gearSkills.Length - 1];
            for (int i = 0; i < selector.skillSelectorButtons.Length; i++)
            {
                int index = i;
                Button skillButton = button("SkillButton" + (i + 1), others, () => selector.selectSkill(index));
                // Buttons are laid out in a row 120 units apart, so the sixth button sits at x =
                // 600.
                skillButton.transform.localPosition = new Vector3(i * 120f, 0f, 0f);
                image("IconImage", skillButton.transform);
                image("BackgroundCircle", skillButton.transform);
                inactive(ui("SelectionEffect", skillButton.transform));
                // The lock overlay and its text start hidden. Each button's SelectionEffect is
                // also created inactive.
                GameObject locked = inactive(ui("Lock", skillButton.transform));
                text("Text", locked.transform);
                selector.skillSelectorButtons[i] = skillButton.gameObject;
            }
            // The equip button is placed among the skill buttons and calls the selector's
            // equipButtonPressed. It starts inactive.
            Button equip = button("EquipButton", others, selector.equipButtonPressed);
            label("Text", equip.transform, "BUTTON_EQUIP");
            selector.equipButton = inactive(equip.gameObject);
        }

        // --------------------------------------------------------------------
        // Weapons
        // --------------------------------------------------------------------

        /// <summary>
        /// WeaponMenuUpdater: one WeaponSelectionButton a gun (with its equip button), the gun's four
        /// part tiles, four stat bars and the row of 3D models.
        /// </summary>
        private static void weaponsPanel(Menu menu, Transform panel)
        {
            WeaponMenuUpdater weapons = panel.gameObject.AddComponent<WeaponMenuUpdater>();
            weapons.menuNavigationBar = menu.NavigationBar;
            // Clone gives the handler its own array. Changes the handler makes to WeaponIds do not
            // reach the shared _menuWeapons table, which the loops below still read.
            weapons.WeaponIds = (WeaponIds[])_menuWeapons.Clone();
            weapons.WeaponNameText = text("WeaponName", panel);
            weapons.WeaponDescText = text("WeaponDescription", panel);
            weapons.tokenName = typewriter("TokenName", panel);
            weapons.tokenDescription = typewriter("TokenDescription", panel);

            weapons.Weapons3D = obj("Weapons3D", panel);
            // One model object per gun, named after its WeaponIds value and in _menuWeapons order.
            // This matches the button order built further down.
            foreach (WeaponIds id in _menuWeapons)
            {
                GameObject model = obj(id.ToString(), weapons.Weapons3D.transform);
                renderer(obj("Mesh", model.transform));
            }
            // The weapons handler's field for the 3D view is called skills3DImage. It is wired to
            // this panel's own RawImage, with a rotator child built as in the Gear panel.
            weapons.skills3DImage = ui("Weapons3DImage", panel, typeof(RawImage));
            ui("WeaponRotator", weapons.skills3DImage.transform, typeof(Image), typeof(ObjectInputRotator));

            Transform buttons = ui("WeaponButtons", panel).transform;
            // Six buttons, one per gun in _menuWeapons, named WeaponButton1 to WeaponButton6. Each
            // WeaponSelectionButton uses the button's own Image as its background.
            for (int i = 0; i < _menuWeapons.Length; i++)
            {
                Button weaponButton = button("WeaponButton" + (i + 1), buttons);
                WeaponSelectionButton selection = weaponButton.gameObject.AddComponent<WeaponSelectionButton>();
                Transform t = weaponButton.transform;
                selection.BackgroundImage = weaponButton.GetComponent<Image>();
                selection.WeaponIcon = image("WeaponIcon", t);
                selection.EquippedCircle = inactive(ui("EquippedCircle", t));
                selection.SelectionEffect = inactive(ui("SelectionEffect", t));
                selection.Lock = inactive(ui("Lock", t));
                selection.LockText = text("Text", selection.Lock.transform);
                // Each gun button has its own equip button as a child. It starts inactive, and no
                // click listener is added to it here.
                Button equip = button("EquipButton", t);
                label("Text", equip.transform, "BUTTON_EQUIP");
                selection.EquipButton = inactive(equip.gameObject);
            }

            Transform parts = ui("WeaponSkills", panel).transform;
            // The four weapon-part tiles are stored on the Menu, not on WeaponMenuUpdater. They
            // reuse the skillTile layout.
            menu.WeaponSkillTiles = new UpgradeableSkillHandler[4];
            for (int i = 0; i < menu.WeaponSkillTiles.Length; i++)
            {
                menu.WeaponSkillTiles[i] = skillTile("WeaponSkill" + (i + 1), parts);
            }

            Transform bars = ui("WeaponStats", panel).transform;
            // Four stat bars, each with name and value texts and two fill images. The fills are
            // direct children of the bar here, unlike the Gear panel's nested FillBg layout.
            weapons.WeaponStatBars = new WeaponStatBar[4];
            for (int i = 0; i < weapons.WeaponStatBars.Length; i++)
            {
                WeaponStatBar bar = ui<WeaponStatBar>("StatBar" + (i + 1), bars);
                bar.StatText = text("StatName", bar.transform);
                bar.StatValue = text("StatValue", bar.transform);
                bar.CurrentFill = image("Fill", bar.transform);
                bar.UpgradeFill = image("UpgradeFill", bar.transform);
                weapons.WeaponStatBars[i] = bar;
            }
        }

        // --------------------------------------------------------------------
        // Skills
        // --------------------------------------------------------------------

        /// <summary>
        /// SkillMenuUpdater with seven tiles (a category's passive skills), the selected skill's
        /// details, and the Offensive / Defensive / Utility tabs with their ribbon (SkillsNavigation).
        /// </summary>
        private static void skillsPanel(Menu menu, Transform panel)
        {
            Transform tabs = ui("SkillTabs", panel).transform;
            SkillsNavigation navigation = tabs.gameObject.AddComponent<SkillsNavigation>();
            // The ribbon is an Image under the tab row. Its transform is what SkillsNavigation is
            // given as the marker for the active section.
            navigation.activeSectionRibbon = image("Ribbon", tabs).transform;

            GameObject menuObject = ui("SkillMenu", panel);
            SkillMenuUpdater skills = menuObject.AddComponent<SkillMenuUpdater>();
            skills.menuNavigationBar = menu.NavigationBar;
            skills.itemIcon = image("ItemIcon", menuObject.transform);
            skills.itemName = text("ItemName", menuObject.transform);
            skills.itemLevel = text("ItemLevel", menuObject.transform);
            skills.itemDesc = text("ItemDescription", menuObject.transform);
            skills.itemRarity = text("ItemRarity", menuObject.transform);
            skills.lockIcon = inactive(ui("Lock", menuObject.transform));
            // The seven tiles below are parented under this CanvasGroup. They are not put into any
            // array here.
            skills.tokensCanvasGroup = ui<CanvasGroup>("Tokens", menuObject.transform);
            for (int i = 0; i < 7; i++)
            {
                skillTile("SkillTile" + (i + 1), skills.tokensCanvasGroup.transform);
            }

            string[] names = { "OffensiveTab", "DefensiveTab", "UtilityTab" };
            for (int i = 0; i < names.Length; i++)
            {
                // Copied per iteration so each tab passes its own category to
                // ChangeDisplayedSkills: 0 for Offensive, 1 for Defensive, 2 for Utility.
                int category = i;
                Button tab = button(names[i], tabs);
                // Tabs are placed 200 units apart, at x = 0, 200 and 400.
                tab.transform.localPosition = new Vector3(i * 200f, 0f, 0f);
                // Each click does two things: it switches the displayed category and moves the
                // section marker to the clicked tab. Each listener captures that iteration's own
                // tab, because tab is declared inside the loop.
                tab.onClick.AddListener(() =>
                {
                    skills.ChangeDisplayedSkills(category);
                    navigation.ChangeActiveSectionButton(tab.transform);
                });
                if (i == 0)
                {
                    // The Offensive tab, built first, is stored as the navigation's first section
                    // button.
                    navigation.firstSectionButton = tab.transform;
                }
            }
        }

        // --------------------------------------------------------------------
        // Tournament
        // --------------------------------------------------------------------

        /// <summary>
        /// The tournament board (LeaderboardsMainPanel): ten ranking rows, a reward band a league
        /// reward, a button a league; LeaderboardsHandler (the rivals) on the Tournament section
        /// button with its badge.
        /// </summary>
        private static void tournamentPanel(Menu menu, Transform panel)
        {
            GameObject boardObject = ui("Leaderboard", panel);
            LeaderboardsMainPanel board = boardObject.AddComponent<LeaderboardsMainPanel>();
            menu.Leaderboard = board;
            // Back and the season's handover hide the board; the panel shows it again each time it opens.
            panel.GetComponent<MenuPanel>().ObjectsVisibleWithThisPanel.Add(boardObject);
            board.playerHighlightColor = Color.green;
            board.leagueInfo = text("LeagueInfo", boardObject.transform);
            board.endInfo = text("EndInfo", boardObject.transform);

            Transform rows = ui("Ranking", boardObject.transform).transform;
            // Ten ranking rows, each with an Image of its own. Each row holds Rank, Name with a
            // rankArrow image nested under it, Score, and the end and higihlight images, under
            // those exact names.
            board.rankingRows = new GameObject[10];
            for (int i = 0; i < board.rankingRows.Length; i++)
            {
                GameObject row = ui("Row" + (i + 1), rows, typeof(Image));
                text("Rank", row.transform);
                Text rowName = text("Name", row.transform);
                image("rankArrow", rowName.transform);
                text("Score", row.transform);
                image("end", row.transform);
                image("higihlight", row.transform);
                board.rankingRows[i] = row;
            }

            LeaderboardsConfig config = GameData.Instance.leaderboardsConfig;
            // bands becomes the largest rewards count across all leagues. Leagues with 3, 5 and 4
            // rewards give 5 bands. With no leagues it stays 0, and both reward arrays come out
            // empty.
            int bands = 0;
            foreach (League league in config.leagues)
            {
                bands = Mathf.Max(bands, league.rewards.Length);
            }
            Transform rewards = ui("Rewards", boardObject.transform).transform;
            board.rewardContainers = new GameObject[bands];
            // coinsIconInfo is sized to match rewardContainers, so index i in both refers to band
            // i.
            board.coinsIconInfo = new LeaderboardsMainPanel.CoinsIconInfo[bands];
            for (int i = 0; i < bands; i++)
            {
                GameObject band = ui("Reward" + (i + 1), rewards);
                // Each band gets a height of 400 and a width delta of 0.
                band.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 400f);
                Transform right = ui("RightContainer", band.transform).transform;
                text("Coins", ui("CoinsGroup", right).transform);
                // The coin icon is nested three levels deep: CoinsIconGroup, then Offset, then
                // CoinsGroupIcon, which holds an image and a coins text.
                Transform icon = ui("CoinsGroupIcon", ui("Offset", ui("CoinsIconGroup", right).transform).transform).transform;
                image("Image", icon);
                text("Coins", icon);
                ui("PromoteGroup", right);
                Transform chests = ui("ChestsGroup", right).transform;
                // Three chest groups per band, named "Chests (1)" to "Chests (3)", each with a
                // count text and an icon.
                for (int j = 1; j <= 3; j++)
                {
                    GameObject chest = ui("Chests (" + j + ")", chests);
                    text("ChestCount", chest.transform);
                    image("ChestIcon", chest.transform);
                }
                board.rewardContainers[i] = band;
            }

            Transform leagues = ui("Leagues", boardObject.transform).transform;
            // One container per league, in config order, each holding a name and a button with its
            // icon. The button's two circles start inactive.
            board.leagueContainers = new GameObject[config.leagues.Length];
            for (int i = 0; i < config.leagues.Length; i++)
            {
                GameObject league = ui("League" + (i + 1), leagues);
                text("LeagueName", league.transform);
                Transform leagueButton = button("LeagueButton", league.transform).transform;
                image("LeagueIcon", leagueButton);
                inactive(ui("EquippedCircle", leagueButton));
                inactive(ui("BackgroundCircle", leagueButton));
                board.leagueContainers[i] = league;
            }

            // The rivals handler goes on the menu's Tournament section button. Its notification
            // badge is a hidden child of that button, and it shares the mini leaderboard with the
            // end-of-season panel.
            GameObject section = menu.ButtonByName["Tournament"].gameObject;
            LeaderboardsHandler rivals = section.AddComponent<LeaderboardsHandler>();
            rivals.leaderboardsMiniPanel = menu.MiniLeaderboard;
            rivals.leaderboardsNotification = inactive(ui("Notification", section.transform));
        }

        /// <summary>
        /// The end-of-season panel (LeaderboardsEndPanel, inactive): the player's rank and league, the
        /// Next button (show chest, open it, claim), the chest with its "Open" clip and the coins.
        /// </summary>
        private static GameObject endOfSeasonPanel(Menu menu)
        {
            GameObject root = ui("EndOfSeasonPanel", menu.Canvas);
            // The object is made inactive before the component is added. Unity then runs the
            // panel's Awake and OnEnable only when the object is activated, by which time the
            // fields below are in place.
            root.SetActive(false);
            LeaderboardsEndPanel panel = root.AddComponent<LeaderboardsEndPanel>();
            Transform t = root.transform;
            panel.leaderboardsMiniPanel = menu.MiniLeaderboard;
            panel.playerName = text("PlayerName", t);
            panel.playerScore = text("PlayerScore", t);
            panel.playerRank = text("PlayerRank", t);
            panel.playerRankIcon = image("PlayerRankIcon", t);
            panel.leagueIcon = image("LeagueIcon", t);
            panel.leagueName = text("LeagueName", t);
            Button next = button("NextButton", t, panel.nextPressed);
            label("Text", next.transform, "NEXT");
            panel.nextButton = next.gameObject;
            // The coins text, the chest container and the 3D objects all start hidden.
            panel.coinsText = inactive(ui("CoinsText", t, typeof(Text)));
            panel.chestContainer = inactive(ui("ChestContainer", t));
            panel.Objects3D = inactive(obj("Objects3D", t));
            GameObject chest = obj("Chest", panel.Objects3D.transform);
            renderer(chest);
            panel.chestAnimation = chest.AddComponent<Animation>();
            // A 1.5-second clip called "Open" is added under its own name and also set as the
            // default clip, so a plain Play call plays it.
            AnimationClip open = clip("Open", 1.5f);
            panel.chestAnimation.AddClip(open, open.name);
            panel.chestAnimation.clip = open;
            panel.coinsHolder = obj("CoinsHolder", panel.Objects3D.transform).transform;
            // The coin prefab has no Resources path, is given a Rigidbody, and gets a renderer.
            // The handler is handed it directly rather than loading it.
            panel.coinPrefab = prefab("Coin", null, typeof(Rigidbody));
            renderer(panel.coinPrefab);
            return root;
        }

        // --------------------------------------------------------------------
        // Store and the galaxy's progress indicator
        // --------------------------------------------------------------------

        /// <summary>
        /// ShopHandler with one IAPItem a pack of IAPConfig (select button, buy button) on the coins
        /// tab, and ShopStateHandler's coins / tokens tabs. No store is attached: nothing sells.
        /// </summary>
        private static void shop(Menu menu, Transform panel)
        {
            GameObject shopObject = ui("Shop", panel);
            ShopHandler shop = shopObject.AddComponent<ShopHandler>();
            // The handler gets an empty visuals array, not null.
            shop.iapVisuals = new IAPVisuals[0];
            shop.coinHolder = obj("CoinHolder", shopObject.transform);
            shop.videoObject = ui("VideoObject", shopObject.transform);
            shop.extraDescriptionText = text("ExtraDescription", shopObject.transform);

            ShopStateHandler tabs = shopObject.AddComponent<ShopStateHandler>();
            tabs.coinsTab = ui("CoinsTab", shopObject.transform);
            tabs.tokensTab = ui("TokensTab", shopObject.transform);
            // The coins and tokens tab buttons call openCoins and openTokens. Each gets a
            // CanvasGroup, which ShopStateHandler is given for that tab.
            Button coinsTabButton = button("CoinsTabButton", shopObject.transform, tabs.openCoins);
            tabs.coinsGroup = coinsTabButton.gameObject.AddComponent<CanvasGroup>();
            Button tokensTabButton = button("TokensTabButton", shopObject.transform, tabs.openTokens);
            tabs.tokensGroup = tokensTabButton.gameObject.AddComponent<CanvasGroup>();

            // One item per IAPSpecs, in the order getSpecsList returns them. Each item is parented
            // under the coins tab.
            foreach (IAPSpecs specs in ListConfig<IAPSpecs, IAPIds>.getSpecsList())
            {
                // IAP_COINS_PACK_SMALL is named "IapCoinsPackSmall".
                string name = string.Concat(System.Array.ConvertAll(specs.id.ToString().ToLowerInvariant().Split('_'), w => char.ToUpperInvariant(w[0]) + w.Substring(1)));
                // The pack's button is both the item's select button and the object the IAPItem is
                // attached to.
                Button select = button(name, tabs.coinsTab.transform);
                IAPItem item = select.gameObject.AddComponent<IAPItem>();
                item.itemId = specs.id;
                item.selectButton = select;
                item.iapIcon = image("Icon", select.transform);
                item.priceText = text("Price", select.transform);
                item.creditsText = text("Credits", select.transform);
                item.countText = text("Count", select.transform);
                // The buy button starts inactive and gets no listener here.
                item.directBuyButton = inactive(button("BuyButton", select.transform));
                label("Text", item.directBuyButton.transform, "BUTTON_BUY");
            }
        }

        /// <summary>
        /// PlanetProgressIndicator of the system view: its browser, the content row the level
        /// elements go into (element, boss element and connector prefabs) and the boss reminder.
        /// </summary>
        private static PlanetProgressIndicator planetProgress(Transform parent)
        {
            // HorizontalBrowser is created together with the root, and the indicator takes that
            // same instance.
            GameObject root = ui("PlanetProgress", parent, typeof(HorizontalBrowser));
            PlanetProgressIndicator indicator = root.AddComponent<PlanetProgressIndicator>();
            indicator.Browser = root.GetComponent<HorizontalBrowser>();
            indicator.ContentPanel = ui<RectTransform>("Content", root.transform);
            // The browser scrolls the same RectTransform that the indicator fills, so added
            // elements move with the browser's content.
            indicator.Browser.Content = indicator.ContentPanel;
            // Far right of the row: the level elements left of it stay shown.
            indicator.BossReminder = inactive(image("BossReminder", root.transform)).transform;
            indicator.BossReminder.localPosition = new Vector3(2000f, 0f, 0f);
            indicator.CompletedColor = Color.green;
            // The standard, boss and connector prefabs are all built by progressElement, so they
            // share one layout.
            indicator.StandardElementPrefab = progressElement("LevelElement");
            indicator.BossElementPrefab = progressElement("BossElement");
            indicator.ConnectorPrefab = progressElement("Connector");
            return indicator;
        }

        private static ProgressIndicatorElement progressElement(string name)
        {
            // A prefab asset rather than a scene object. It is given its RectTransform, Image and
            // Button directly.
            GameObject asset = EngineHost.CreatePrefab(name);
            asset.AddComponent<RectTransform>();
            Image picture = asset.AddComponent<Image>();
            asset.AddComponent<Button>();
            ProgressIndicatorElement element = asset.AddComponent<ProgressIndicatorElement>();
            // The element's single Image is the only entry in ImageReferences. The Label text
            // becomes its CustomText.
            element.ImageReferences = new List<Image> { picture };
            element.CustomText = text("Label", asset.transform);
            return element;
        }

        // --------------------------------------------------------------------
        // Shared pieces
        // --------------------------------------------------------------------

        /// <summary>
        /// An upgradeable skill tile (UpgradeableSkillHandler on a Button): icon, name, tier, token
        /// bar and count, price, upgrade arrow, glow, lock, and the upgrade button shown when selected.
        /// </summary>
        private static UpgradeableSkillHandler skillTile(string name, Transform parent)
        {
            Button tileButton = button(name, parent);
            UpgradeableSkillHandler tile = tileButton.gameObject.AddComponent<UpgradeableSkillHandler>();
            Transform t = tile.transform;
            // The tile's background is the Button's own Image. The other visuals are children
            // named after their role.
            tile.background = tileButton.GetComponent<Image>();
            tile.itemIconImage = image("Icon", t);
            tile.nameText = text("Name", t);
            tile.levelText = text("Level", t);
            // The token bar is an Image, with the Fill image nested under it so the fill sits
            // inside the bar.
            tile.fillBarParent = image("TokenBar", t);
            tile.tokenProgressFill = image("Fill", tile.fillBarParent.transform);
            tile.tokenText = text("Tokens", t);
            tile.priceText = inactive(text("Price", t));
            // The rarity images list starts empty, not null, and nothing is added to it here.
            tile.rarityImages = new List<Image>();
            tile.upgradeArrow = image("UpgradeArrow", t);
            // Glow and Lock start active. Price, SelectedEffect and the upgrade button start
            // hidden.
            tile.glowEffect = ui("Glow", t);
            tile.lockIcon = ui("Lock", t);
            tile.SelectedEffect = inactive(ui("SelectedEffect", t));
            // The upgrade button gets a BUTTON_UPGRADE label but no listener here, and it starts
            // inactive.
            Button upgrade = button("UpgradeButton", t);
            label("Text", upgrade.transform, "BUTTON_UPGRADE");
            tile.upgradeButton = inactive(upgrade.gameObject);
            return tile;
        }

        /// <summary>A Text with a Typewriter (the code clears these texts through their Typewriter).</summary>
        private static Text typewriter(string name, Transform parent)
        {
            // Returns the Text, not the Typewriter, so callers can assign it straight to Text
            // fields while the Typewriter stays on the same object.
            Text label = text(name, parent);
            label.gameObject.AddComponent<Typewriter>();
            return label;
        }
    }
}
