using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The main-menu jobs, each from the host's input (tap, drag, type, key, the
    /// developer console) through the MainMenu builder, then the rules they rest on: prices and
    /// required tokens by level, the free chests' timers and the league's promotion.
    /// </summary>
    public class MenuTests
    {
        /// <summary>A player past the tutorial (console skiptut) on the main menu.</summary>
        private static GameSession menu()
        {
            return new GameSession().Run("skiptut", "wait 10");
        }

        /// <summary>
        /// A new player who skips the intro (two taps), so the first level starts league 0, then
        /// skips the tutorial and comes back to the menu (unLvl reloads it).
        /// </summary>
        private static GameSession leaguePlayer(params string[] beforeMenu)
        {
            GameSession game = new GameSession().Run("wait 10", "tap SkipIntroButton", "wait 1", "tap SkipIntroButton", "wait 3", "skiptut");
            return game.Run(beforeMenu).Run("unLvl 1", "wait 3");
        }

        private static bool shown(string path)
        {
            return GameObject.Find(path) != null;
        }

        private static string label(string path)
        {
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        /// <summary>
        /// Stands in for winning levels 1 (and 2) in the Game scene, which set these flags
        /// (LevelController.updateTutorialStatus), and reloads the menu (setLang does).
        /// </summary>
        private static void reachMenuTutorial(GameSession game, bool abilityDone, bool weaponDone)
        {
            GameData.Instance.tutorialAbilityUpgradeCompleted = abilityDone;
            GameData.Instance.tutorialWeaponUpgradeCompleted = weaponDone;
            game.Run("setLang en", "wait 2");
        }

        // ------------------------------------------------------------------------
        // The guided menu tutorials
        // ------------------------------------------------------------------------

        /// <summary>After level 0 the ability tutorial walks Gear, the health pack's token, Upgrade, Play.</summary>
        [Fact]
        public void AbilityTutorialUpgradesTheHealthPackAndStartsLevelTwo()
        {
            using (GameSession game = new GameSession().Run("wait 10", "unLvl 1", "wait 3"))
            {
                Assert.True(shown("TutorialAbilityUpgrade"));
                Assert.Equal(100, GameData.Instance.getCoins());
                game.Run("tap GearSectionButton", "tap TreeSkill1", "tap TreeSkill1/UpgradeButton", "tap PlaySectionButton", "tap PlayButton");

                Assert.Equal(SkillIds.PLAYER_SKILL_HEALTH_PACK, GameData.Instance.getActiveSkills()[2]);
                Assert.Equal(1, GameData.Instance.getSkillLevel("HEALTH_PACK_INCREASE_HEAL"));
                Assert.Equal(0, GameData.Instance.getCoins());
                Assert.Equal(200, GameData.Instance.getPlayerXp());
                Assert.Equal(1, GameData.Instance.getSessionLevel());
                Assert.Contains("tutorial.gearUpgrade", game.Log);
                Assert.Contains("tutorial.secondMissionStart", game.Log);
            }
        }

        /// <summary>After level 1 the weapon tutorial gives the rifle barrel's token and upgrades it; its hint speaks of the weapon.</summary>
        [Fact]
        public void WeaponTutorialUpgradesTheRifleBarrel()
        {
            using (GameSession game = new GameSession().Run("wait 10", "unLvl 2", "wait 3"))
            {
                reachMenuTutorial(game, true, false);
                Assert.True(shown("TutorialUpgradeWeapon"));
                game.Run("tap WeaponsSectionButton", "wait 1");
                Assert.Equal("Upgrade your weapon", label("TutorialHint/HintText"));
                game.Run("tap WeaponSkill1", "tap WeaponSkill1/UpgradeButton", "tap PlaySectionButton", "tap PlayButton");

                Assert.Equal(1, GameData.Instance.getSkillLevel("ASSAULT_RIFLE_BARREL"));
                Assert.Equal(0, GameData.Instance.getCoins());
                Assert.Equal(2, GameData.Instance.getSessionLevel());
                Assert.Contains("weapons.unlock", game.Log);
                Assert.Contains("tutorial.thirdMissionStart", game.Log);
            }
        }

        /// <summary>The daily reward tutorial opens the ready chest, asks for pushes, and completes the tutorial.</summary>
        [Fact]
        public void DailyRewardTutorialOpensAChestAllowsPushesAndFinishes()
        {
            using (GameSession game = new GameSession().Run("wait 10", "unLvl 3", "wait 3"))
            {
                reachMenuTutorial(game, true, true);
                Assert.True(shown("TutorialDailyReward"));
                int coins = GameData.Instance.getCoins();
                game.Run("tap StoreSectionButton");
                Thread.Sleep(600); // the first chest opens at the whole second nearest its making (real time)
                game.Run("tap FreeChest1", "wait 5", "tap OkButton", "tap PlaySectionButton");

                Assert.InRange(GameData.Instance.getCoins() - coins, 100, 150);
                Assert.True(GameData.Instance.allowedNotifications);
                Assert.True(GameData.Instance.isTutorialCompleted());
                Assert.Contains("menu.pushPopup {allowed=True}", game.Log);
                Assert.Contains("tutorial.finish", game.Log);

                game.Run("setLang en", "wait 1");
                Assert.Contains("scheduled in 00:04:5", game.Log);
                Assert.Contains("Your free chest is ready to open!", game.Log);
            }
        }

        // ------------------------------------------------------------------------
        // Sections, back key, quit; the galaxy map
        // ------------------------------------------------------------------------

        /// <summary>A section, Back to the main panel, Back out of the system, Back again asks to quit, OK quits.</summary>
        [Fact]
        public void SectionsBackKeyAndQuit()
        {
            using (GameSession game = menu().Run("tap GearSectionButton", "wait 1"))
            {
                Assert.True(shown("GearPanel"));
                game.Run("key Escape", "wait 1");
                Assert.False(shown("GearPanel"));
                Assert.True(shown("ChooseMissionPanel"));
                Assert.Equal(GalaxyManager.ViewType.SystemView, GalaxyManager.Instance.GetCurrentViewType());

                game.Run("key Escape");
                Assert.Equal(GalaxyManager.ViewType.SectorView, GalaxyManager.Instance.GetCurrentViewType());
                game.Run("key Escape");
                Assert.Equal("Leaving already?", label("HeaderText"));
                game.Run("key Escape");
                Assert.False(shown("HeaderText"));
                game.Run("key Escape", "tap OkButton");
                Assert.True(EngineHost.QuitRequested);
                Assert.Contains("Application.Quit", game.Log);
            }
        }

        /// <summary>
        /// The map opens on level 1 of Nilus; a locked level or sector doesn't browse; back to the
        /// sector and in again; after a won level the map moves on and the progress row browses back.
        /// </summary>
        [Fact]
        public void GalaxyMapBrowsesLevelsSystemsAndThePlanetProgress()
        {
            using (GameSession game = menu())
            {
                Assert.Equal("Nilus", label("SystemName"));
                Assert.Equal("1", label("LevelName"));
                game.Run("drag PlanetProgress -200 0 0.1");
                Assert.Equal("1", label("LevelName"));
                game.Run("tap BackButton");
                Assert.Equal(GalaxyManager.ViewType.SectorView, GalaxyManager.Instance.GetCurrentViewType());
                Assert.False(string.IsNullOrEmpty(label("SectorName")));
                game.Run("drag ChooseMissionPanel -300 0 0.1");   // the next system is in sector 1, locked
                Assert.Equal(0, GalaxyManager.Instance.GetCurrentSectorIndex());
                game.Run("tap ZoomButton");
                Assert.Equal("1", label("LevelName"));

                // Back from a won level: the map moves on to the next planet and the progress row follows.
                GalaxyManager.PerformAnimationAfterPlanetComplete = true;
                game.Run("unLvl 1", "wait 3");
                Assert.Equal("2", label("LevelName"));
                Assert.Contains("PlanetProgress/Content/BossElement(Clone)/Label: 3", game.Screen);
                game.Run("drag PlanetProgress 200 0 0.1");
                Assert.Equal("1", label("LevelName"));
                Assert.False(shown("BossHologram/Hologram"));

                // The boss level's planet: the hologram shows that system's boss, and only it.
                game.Run("unLvl 1", "wait 3");
                Assert.Equal("3", label("LevelName"));
                Assert.True(shown("BossHologram/Hologram/ENEMY_DESERT_TANK"));
                Assert.Single(GalaxyManager.Instance.bosses3D, b => b.activeInHierarchy);
            }
        }

        /// <summary>
        /// The Profile panel opens the pioneer menu at a page (its event); its tabs and a vertical
        /// swipe switch the pages; the XP bar shows the saved XP, the coins label follows addCoins; the
        /// bestiary's 3D model shows with its page; Close wipes the menu out. The coming-soon Base
        /// section shows its panel, sends its event and hides the panel again.
        /// </summary>
        [Fact]
        public void PioneerMenuPagesAndTheComingSoonSection()
        {
            using (GameSession game = menu().Run("addXp 100", "tap ProfileSectionButton", "wait 1", "tap OpenWeapons", "wait 1"))
            {
                Assert.True(shown("WeaponsPage"));
                Assert.False(shown("PioneerStatusPage"));
                Assert.Contains("Swrve event: menu.enterWeapons", game.Log);
                game.Run("addCoins 250");
                Assert.Equal("250", label("WeaponsPage/Coins"));

                game.Run("tap PioneerStatusTab/Button", "wait 2");   // the slide eases in under 2 s
                Assert.True(shown("PioneerStatusPage"));
                Assert.False(shown("WeaponsPage"));
                Assert.Equal("1", label("XpBar/Level"));
                Assert.Equal(GameData.Instance.getPlayerLevelProgress(100), GameObject.Find("XpBar/Fill").GetComponent<Image>().fillAmount);

                game.Run("tap BestiaryTab/Button", "wait 1");
                Assert.True(shown("BestiaryShowcase/EnemyModel"));
                game.Run("drag PioneerMenu 0 600 0", "wait 2");
                Assert.True(shown("PioneerSkillsPage"));
                Assert.False(shown("BestiaryPage"));
                Assert.False(shown("BestiaryShowcase"));
                game.Run("drag PioneerMenu 0 -600 0", "wait 1");
                Assert.True(shown("BestiaryPage"));

                game.Run("tap CloseButton", "wait 2");
                Assert.False(shown("PioneerMenu"));

                game.Run("tap BaseSectionButton", "wait 1");
                Assert.Equal("Coming soon", label("BaseInfoPanel/Text"));
                Assert.Contains("Swrve event: menu.enterBase", game.Log);
                game.Run("wait 2");
                Assert.False(shown("BaseInfoPanel"));
            }
        }

        // ------------------------------------------------------------------------
        // Gear, Skills, Weapons
        // ------------------------------------------------------------------------

        /// <summary>An unlocked skill equips into a slot; a skill above the player's level shows no Equip.</summary>
        [Fact]
        public void EquipsAnActiveSkillWhenTheLevelAllows()
        {
            using (GameSession game = menu().Run("tap GearSectionButton", "tap SkillButton1", "tap EquipButton", "tap ActiveSkillButton1"))
            {
                Assert.Equal(SkillIds.PLAYER_SKILL_GRENADE, GameData.Instance.getActiveSkills()[0]);
                game.Run("tap SkillButton3");
                Assert.Equal("Orbital Strike", label("GearPanel/SkillName"));
                Assert.False(shown("EquipButton"));

                // The level-up rebuilds the list without the equipped skills: the strike is second now.
                game.Run("addXp 4500", "tap SkillButton2", "tap EquipButton", "tap ActiveSkillButton2");
                Assert.Equal(3, GameData.Instance.getPlayerLevel());
                Assert.Equal(SkillIds.PLAYER_SKILL_AIR_STRIKE, GameData.Instance.getActiveSkills()[1]);
            }
        }

        /// <summary>
        /// A grenade tree token upgrades while coins and tokens suffice: short of coins nothing happens;
        /// short of tokens the button goes. Each upgrade raises the damage shown (the grenade's, the
        /// turret's gun's); the strike and the charge show their own damage and radius.
        /// </summary>
        [Fact]
        public void UpgradesAnActiveSkillsTreeToken()
        {
            using (GameSession game = menu().Run("tokens 3", "addCoins 150", "tap GearSectionButton", "tap SkillButton1"))
            {
                // The damage shown: the skill's, then the next upgrade's beside the selected token.
                Assert.Equal("120", label("Stat3/StatValue"));
                game.Run("tap TreeSkill1");
                Assert.Equal("Grenade", label("GearPanel/SkillName"));
                Assert.Equal("100", label("TreeSkill1/Price"));
                Assert.Equal("140", label("Stat3/StatValue"));
                game.Run("tap TreeSkill1/UpgradeButton", "tap TreeSkill1/UpgradeButton");
                Assert.Equal(1, GameData.Instance.getSkillLevel("GRENADE_DAMAGE_INCREASE"));
                Assert.Equal(50, GameData.Instance.getCoins());
                Assert.Equal("160", label("Stat3/StatValue"));

                game.Run("addCoins 150", "tap TreeSkill1/UpgradeButton");
                Assert.Equal(2, GameData.Instance.getSkillLevel("GRENADE_DAMAGE_INCREASE"));
                Assert.Equal(0, GameData.Instance.getCoins());
                Assert.Equal(400, GameData.Instance.getPlayerXp());
                Assert.False(shown("TreeSkill1/UpgradeButton"));
                Assert.Contains("gears.unlock", game.Log);
                Assert.Contains("gears.upgrade", game.Log);

                game.Run("tokens 3", "addCoins 150", "tap SkillButton2");
                Assert.Equal("20", label("Stat3/StatValue"));
                game.Run("tap TreeSkill1", "tap TreeSkill1/UpgradeButton", "tap TreeSkill1/UpgradeButton");
                Assert.Equal(1, GameData.Instance.getSkillLevel("TURRET_DAMAGE_INCREASE"));
                Assert.Equal("28", label("Stat3/StatValue"));
                game.Run("tap SkillButton3");
                Assert.Equal("100", label("Stat3/StatValue"));
                Assert.Equal("6", label("Stat4/StatValue"));
                game.Run("tap SkillButton4");
                Assert.Equal("60", label("Stat3/StatValue"));
                Assert.Equal("3", label("Stat4/StatValue"));
            }
        }

        /// <summary>A passive skill upgrades; a tab shows the next category; a skill above the level is locked.</summary>
        [Fact]
        public void UpgradesAPassiveSkill()
        {
            using (GameSession game = menu().Run("tokens 1", "addCoins 150", "tap SkillsSectionButton"))
            {
                Assert.Equal("Critical Chance", label("ItemName"));
                game.Run("tap SkillTile1/UpgradeButton");
                Assert.Equal(1, GameData.Instance.getSkillLevel("PASSIVE_CRITICAL_CHANCE"));
                Assert.Equal(50, GameData.Instance.getCoins());
                Assert.Contains("skills.unlock", game.Log);

                game.Run("tap SkillTile2");
                Assert.Contains("2", label("ItemLevel"));
                Assert.False(shown("SkillTile2/UpgradeButton"));
                game.Run("tap DefensiveTab");
                Assert.Contains("menu.enterDefensiveSkills", game.Log);
                Assert.True(shown("SkillTile1/UpgradeButton"));
            }
        }

        /// <summary>The shotgun equips only once the player reaches its level.</summary>
        [Fact]
        public void EquipsAWeaponWhenTheLevelAllows()
        {
            using (GameSession game = menu().Run("tap WeaponsSectionButton", "tap WeaponButton3"))
            {
                Assert.False(shown("WeaponButton3/EquipButton"));
                game.Run("addXp 1000", "tap WeaponButton1", "tap WeaponButton3", "tap WeaponButton3/EquipButton");

                Assert.Equal(WeaponIds.WEAPON_PLAYER_SHOTGUN, GameData.Instance.getActiveWeapon().id);
                Assert.True(shown("WeaponButton3/EquippedCircle"));
                Assert.Contains("menu.enterWeapons", game.Log);
            }
        }

        /// <summary>The rifle's barrel upgrades for its price and the stat bars refresh.</summary>
        [Fact]
        public void UpgradesAWeaponPart()
        {
            using (GameSession game = menu().Run("tokens 1", "addCoins 100", "tap WeaponsSectionButton", "tap WeaponSkill1"))
            {
                string damage = label("StatBar1/StatValue");
                game.Run("tap WeaponSkill1/UpgradeButton");

                Assert.Equal(1, GameData.Instance.getSkillLevel("ASSAULT_RIFLE_BARREL"));
                Assert.Equal(0, GameData.Instance.getCoins());
                Assert.Contains("weapons.unlock", game.Log);
                Assert.NotEqual(damage, label("StatBar1/StatValue"));
            }
        }

        // ------------------------------------------------------------------------
        // The store
        // ------------------------------------------------------------------------

        /// <summary>The ready chest pays 100-150 coins and is replaced by a 15-minute one; the other waits 5 minutes.</summary>
        [Fact]
        public void OpensAFreeChest()
        {
            using (GameSession game = menu())
            {
                Thread.Sleep(600); // the first chest opens at the whole second nearest its making (real time)
                game.Run("tap StoreSectionButton", "wait 1");
                Assert.Equal("Ready!", label("FreeChest1/TopText"));
                Assert.Equal("Available in", label("FreeChest2/TopText"));
                game.Run("tap FreeChest2", "tap FreeChest1", "wait 8");
                Thread.Sleep(600); // past the whole second the new chest's time was rounded to
                game.Run("wait 1");

                int coins = GameData.Instance.getCoins();
                Assert.InRange(coins, 100, 150);
                Assert.Contains("menu.openFreeRewardChest {type=SC, amount=" + coins + "}", game.Log);
                double now = Utils.getSystemTimestamp();
                Assert.InRange(GameData.Instance.GetFreeChests()[0].openTime - now, 14 * 60, 15 * 60);
                Assert.InRange(GameData.Instance.GetFreeChests()[1].openTime - now, 4 * 60, 5 * 60);
                Assert.StartsWith("00:14:", label("FreeChest1/Bottom/BottomText"));
                Assert.False(shown("StoreSectionButton/Notification"));
            }
        }

        /// <summary>No pack shows Buy until selected, then the selected one only; Buy sells nothing (no store); the tabs switch.</summary>
        [Fact]
        public void StoreSelectsPacksButSellsNothing()
        {
            using (GameSession game = menu().Run("tap StoreSectionButton"))
            {
                Assert.DoesNotContain("BuyButton", game.Screen);
                game.Run("tap IapCoinsPackSmall");
                Assert.Single(game.Screen.Split('\n'), line => line.Contains("BuyButton/Text: Buy"));
                Assert.Equal("1,000", label("IapCoinsPackSmall/Credits"));
                Assert.Equal("...", label("IapCoinsPackSmall/Price"));
                Assert.Equal("Watch a video", label("IapVideoAdPack/Price"));
                Assert.True(shown("IapCoinsPackSmall/BuyButton"));
                game.Run("tap IapCoinsPackLarge");
                Assert.False(shown("IapCoinsPackSmall/BuyButton"));
                game.Run("tap IapCoinsPackLarge/BuyButton", "tap IapVideoAdPack", "tap IapVideoAdPack/BuyButton", "wait 1");
                Assert.Equal(0, GameData.Instance.getCoins());

                game.Run("tap TokensTabButton");
                Assert.False(shown("CoinsTab"));
                Assert.True(shown("TokensTab"));
            }
        }

        // ------------------------------------------------------------------------
        // The tournament
        // ------------------------------------------------------------------------

        /// <summary>
        /// The board lists the player and nine simulated rivals, whose scores are played and saved;
        /// Back hides the board, and the Tournament section shows it again.
        /// </summary>
        [Fact]
        public void TournamentBoardShowsTheRivalsScores()
        {
            using (GameSession game = leaguePlayer("addScore 50"))
            {
                game.Run("tap TournamentSectionButton", "wait 1");
                Assert.Equal("Bronze League Tournament", label("Leaderboard/LeagueInfo"));
                Assert.StartsWith("Ends in ", label("Leaderboard/EndInfo"));
                Assert.Equal(10, Enumerable.Range(1, 10).Count(i => shown("Ranking/Row" + i)));
                Assert.Contains(GameData.Instance.getPlayerName(), game.Screen);
                Assert.Equal(50, LeaderboardsManager.Instance.getPlayerScore(0));
                Assert.True(Enumerable.Range(1, 9).Sum(i => LeaderboardsManager.Instance.getPlayerScore(i)) > 0);
                Assert.Contains("menu.enterTournament", game.Log);

                game.Run("key Escape", "wait 1");
                Assert.False(shown("Leaderboard"));
                game.Run("tap PlaySectionButton", "tap TournamentSectionButton", "wait 1");
                Assert.True(shown("Leaderboard/Ranking/Row10"));
            }
        }

        /// <summary>
        /// With EndOfTournaments on, a first place at the season's end pays 600 coins and promotes to Silver;
        /// three more seasons won in the same run, each ended from the board (which shows again after each),
        /// climb to Platinum and stay there, each new league with nine rivals.
        /// </summary>
        [Fact]
        public void EndOfSeasonPaysTheRewardAndPromotes()
        {
            string resources = Path.Combine(Path.GetTempPath(), "swrve-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(resources, "{\"Tournaments\": {\"EndOfTournaments\": true}}");
            Environment.SetEnvironmentVariable(SwrveSDK.ResourcesFileSetting, resources);
            try
            {
                using (GameSession game = leaguePlayer("addScore 100000", "endSeason"))
                {
                    Assert.True(shown("EndOfSeasonPanel"));
                    Assert.Equal("1", label("EndOfSeasonPanel/PlayerRank"));
                    game.Run("wait 2", "tap NextButton", "wait 1", "tap NextButton", "wait 5");
                    Assert.Equal("600", label("CoinsText"));
                    game.Run("tap NextButton", "wait 1");

                    Assert.Equal(600, GameData.Instance.getCoins());
                    Assert.Equal(1, LeaderboardsManager.Instance.getPlayerLeague());
                    Assert.False(shown("EndOfSeasonPanel"));
                    Assert.Contains("menu.openTournamentChest", game.Log);

                    for (int season = 2; season <= 4; season++)
                    {
                        game.Run("tap PlaySectionButton", "tap TournamentSectionButton", "wait 1");
                        Assert.True(shown("Leaderboard/Ranking/Row10"));
                        game.Run("addScore 100000", "endSeason", "wait 2", "tap NextButton", "wait 1", "tap NextButton", "wait 5", "tap NextButton", "wait 1");
                        Assert.Equal(10, LeaderboardsManager.Instance.getScores().Count);
                    }
                    Assert.Equal(3, LeaderboardsManager.Instance.getPlayerLeague());
                    Assert.Equal(600 + 1200 + 2400 + 4500, GameData.Instance.getCoins());
                    Assert.DoesNotContain("Exception", game.Log);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(SwrveSDK.ResourcesFileSetting, null);
                File.Delete(resources);
            }
        }

        // ------------------------------------------------------------------------
        // Name, settings, profile
        // ------------------------------------------------------------------------

        /// <summary>A name under three letters falls back to the old one; a longer one is trimmed and shown.</summary>
        [Fact]
        public void ChangesThePlayersName()
        {
            using (GameSession game = menu())
            {
                string before = GameData.Instance.getPlayerName();
                game.Run("tap ChangeNameButton", "type InputField Al", "tap ChangeNamePopup/OkButton");
                Assert.Equal(before, GameData.Instance.getPlayerName());

                game.Run("tap ChangeNameButton", "type InputField   Nova Scout  ", "tap ChangeNamePopup/OkButton");
                Assert.Equal("Nova Scout", GameData.Instance.getPlayerName());
                Assert.Equal("Nova Scout", label("TopBar/PlayerName"));
                Assert.Contains("PLAYER SET NAME: Nova Scout", game.Log);

                game.Run("tap ChangeNameButton", "type InputField Captain Starlight", "tap ChangeNamePopup/OkButton");
                Assert.Equal("Captain Star", GameData.Instance.getPlayerName());

                // The second button draws a random name into the field; the popup stays for OK.
                game.Run("tap ChangeNameButton", "tap ChangeNamePopup/BackButton");
                string random = GameObject.Find("InputField").GetComponent<InputField>().text;
                game.Run("tap ChangeNamePopup/OkButton");
                Assert.NotEqual("Captain Star", random);
                Assert.Equal(random, GameData.Instance.getPlayerName());
            }
        }

        /// <summary>Sound and music switch off and stay off in the save; the links go to the log.</summary>
        [Fact]
        public void SettingsSaveSoundAndMusicAndOpenTheLinks()
        {
            string folder;
            using (GameSession game = menu().Run("tap SettingsButton", "tap SoundButton", "tap MusicButton", "tap FacebookButton", "tap TwitterButton", "tap ButtonBase/CloseButton", "wait 1"))
            {
                folder = game.SaveFolder;
                Assert.False(GameData.Instance.isSoundEnabled());
                Assert.False(GameData.Instance.isMusicEnabled());
                Assert.Contains("OpenURL: http://www.facebook.com", game.Log);
                Assert.Contains("OpenURL: http://www.twitter.com", game.Log);
                Assert.False(shown("SettingsScreen"));
            }
            using (GameSession again = new GameSession(folder).Run("wait 10", "tap SettingsButton"))
            {
                Assert.False(GameData.Instance.isSoundEnabled());
                Assert.True(shown("SoundButton/Disabled"));
                again.Run("tap MusicButton");
                Assert.True(GameData.Instance.isMusicEnabled());
            }
        }

        /// <summary>The profile shows the stats; credits open and Back closes them; the privacy link goes to the log.</summary>
        [Fact]
        public void ProfileShowsStatsCreditsAndPrivacy()
        {
            using (GameSession game = menu().Run("addCoins 120", "unLvl 2", "wait 3", "tap ProfileSectionButton", "wait 1"))
            {
                Assert.Equal("Missions completed: 2", label("LevelsCompleted"));
                Assert.Equal("Coins collected: 120", label("TotalCoins"));
                Assert.Contains("menu.enterOptions", game.Log);
                game.Run("tap CreditsButton");
                Assert.True(shown("CreditsPanel"));
                game.Run("key Escape");
                Assert.False(shown("CreditsPanel"));
                Assert.True(shown("ProfilePanel"));
                game.Run("tap TermsOfServiceButton");
                Assert.Contains("OpenURL: http://support.example/policies#privacy", game.Log);
            }
        }

        // ------------------------------------------------------------------------
        // Rules
        // ------------------------------------------------------------------------

        /// <summary>Prices by level (the last repeats) and cumulative required tokens, per price list.</summary>
        [Theory]
        [InlineData(PriceListIds.LIST_PRICE_COMMON, new[] { 100, 200, 300, 500, 800, 800 }, new[] { 1, 3, 6, 10, 15, 15 })]
        [InlineData(PriceListIds.LIST_PRICE_EPIC, new[] { 400, 800, 1200, 2000, 3200, 3200 }, new[] { 1, 3, 5, 8, 12, 12 })]
        public void PricesAndRequiredTokensByLevel(PriceListIds id, int[] prices, int[] tokens)
        {
            using (new GameSession())
            {
                PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(id);
                Assert.Equal(prices, Enumerable.Range(0, 6).Select(specs.getPriceAtLevel).ToArray());
                Assert.Equal(tokens, Enumerable.Range(0, 6).Select(specs.getRequiredTokensAtLevel).ToArray());
            }
        }

        /// <summary>Skill drops leave out a skill whose price list is level-locked above the player, though its own levelLock is 0.</summary>
        [Fact]
        public void SkillDropsHonourThePriceListsLevelLock()
        {
            using (new GameSession())
            {
                PriceListSpecs common = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(PriceListIds.LIST_PRICE_COMMON);
                common.levelLock = 99;
                try
                {
                    Assert.All(SkillConfig.getRandomDrops(40), drop => Assert.Equal(SkillIds.PLAYER_SKILL_NONE, drop));
                }
                finally
                {
                    common.levelLock = 0;
                }
            }
        }

        /// <summary>Upgrade XP: a percentage of the XP between the player's level and the next.</summary>
        [Fact]
        public void UpgradeXpIsAShareOfTheNextLevel()
        {
            using (new GameSession())
            {
                PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(PriceListIds.LIST_PRICE_COMMON);
                Assert.Equal(200, specs.getXpGainAtLevel(1));   // 20% of 1000 - 0
                Assert.Equal(525, specs.getXpGainAtLevel(2));   // 15% of 4500 - 1000
                Assert.Equal(616, specs.getXpGainAtLevel(9));   // capped at level 5: 8% of 23400 - 15700
            }
        }

        /// <summary>Free chest timers: a first chest at once, then the remote SpawnTimes in minutes; the remote coins range.</summary>
        [Fact]
        public void FreeChestTimersFollowTheSpawnTimes()
        {
            string resources = Path.Combine(Path.GetTempPath(), "swrve-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(resources, "{\"FreeChests\": {\"SpawnTimes\": \"2,3\", \"CoinsRange\": \"7-7\"}}");
            Environment.SetEnvironmentVariable(SwrveSDK.ResourcesFileSetting, resources);
            try
            {
                using (GameSession game = menu().Run("tap StoreSectionButton"))
                {
                    Thread.Sleep(600);
                    game.Run("tap FreeChest1", "wait 8");
                    double now = Utils.getSystemTimestamp();
                    Assert.Equal(7, GameData.Instance.getCoins());
                    Assert.InRange(GameData.Instance.GetFreeChests()[0].openTime - now, 2 * 60, 3 * 60 + 0.5);
                    Assert.InRange(GameData.Instance.GetFreeChests()[1].openTime - now, 1 * 60, 2 * 60 + 0.5);
                    Assert.Equal(3, GameData.Instance.GetTotalFreeChests());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable(SwrveSDK.ResourcesFileSetting, null);
                File.Delete(resources);
            }
        }

        /// <summary>League end (Bronze bands of 1, 2 and 3 places): ranks 1-3 promote, 4-6 get coins and stay, 7+ nothing; the last league never promotes.</summary>
        [Theory]
        [InlineData(0, 1, 600, 1)]
        [InlineData(0, 2, 400, 1)]
        [InlineData(0, 3, 400, 1)]
        [InlineData(0, 4, 200, 0)]
        [InlineData(0, 6, 200, 0)]
        [InlineData(0, 7, 0, 0)]
        [InlineData(3, 1, 4500, 3)]
        public void LeaguePromotionByRank(int league, int rank, int coins, int nextLeague)
        {
            using (new GameSession())
            {
                LeaderboardsManager.Instance.startLeague(league);
                for (int rival = 1; rival < rank; rival++)
                {
                    LeaderboardsManager.Instance.addScore(rival, 1000 - rival);
                }
                for (int rival = rank; rival < 10; rival++)
                {
                    LeaderboardsManager.Instance.addScore(rival, -1);
                }
                LeaderboardsManager.Instance.setLeagueEndTime(Utils.getSystemTimestamp() - 1);

                Assert.Equal(rank, LeaderboardsManager.Instance.getPlayerRank(0));
                LeagueReward reward = LeaderboardsManager.Instance.getLeagueReward();
                Assert.Equal(coins, reward == null ? 0 : reward.coins);
                LeaderboardsManager.Instance.startNewLeague();
                Assert.Equal(nextLeague, LeaderboardsManager.Instance.getPlayerLeague());
            }
        }
    }
}
