/*
 * Tests the event islands that come and go on the world map: their lifetime, their cooldown, the
 * conditions that raise them and how the map shows them. Each test runs inside its own World, so
 * the save and the singletons start fresh. No test waits for time to pass: Elapse moves each
 * island's saved start back, and a later CheckAllIslands or map load then acts on the shifted
 * clock. Tests that need the scene load the world map through WorldMapScene and step it with
 * World.Frames.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using UnityEngine;
using Xunit;
using static Tests.WorldMap.Scene;

namespace Tests.WorldMap
{
    public class EventIslandTests
    {
        /// <summary>
        /// This is read anew on each use, because each World ends by quitting the player, and that
        /// destroys the singleton it goes through.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static RandomIslandsGeneratorModule Events => Logic.Get<RandomIslandsGeneratorModule>();

        /// <summary>Moves the start of every event island back, as if that many seconds had gone by.</summary>
        private static void Elapse(int seconds)
        {
            // Shifting every saved StartTime by the same amount ages each island, whether it is
            // active or waiting out its cooldown.
            foreach (var island in State<RandomIslands>(Events).AllRandomIslands.Values)
            {
                // StartTime is in milliseconds, so 3601 s becomes 3,601,000. The long literal
                // makes the product a long, so large spans cannot overflow int.
                island.StartTime -= seconds * 1000L;
            }
        }

        /// <summary>The map loaded at level 2 with home the island last left: the conditions that raise the trader's island.</summary>
        private static GameObject LoadTheMapAtLevel2FromHome()
        {
            // A fresh world is at level 1, as the theory rows below show, and this 100 exp brings
            // it to the level 2 that the trader's island needs.
            Logic.Get<ExperienceModule>().AddExp(100);
            Logic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, "HomeLocation");
            return WorldMapScene.Load();
        }

        [Fact]
        public void AnEventIsland_LivesItsLifetime_ThenGoesAndWaitsOutItsCooldown()
        {
            using (new World())
            {
                var told = new List<string>();
                // Both handlers add to one list, so the final assert checks the order of the two
                // events as well as their number.
                Events.onIslandShow += s => told.Add("show " + s);
                Events.onIslandDeactivate += s => told.Add("hide " + s);
                Events.SetIsland("region1_trader");
                // The island is set twice on purpose: the single entry asserted next shows that a
                // repeated SetIsland adds nothing.
                Events.SetIsland("region1_trader");
                Assert.Single(State<RandomIslands>(Events).AllRandomIslands);
                Assert.True(Events.IsSceneRandomIsland("TraderIsland"));
                Assert.False(Events.IsSceneRandomIsland("ForestIsland"));

                // The island gets a 3600 s lifetime and a 7200 s cooldown, as the checks below
                // bear out.
                Events.StartRandomIsland("region1_trader", 3600, 7200);

                Assert.True(Events.GetIslandActive("region1_trader"));
                Assert.Equal(1, Events.GetAcitveIslandCount());
                Assert.InRange(Events.GetTimeLeft("region1_trader"), 3599, 3600);
                Assert.True(Logic.Get<TradeIslandModule>().IsActive());

                // This is one second past the lifetime. CheckAllIslands is called so that the
                // expiry is acted on, and the hide event fires, before the asserts.
                Elapse(3601);
                Events.CheckAllIslands();

                Assert.False(Events.GetIslandActive("region1_trader"));
                Assert.Equal(0, Events.GetTimeLeft("region1_trader"));
                // The cooldown counts from the end of the lifetime. The island started 3601 s ago
                // and ended 1 s ago, so about 7199 of its 7200 s remain.
                Assert.InRange(Events.GetTimeToSpawnLeft("region1_trader"), 7198, 7199);
                Assert.False(Logic.Get<TradeIslandModule>().IsActive());
                Assert.Equal(new[] { "show region1_trader", "hide region1_trader" }, told);

                Elapse(7200);
                // Once the cooldown has passed the wait reads 0, not a negative number, and no
                // CheckAllIslands call is needed first.
                Assert.Equal(0, Events.GetTimeToSpawnLeft("region1_trader"));
            }
        }

        [Fact]
        public void AnExpiredEventIsland_StaysWhileTheRaftIsHeadingThere()
        {
            using (new World())
            {
                Events.SetIsland("region1_trader");
                Events.StartRandomIsland("region1_trader", 60, 0);
                Logic.Get<RaftTravelModule>().StartTravelTo("region1_trader");
                Elapse(61);

                // The 60 s lifetime is over, but the island must stay active while the raft is
                // still on its way there.
                Events.CheckAllIslands();

                Assert.True(Events.GetIslandActive("region1_trader"));
            }
        }

        /// <summary>
        /// Each row checks one condition against a fresh world that has two trips to ForestIsland
        /// stored. The world starts at level 1 with 100 energy, so the level 1 row passes and the
        /// level 2 row fails. The Travel row matches the stored count. With no wood harvested, the
        /// greater-than-0 row fails. A None compare type fails whatever the count.
        /// </summary>
        [Theory]
        [InlineData(ActionType.PlayerLevel, ConfigUtils.CompareType.GreaterEqual, 1, "", true)]
        [InlineData(ActionType.PlayerLevel, ConfigUtils.CompareType.GreaterEqual, 2, "", false)]
        [InlineData(ActionType.PlayerEnergy, ConfigUtils.CompareType.Equal, 100, "", true)]
        [InlineData(ActionType.Travel, ConfigUtils.CompareType.GreaterEqual, 2, "ForestIsland", true)]
        [InlineData(ActionType.Harvest, ConfigUtils.CompareType.Greater, 0, "res_wood", false)]
        [InlineData(ActionType.EventIslandCounter, ConfigUtils.CompareType.Equal, 0, "", true)]
        [InlineData(ActionType.QuestComplete, ConfigUtils.CompareType.Equal, 0, "", false)]
        [InlineData(ActionType.PlayerLevel, ConfigUtils.CompareType.None, 1, "", false)]
        public void CheckConditionByType_ComparesTheCountOfItsKind(ActionType type, ConfigUtils.CompareType how, int counter, string id,
            bool expected)
        {
            using (new World())
            {
                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, "ForestIsland", 2);

                Assert.Equal(expected, Events.CheckConditionByType(new Condition
                {
                    ConditionType = type, CompareType = how, Counter = counter, CompareId = id
                }));
            }
        }

        [Fact]
        public void CheckTemporaryByType_AsksWhichIslandWasLeftLast()
        {
            using (new World())
            {
                Logic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, "HomeLocation");

                // Only the island that was stored matches; a different id, or a None type, gives
                // false.
                Assert.True(Events.CheckTemporaryByType(new Condition { TemporaryTypes = TemporaryStats.LastIsland, CompareId = "HomeLocation" }));
                Assert.False(Events.CheckTemporaryByType(new Condition { TemporaryTypes = TemporaryStats.LastIsland, CompareId = "RockIsland" }));
                Assert.False(Events.CheckTemporaryByType(new Condition { TemporaryTypes = TemporaryStats.None }));
            }
        }

        [Fact]
        public void TheMap_RaisesTheTraderIsland_WhenItsConditionsHold_AndAnnouncesIt()
        {
            using (new World())
            {
                // Level 2 and home as the last island are both set before the map loads, so the
                // load raises the trader's island with its full 3600 s.
                var scene = LoadTheMapAtLevel2FromHome();

                Assert.True(Events.GetIslandActive("region1_trader"));
                Assert.InRange(Events.GetTimeLeft("region1_trader"), 3599, 3600);
                Assert.True(Find(scene, "Islands/Trader/Model").gameObject.activeSelf);
                var popup = global::SimpleUI.SimpleUI.Instance.Get<EventIslandShow>().gameObject;
                Assert.True(popup.activeSelf);
                Assert.Equal(GameLocalization.Localize("region1_trader_key"), Text(popup, "Panel/Name"));

                // After 30 frames the test taps Show. The next 60 frames must bring the camera
                // within 20 units of the trader's point and close the popup.
                World.Frames(30);
                Tap(popup, "Panel/Show");
                World.Frames(60);
                Assert.True(Vector3.Distance(Camera.main.transform.position, new Vector3(-40, 102.1f, -85)) < 20);
                Assert.False(popup.activeSelf);
            }
        }

        [Fact]
        public void TheTraderPopupsClose_ClosesIt_AndTheMapPansAndTakesTapsAgain()
        {
            using (new World())
            {
                var scene = LoadTheMapAtLevel2FromHome();
                var popup = global::SimpleUI.SimpleUI.Instance.Get<EventIslandShow>().gameObject;
                World.Frames(30);

                // Closing the popup must also hand the map its input back, which the drag and the
                // tap below check.
                Tap(popup, "Panel/Close");
                World.Frames(30);
                Assert.False(popup.activeSelf);

                // A finger drags the map towards the trader's island until its timer is well on the screen, and taps it.
                var start = Camera.main.transform.position;
                var timer = Find(scene, "Canvas/OnMap").GetComponentInChildren<OnIslandTimer>().transform;
                Input.SetTouches(new Touch { deltaPosition = new Vector2(20, -20) });
                // A finger is held down, moving 20 px right and 20 px down each frame, for at most
                // 200 frames. The loop stops once the timer is at least 200 px inside every edge
                // of the screen.
                for (var frame = 0; frame < 200 && !new Rect(200, 200, Screen.width - 400, Screen.height - 400).Contains(timer.position); frame++)
                {
                    World.Frames(1);
                }

                // The finger is lifted before the tap, so the drag cannot run into it.
                Input.SetTouches();
                Assert.True(Camera.main.transform.position.x < start.x - 10);
                Controls.Hud.Tap(timer.gameObject);
                Assert.Equal(GameLocalization.Localize("region1_trader_key"), Text(scene, "Canvas/StartTrip/Panel/Name"));
            }
        }

        [Fact]
        public void TheMap_RaisesNoEventIsland_BeforeItsConditionsHold_OrDuringItsCooldown()
        {
            using (new World())
            {
                // Home is the last island but the level is still 1, so this first load must not
                // raise the trader's island.
                Logic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, "HomeLocation");
                WorldMapScene.Load();
                Assert.False(Events.GetIslandActive("region1_trader"));

                Logic.Get<ExperienceModule>().AddExp(100);
                // Now at level 2, the island is run by hand through a 60 s life and left 1 s into
                // its 7200 s cooldown, so the second load must not raise it again.
                Events.StartRandomIsland("region1_trader", 60, 7200);
                Elapse(61);
                Events.CheckAllIslands();
                WorldMapScene.Load();

                Assert.False(Events.GetIslandActive("region1_trader"));
            }
        }

        [Fact]
        public void TheEventIslandsTimer_CountsDown_AndTheIslandSinksWithItWhenItEnds()
        {
            using (new World())
            {
                Events.SetIsland("region1_trader");
                // 3725 s is 1 h 2 min 5 s, and with no cooldown only the island's own end matters.
                Events.StartRandomIsland("region1_trader", 3725, 0);
                var scene = WorldMapScene.Load();
                var timer = Find(scene, "Canvas/OnMap").GetComponentInChildren<OnIslandTimer>();
                var model = Find(scene, "Islands/Trader/Model");
                // The expected text is one second under 01:02:05, because the time left is already
                // below 3725 s when it is shown.
                Assert.Equal("01:02:04", Text(timer.gameObject, "Text"));
                Assert.True(model.gameObject.activeSelf);

                // Invoking the click directly, with no touch, must open the same trip panel as a
                // tap does.
                timer.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.Equal(GameLocalization.Localize("region1_trader_key"), Text(scene, "Canvas/StartTrip/Panel/Name"));

                Elapse(3725);
                // The whole lifetime is elapsed at once. Within the next 55 frames the timer must
                // read zero and the model must sink below a local z of -0.5.
                World.Frames(55);
                Assert.Equal("00:00:00", Text(timer.gameObject, "Text"));
                Assert.True(model.localPosition.z < -0.5f);

                // 60 more frames finish the sinking: the model is hidden and the timer destroyed,
                // and Unity's overloaded == reports a destroyed object as null.
                World.Frames(60);
                Assert.False(model.gameObject.activeSelf);
                Assert.True(timer == null);
            }
        }
    }
}
