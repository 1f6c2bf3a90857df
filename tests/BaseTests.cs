/*
 * Drives the game through GameSession, which runs scripted command strings (taps and joystick
 * drags on named UI paths, waits, and console commands such as addCoins or resetbase). Each test
 * then checks the result in three places: the live BaseController found in the scene, the save
 * data held by GameData.Instance, and the text dump in game.Screen. Most tests start from
 * enterBase, so their coin and crystal checks count down from its 500 coins and 50 crystals. The
 * offline tests instead write a grinding mine into the save with saveGrindingMine before
 * openBaseBuilding runs, so the base finds it when it opens. One test disposes its session and
 * opens a new one on the same SaveFolder to read back what was saved.
 */
using System.Threading;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The BaseBuilding jobs through the host, and the rules they rest on. Build and grind
    /// times run on the system clock (Utils.getSystemTimestamp), so the tests that wait for one sleep
    /// for real; the config (src/Data/BaseController.json) keeps those times to a few seconds.
    /// </summary>
    public class BaseTests
    {
        // From the landing point (the base centre) the joystick walks the player about 3.9 units:
        // up-right on the stick is +x in the world, up-left is +z.
        private const string WalkToSlot0 = "drag Joystick 100 100 0.8";
        /// <summary>
        /// Up-left on the stick, so by the mapping above this walk goes along +z from the landing
        /// point.
        /// </summary>
        private const string WalkToSlot2 = "drag Joystick -100 100 0.8";
        /// <summary>
        /// The reverse of WalkToSlot0's direction (-x), held more than twice as long, so from slot
        /// 0 it walks back across the base to slot 1.
        /// </summary>
        private const string WalkSlot0ToSlot1 = "drag Joystick -100 -100 1.8";
        private const string BuildButton = "BaseCanvas/BButton";
        /// <summary>
        /// The build button of the first entry instantiated in the buildings list; which building
        /// it builds depends on the slot, a crystal mine at slot 0 and a turret at slot 2 in these
        /// tests.
        /// </summary>
        private const string ListEntryButton = "BaseCanvas/BuildingsScroll/BuildingsContainer/BuildingElement(Clone)/BuildUpgradeButton";

        /// <summary>
        /// The price checks below assume these amounts: a first mine takes 100 coins and 10
        /// crystals (500 to 400, 50 to 40), and a full refund brings them back to 500 and 50.
        /// </summary>
        private static GameSession enterBase()
        {
            GameSession game = new GameSession();
            game.Run("skiptut", "wait 2", "openBaseBuilding", "wait 3", "addCoins 500", "setbasecrystals 50");
            return game;
        }

        private static BaseController controller()
        {
            return GameObject.Find("BaseController").GetComponent<BaseController>();
        }

        /// <summary>
        /// Reads the live slot from the scene's controller, so each call sees the state after the
        /// last Run.
        /// </summary>
        private static BaseController.BaseSlot slot(int id)
        {
            return controller().SlotList[id];
        }

        /// <summary>
        /// Puts a complete crystal mine of that level in the save's slot 0, its grind begun at
        /// grindTimeStart, and the base out of any pause.
        /// </summary>
        private static void saveGrindingMine(int level, double lastBuildTimeEnd, double grindTimeStart)
        {
            // Written into the save before openBaseBuilding runs, so the controller sees a
            // finished level-N mine that has been grinding since grindTimeStart; -1 marks the
            // times as unset, as PauseStart reads after resumebase.
            GameData.Instance.GetBaseBuilderData().Slots.Add(new BaseBuilderSlotData
            {
                Id = 0, Tier = 1, Level = level, Type = BaseSlotType.TYPE_BUILDER,
                BuildingType = BaseBuildingType.BUILDING_CRYSTAL_MINE, State = BaseSlotState.STATE_COMPLETE,
                BuildTimeEnd = -1, LastBuildTimeEnd = lastBuildTimeEnd, IsGrinding = true, GrindTimeStart = grindTimeStart,
                GrindTimeEnd = grindTimeStart + 1, GrindStartOverride = -1, GrindEndOverride = -1, CurrentHealth = -1,
            });
            // Clears any pause so the base opens unpaused and no pause time is taken off the
            // offline grind.
            GameData.Instance.GetBaseBuilderData().PauseStart = -1;
            GameData.Instance.GetBaseBuilderData().PauseEnd = -1;
        }

        private static void buildFromList(GameSession game)
        {
            // Only works with the player already beside a slot: the Build button is shown only in
            // proximity range.
            game.Run("tap " + BuildButton, "tap " + ListEntryButton);
        }

        [Fact]
        public void WalkingToASlotSelectsIt()
        {
            using (GameSession game = enterBase())
            {
                Assert.Equal(3, controller().SlotList.Count);
                Assert.Equal(BaseScene.LandingPoint, GameObject.FindWithTag("Player").transform.position);
                Assert.DoesNotContain("[button] " + BuildButton, game.Screen);

                // The wait gives the slot's proximity handler a frame to notice the player has
                // arrived.
                game.Run(WalkToSlot0, "wait 0.2");

                Assert.True(slot(0).Object.GetComponentInChildren<BaseSlotActivityHandler>().IsPlayerInProximityRange);
                Assert.Contains("[button] " + BuildButton, game.Screen);
            }
        }

        [Fact]
        public void BuildingTakesThePriceAndCompletesWhenItsTimeIsUp()
        {
            string saveFolder;
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0, "tap " + BuildButton);
                // The list shows the 2 s build time, which is why the test sleeps 2100 ms below.
                Assert.Contains("BuildingElement(Clone)/Time: 2s", game.Screen);

                game.Run("tap " + ListEntryButton);
                Assert.Equal(400, GameData.Instance.getCoins());
                Assert.Equal(40, GameData.Instance.getCrystals());
                Assert.Equal(BaseSlotState.STATE_BUILDING, slot(0).State);
                // The end lies about 2 s ahead of the system clock; the lower bound leaves room
                // for the time spent between the tap and this check.
                Assert.InRange(slot(0).BuildTimeEnd - Utils.getSystemTimestamp(), 1.5, 2.0);

                // A real sleep, since build times follow the system clock and not game time; the
                // wait then lets the controller see the time is up.
                Thread.Sleep(2100);
                game.Run("wait 0.2");
                Assert.Equal(BaseSlotState.STATE_COMPLETE, slot(0).State);
                Assert.Equal(1, slot(0).Level);

                // Kept before the session is disposed so the second session can start on the same
                // save.
                saveFolder = game.SaveFolder;
            }

            // Saved: the app started again on the same save finds the mine.
            using (GameSession again = new GameSession(saveFolder))
            {
                again.Run("wait 1");
                BaseBuilderSlotData saved = GameData.Instance.GetBaseBuilderData().Slots[0];
                Assert.Equal(BaseBuildingType.BUILDING_CRYSTAL_MINE, saved.BuildingType);
                Assert.Equal(1, saved.Level);
                Assert.Equal(BaseSlotState.STATE_COMPLETE, saved.State);
            }
        }

        [Fact]
        public void UpgradingBuildsTheNextLevel()
        {
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0);
                buildFromList(game);
                // CNButton finishes the build at once without taking coins or crystals (they stay
                // at 400 and 40), so the drop to 200 and 20 is the price of the upgrade to level
                // 2.
                game.Run("tap BaseCanvas/CNButton", "tap BaseCanvas/UButton");
                Assert.Contains("UpgradeBuildingPanel/Description: Upgrade From Level 1 to 2", game.Screen);

                game.Run("tap BaseCanvas/UpgradeBuildingPanel/BuildUpgradeButton");
                Assert.Equal(200, GameData.Instance.getCoins());
                Assert.Equal(20, GameData.Instance.getCrystals());
                Assert.Equal(BaseSlotState.STATE_BUILDING, slot(0).State);

                // The upgrade to level 2 takes 3 s, so a sleep just past that lets it complete.
                Thread.Sleep(3100);
                game.Run("wait 0.2");
                Assert.Equal(BaseSlotState.STATE_COMPLETE, slot(0).State);
                Assert.Equal(2, slot(0).Level);
            }
        }

        [Fact]
        public void CancelRefundsAndCompleteNowFinishes()
        {
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0);
                buildFromList(game);
                game.Run("tap BaseCanvas/CButton");
                // Cancel refunds the whole price: back to the 500 coins and 50 crystals set by
                // enterBase.
                Assert.Equal(500, GameData.Instance.getCoins());
                Assert.Equal(50, GameData.Instance.getCrystals());
                Assert.Equal(BaseSlotState.STATE_EMPTY, slot(0).State);
                Assert.Equal(BaseBuildingType.BUILDING_NONE, slot(0).BuildingType);

                // Build again, walk to the other builder slot: its Build offers to complete the first.
                buildFromList(game);
                game.Run(WalkSlot0ToSlot1, "tap " + BuildButton);
                Assert.Contains("UpgradeInProgressPanel/CompleteButton/Text: Complete for 1 HC", game.Screen);

                game.Run("tap BaseCanvas/UpgradeInProgressPanel/CompleteButton");
                Assert.Equal(BaseSlotState.STATE_COMPLETE, slot(0).State);
                Assert.Equal(1, slot(0).Level);
                // Checks the save as well as the live slot, so completing from another slot is
                // also written to the save data.
                Assert.Equal(BaseSlotState.STATE_COMPLETE, GameData.Instance.GetBaseBuilderData().Slots[0].State);
            }
        }

        [Fact]
        public void TheMineProducesCrystalsAndADefenceCanBeDestroyed()
        {
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0);
                buildFromList(game);
                game.Run("tap BaseCanvas/CNButton", "wait 0.1");
                // The mine grinds 2 crystals a second, so after about 1 s of real time 40 becomes
                // 42.
                Assert.Equal(40, GameData.Instance.getCrystals());
                Thread.Sleep(1100);
                game.Run("wait 0.1");
                Assert.Equal(42, GameData.Instance.getCrystals());

                // The reverse of WalkToSlot0 for the same time brings the player back near the
                // landing point before walking to slot 2.
                game.Run("drag Joystick -100 -100 0.8", WalkToSlot2);
                buildFromList(game);
                game.Run("tap BaseCanvas/CNButton", "wait 0.1");
                Assert.Equal(BaseBuildingType.BUILDING_DEFENSE_TURRET, slot(2).BuildingType);
                // A new turret starts at 300 health; the first attack of 100 leaves 200, and 250
                // more takes it below zero, which destroys it.
                Assert.Equal(300f, slot(2).CurrentHealth);

                game.Run("attackbaseslot 2 100");
                Assert.Equal(200f, slot(2).CurrentHealth);
                game.Run("attackbaseslot 2 250");
                Assert.Equal(BaseSlotState.STATE_DESTROYED, slot(2).State);
                Assert.Equal(BaseSlotState.STATE_DESTROYED, GameData.Instance.GetBaseBuilderData().Slots[2].State);
            }
        }

        [Fact]
        public void BaseConsoleCommands()
        {
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0);
                buildFromList(game);

                game.Run("pausebase");
                // While paused, PauseStart holds a time instead of -1, and the complete-now button
                // is hidden.
                Assert.NotEqual(-1, controller().PauseStart);
                Assert.DoesNotContain("[button] BaseCanvas/CNButton", game.Screen);
                double end = slot(0).BuildTimeEnd;
                Thread.Sleep(300);
                game.Run("resumebase", "wait 0.1");
                Assert.Equal(-1, controller().PauseStart);
                // Resuming pushes the build end back by the paused time: about 0.3 s of sleep plus
                // the 0.1 s wait, so 0.25 to 1.0.
                Assert.InRange(slot(0).BuildTimeEnd - end, 0.25, 1.0);
                Assert.Contains("[button] BaseCanvas/CNButton", game.Screen);

                game.Run("tap BaseCanvas/CNButton", "showbasedebug 1", "wait 0.1");
                Assert.Contains("HUD/DEBUGTXT: Grinding in progress (Id:0 - BUILDING_CRYSTAL_MINE)", game.Screen);

                game.Run("setbasecrystals 7");
                Assert.Equal(7, GameData.Instance.getCrystals());
                game.Run("resetbasecrystals");
                Assert.Equal(0, GameData.Instance.getCrystals());

                game.Run("resetbaseslot 0");
                Assert.Equal(BaseBuildingType.BUILDING_NONE, slot(0).BuildingType);
                buildFromList(game);
                game.Run("resetbase");
                Assert.All(controller().SlotList, s => Assert.Equal(BaseSlotState.STATE_EMPTY, s.State));
                // resetbase empties every live slot and sets every saved slot back to level 0.
                Assert.All(GameData.Instance.GetBaseBuilderData().Slots, s => Assert.Equal(0, s.Level));
            }
        }

        [Fact]
        public void TimeUnitsToSecondsAndGrindingPerSecond()
        {
            using (GameSession game = enterBase())
            {
                BaseController base_ = controller();
                Assert.Equal(5, base_.TimeUnitToSeconds(TimeUnit.TIMEUNIT_SECOND, 5));
                Assert.Equal(120, base_.TimeUnitToSeconds(TimeUnit.TIMEUNIT_MINUTE, 2));
                Assert.Equal(7200, base_.TimeUnitToSeconds(TimeUnit.TIMEUNIT_HOUR, 2));
                // 30 per 2 minutes is 30 / 120 = 0.25 a second; 2 per 1 second is 2.
                Assert.Equal(0.25f, base_.GrindAmountPerSecond(TimeUnit.TIMEUNIT_MINUTE, 2, 30f));
                Assert.Equal(2f, base_.GrindAmountPerSecond(TimeUnit.TIMEUNIT_SECOND, 1, 2f));
                Assert.Equal(1, base_.GetHCAmountFromSeconds(30));
                // Hard currency for remaining seconds: 30 s costs 1, an hour costs 20.
                Assert.Equal(20, base_.GetHCAmountFromSeconds(3600));
            }
        }

        [Fact]
        public void OfflineProductionIsCappedAtTheStorage()
        {
            using (GameSession game = new GameSession())
            {
                // A level-1 mine that started grinding an hour ago (2 crystals a second).
                game.Run("skiptut", "wait 1");
                double now = Utils.getSystemTimestamp();
                // An hour at 2 crystals a second would make 7200 crystals, far past the storage
                // cap checked below.
                saveGrindingMine(1, -1, now - 3600);

                game.Run("openBaseBuilding", "wait 3");

                // Storage: 100 by default plus 50 for the level-1 mine.
                Assert.Equal(150, controller().GetMaximumStorageCapacity(BuildingResourceType.RESOURCE_CRYSTAL));
                // The offline production is cut to exactly the 150 cap rather than the 7200 grown.
                Assert.Equal(150, GameData.Instance.getCrystals());
            }
        }

        [Fact]
        public void AnUpgradeFinishedBeforeTheBaseOpensPaysItsTimeOnce()
        {
            using (GameSession game = new GameSession())
            {
                // A mine whose upgrade to level 2 finished 10 s ago, after 10 s of level-1 grinding.
                game.Run("skiptut", "wait 1");
                double now = Utils.getSystemTimestamp();
                // Grind began 20 s ago and the upgrade ended 10 s ago, so the first 10 s count at
                // level 1 and the last 10 s at level 2.
                saveGrindingMine(2, now - 10, now - 20);

                game.Run("openBaseBuilding", "wait 3");

                // 10 s at 2 a second, then 10 s at 5 a second, and the few seconds since.
                Assert.InRange(GameData.Instance.getCrystals(), 70, 90);
            }
        }

        [Fact]
        public void InstanceLimitHidesTheMineFromTheOtherSlot()
        {
            using (GameSession game = enterBase())
            {
                game.Run(WalkToSlot0);
                buildFromList(game);
                // The mine counts toward the limit as soon as building starts, before it is
                // complete.
                Assert.Equal(1, controller().GetAlreadyBuiltNumber(BaseBuildingType.BUILDING_CRYSTAL_MINE));

                game.Run(WalkSlot0ToSlot1, "tap " + BuildButton, "tap BaseCanvas/UpgradeInProgressPanel/CompleteButton");
                // With one mine already built, the list for slot 1 has no entries, so
                // ListEntryButton does not exist there.
                Assert.Contains("BaseCanvas/BuildingsScroll/NoElementsText: No buildings available", game.Screen);
                Assert.DoesNotContain(ListEntryButton, game.Screen);

                // Emptying slot 0 frees the limit, and the mine shows up again in slot 1's list.
                game.Run("resetbaseslot 0", "tap " + BuildButton);
                Assert.Contains("[button] " + ListEntryButton, game.Screen);
            }
        }
    }
}
