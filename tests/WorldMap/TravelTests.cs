/*
 * Tests the raft's travel between islands, both in RaftTravelModule's logic and on the world map
 * scene that shows it. Each test opens a World, sets up travel, energy or inventory through the
 * shared logic, loads the map with WorldMapScene.Load where it needs the scene, and checks the
 * raft's position, its route line, the trip panel and the island button. Time on a trip is moved
 * on either with RaftTravelModuleTests.Elapse or by pulling the module's saved StartTime back
 * through State, and the map loaded afterwards must pick the trip up from that state. StartTrip
 * and PanTo repeat what the map's buttons and camera do for a player.
 */
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI.YesNoDialog;
using Tests.Controls;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.WorldMap.Scene;

namespace Tests.WorldMap
{
    public class TravelTests
    {
        /// <summary>
        /// Evaluated on every use, so each test reaches the shared logic of its own World.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static RaftTravelModule Travel => Logic.Get<RaftTravelModule>();

        /// <summary>
        /// The raft's current world position, read afresh from the RaftMover singleton on each use.
        /// </summary>
        private static Vector3 Raft => RaftMover.instance.transform.position;

        /// <summary>What the start-trip buttons do: the preview draws the route, then the trip starts.</summary>
        internal static void StartTrip(string destination, bool fast = false, int energy = 0)
        {
            // The preview is called before StartNewTrip, in the order the buttons use; fast and
            // energy are passed on unchanged.
            TravelManager.instance.ShowStartTripInformationCanvas(destination);
            TravelManager.instance.StartNewTrip(destination, fast, energy);
        }

        /// <summary>The player pans the map until the island is in view.</summary>
        private static void PanTo(string island)
        {
            // Sixty frames give the camera time to reach the island before anything on it is
            // tapped.
            CameraMover.Instance.SetPositionToMove(TravelManager.instance.GetIslandTrans(island).position);
            World.Frames(60);
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.5f)
        {
            // Positions are compared by distance with half a unit of tolerance by default, since
            // the raft's motion is checked only approximately; the message prints both vectors.
            Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");
        }

        [Fact]
        public void TheMap_PutsTheRaftAtTheIslandLastReached()
        {
            using (new World())
            {
                // Starting and ending a trip at once records the trader island as the last one
                // reached, with no frames run.
                Travel.StartTravelTo("region1_trader");
                Travel.EndTravel();

                // ErrorLog collects what is logged while the map loads, and the assertion allows
                // no errors.
                using (var log = new ErrorLog())
                {
                    WorldMapScene.Load();
                    Assert.Empty(log.Errors);
                }

                // The raft stands at the trader island and draws no route line, because no trip is
                // under way.
                AssertNear(new Vector3(-50, 0, 50), Raft);
                Assert.Equal(0, RaftMover.instance.GetComponent<LineRenderer>().positionCount);
                Assert.Equal("region1_trader", TravelManager.instance.GetCurrentIsland().nameKey);
            }
        }

        [Fact]
        public void TheMap_ContinuesATripUnderWay_FromWhereTheRaftIsNow()
        {
            using (new World())
            {
                // One food_water is held because the forest trip cannot start without it, as the
                // start button test shows.
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                Travel.StartTravelTo("region1_forest");
                // After Elapse moves the trip on by 300, loading the map must place the raft
                // partway, at (25, 0, 20), with a two-point route line still drawn.
                RaftTravelModuleTests.Elapse(Travel, 300);

                WorldMapScene.Load();

                AssertNear(new Vector3(25, 0, 20), Raft);
                Assert.Equal(2, RaftMover.instance.GetComponent<LineRenderer>().positionCount);
            }
        }

        [Fact]
        public void TheMap_ContinuesAFastTrip_FromWhereTheRaftIsNow()
        {
            using (new World())
            {
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                // SetFastTravel(10) makes the trip fast, and moving StartTime back by 2900 puts it
                // about three seconds in, which the comment below reads as halfway.
                Travel.SetFastTravel(10);
                Travel.StartTravelTo("region1_forest");
                State<RaftTravelPositions>(Travel).StartTime -= 2900;

                WorldMapScene.Load();

                // 3 s of the fast trip's 6 s are left: the raft is halfway, and still travelling.
                AssertNear(new Vector3(25, 0, 20), Raft, 2f);
                Assert.True(Travel.GetIsTravel());
                // The trip is still reported as coming from home, so the map resumed it instead of
                // ending it.
                Assert.Equal("region1_home", Travel.GetFromTravel());
            }
        }

        [Fact]
        public void TheRaft_SailsTheRoute_AndReachesTheIslandWhenTheTimeIsUp()
        {
            using (new World())
            {
                WorldMapScene.Load();
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                string reached = null;
                // The handler keeps the island reported on arrival, so the test can tell whether
                // and where the raft has arrived.
                Travel.onIslandReached += s => reached = s;

                // A fast trip using 10 energy; ninety frames in, the raft must be near the middle
                // within 4 units and must not have arrived.
                StartTrip("region1_forest", true, 10);
                World.Frames(30 * 3);
                AssertNear(new Vector3(25, 0, 20), Raft, 4f);
                Assert.Null(reached);

                // 120 more frames, 210 in all, carry the raft past the trip's end: it reports the
                // forest, stands at (50, 0, 40) and clears its route line.
                World.Frames(30 * 4);

                Assert.Equal("region1_forest", reached);
                AssertNear(new Vector3(50, 0, 40), Raft);
                Assert.Equal(0, RaftMover.instance.GetComponent<LineRenderer>().positionCount);
            }
        }

        [Fact]
        public void TheRaft_ResumedInTheTripsLastSecond_OnARouteWithBends_ReachesTheIsland()
        {
            using (new World())
            {
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                Travel.StartTravelTo("region1_forest");
                WorldMapScene.Load();
                string reached = null;
                Travel.onIslandReached += s => reached = s;
                using var log = new ErrorLog();
                // What the navmesh gives around the coast: a route with bends.
                var path = Fields.Get<NavMeshPath>(RaftMover.instance, "_path");
                typeof(NavMeshPath).GetMethod("Set", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(path, new object[]
                {
                    new[] { new Vector3(0, 0, 0), new Vector3(0.1f, 0, 0), new Vector3(0.1f, 0, 0.1f), new Vector3(60.2f, 0, 0.1f) },
                    NavMeshPathStatus.PathComplete
                });

                // The player comes back to the game in the trip's last second.
                State<RaftTravelPositions>(Travel).StartTime -= Travel.GetRemainedTravelTimeInMS() - 999;
                // Pausing and resuming the engine is what happens when the player returns to the
                // game; eight frames must then finish the trip on the bent route without errors.
                Engine.Pause(true);
                Engine.Pause(false);
                World.Frames(8);

                Assert.Empty(log.Errors);
                Assert.Equal("region1_forest", reached);
            }
        }

        [Fact]
        public void TravelManager_AnswersIslandAndRouteQueries()
        {
            using (new World())
            {
                WorldMapScene.Load();
                var map = TravelManager.instance;

                // Each assertion pins one lookup against the map's island setup: object name,
                // scene name, difficulty, position, route distance and a route's starting island.
                Assert.Equal("Forest", map.GetIslandByName("region1_forest").name);
                Assert.Equal("HomeLocation", map.GetCurrentIslandConfig().SceneName);
                Assert.Equal(3, map.GetIslandConfig("region2_volcano").Difficult);
                Assert.Equal(new Vector3(120, 0, -20), map.GetIslandTrans("region1_rocks").position);
                Assert.Equal(900, map.GetRouteTo("region1_rocks").Distance);
                Assert.Equal("region1_home", map.GetAllRoutesFromTo("region1_trader", "region1_home")[0].From);
                // The forest maps to its scene and back, the lighthouse has no island scene yet
                // CanTravel still holds for it, and the volcano cannot be travelled to.
                Assert.Equal("ForestIsland", AreaIsland.IslandNamesToSceneMap["region1_forest"]);
                Assert.Equal("region1_forest", AreaIsland.SceneNamesToIslandMap["ForestIsland"]);
                Assert.False(AreaIsland.IslandNamesToSceneMap.ContainsKey("region1_lighthouse"));
                Assert.True(map.GetIslandByName("region1_forest").CanTravel());
                Assert.True(map.GetIslandByName("region1_lighthouse").CanTravel());
                Assert.False(map.GetIslandByName("region2_volcano").CanTravel());
            }
        }

        [Fact]
        public void FromTheLighthouse_EveryIslandTheMapOffers_HasATrip()
        {
            using (new World())
            {
                Travel.StartTravelTo("region1_lighthouse");
                Travel.EndTravel();
                // The second region is switched on and the trader island started, so the volcano
                // and the trader island get icons beside the first region's islands.
                Logic.Get<GlobalMapRegionModule>().ActivateDeactivateRegion("SecondRegion", true);
                Logic.Get<RandomIslandsGeneratorModule>().SetIsland("region1_trader");
                Logic.Get<RandomIslandsGeneratorModule>().StartRandomIsland("region1_trader", 3600, 0);
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                var scene = WorldMapScene.Load();
                using var log = new ErrorLog();
                // Icons are the map canvas's components that are IIslandIcon or OnIslandTimer,
                // keyed by the island in each one's private _currentIsland; ToDictionary throws if
                // two share an island.
                var icons = Find(scene, "Canvas/OnMap").GetComponentsInChildren<MonoBehaviour>().Where(c => c is IIslandIcon || c is OnIslandTimer)
                    .ToDictionary(icon => Fields.Get<AreaIsland>(icon, "_currentIsland").nameKey);
                Assert.Equal(new[] { "region1_forest", "region1_home", "region1_lighthouse", "region1_rocks", "region1_trader", "region2_volcano" },
                    icons.Keys.OrderBy(key => key));

                // The player taps an island's icon (or the event island's timer) and reads the trip.
                void Open(string island)
                {
                    PanTo(island);
                    Hud.Tap(icons[island].gameObject);
                    Assert.Equal(GameLocalization.Localize(island + "_key"), Text(scene, "Canvas/StartTrip/Panel/Name"));
                    Assert.Equal($"{TravelManager.instance.GetRouteTo(island).EnergyNeeded}", Text(scene, "Canvas/StartTrip/Panel/Energy"));
                }

                // The lighthouse is skipped because the raft is already there, and no preview is
                // shown for the current island.
                foreach (var island in icons.Keys.Where(key => key != "region1_lighthouse"))
                {
                    Open(island);
                    Tap(scene, "Canvas/StartTrip/Panel/Close");
                }

                // The forest is opened once more, and Start must begin a trip to it with nothing
                // logged as an error over the whole pass.
                Open("region1_forest");
                Tap(scene, "Canvas/StartTrip/Panel/Start");
                Assert.Equal("region1_forest", Travel.GetToTravel());
                Assert.Empty(log.Errors);
            }
        }

        [Fact]
        public void TappingAnIsland_DrawsTheRoute_AndShowsTheIslandTheTripTimesAndTheRequirements()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);

                // A touch that ends over the rocks island's screen position is fed in through
                // Input.SetTouches for one frame, then cleared so that it does not repeat.
                var rocks = Camera.main.WorldToScreenPoint(Find(scene, "Islands/Rocks").position);
                UnityEngine.Input.SetTouches(new Touch { position = rocks, phase = TouchPhase.Ended });
                World.Frames(1);
                UnityEngine.Input.SetTouches();

                // The tap draws a two-point route and fills the panel: a 15-minute trip, a
                // 10-second fast trip and 15 energy.
                Assert.Equal(2, RaftMover.instance.GetComponent<LineRenderer>().positionCount);
                Assert.True(Find(scene, "Canvas/StartTrip/Panel").gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("region1_rocks_key"), Text(scene, "Canvas/StartTrip/Panel/Name"));
                Assert.Equal($"15{GameLocalization.Localize("minute")} 0{GameLocalization.Localize("second")}",
                    Text(scene, "Canvas/StartTrip/Panel/Time"));
                Assert.Equal($"0{GameLocalization.Localize("minute")} 10{GameLocalization.Localize("second")}",
                    Text(scene, "Canvas/StartTrip/Panel/FastTime"));
                Assert.Equal("15", Text(scene, "Canvas/StartTrip/Panel/Energy"));
                Assert.Equal(2, Find(scene, "Canvas/StartTrip/Panel/Resources").childCount);
                var requirements = Find(scene, "Canvas/StartTrip/Panel/Requirements/Content");
                // Counters are white when met and red when not: the held food_water makes the
                // first 1/1, while the second requirement is missing.
                Assert.Equal("<color=#FFFFFF>1<color=#E2DBC8>/1", Text(requirements.GetChild(0).gameObject, "Counter"));
                Assert.Equal("<color=#FF0000>0<color=#E2DBC8>/1", Text(requirements.GetChild(1).gameObject, "Counter"));
                var pips = Find(scene, "Canvas/StartTrip/Panel/Difficulty");
                // Difficulty shows as three pips, lit at alpha 1 and dimmed at 0.2, so the first
                // two are lit.
                Assert.Equal(new[] { 1f, 1f, 0.2f }, new[] { 0, 1, 2 }.Select(i => pips.GetChild(i).GetComponent<UnityEngine.UI.Image>().color.a));
            }
        }

        [Fact]
        public void ThePreview_IsNotShownForTheIslandTheRaftIsAt_NorWhileTravelling()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                var panel = Find(scene, "Canvas/StartTrip/Panel").gameObject;

                // The raft starts at home, so previewing home must leave the panel shut.
                TravelManager.instance.ShowStartTripInformationCanvas("region1_home");
                Assert.False(panel.activeSelf);

                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                StartTrip("region1_forest");
                // The panel is hidden by hand once the trip has started, so the next check shows
                // that the preview stays shut during travel.
                panel.SetActive(false);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_rocks");
                Assert.False(panel.activeSelf);
            }
        }

        [Fact]
        public void TheStartButton_StartsTheTrip_WhenTheRequirementsAreMet()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_forest");

                Tap(scene, "Canvas/StartTrip/Panel/Start");

                // Starting uses up the food_water and closes the panel, and thirty frames later
                // the raft has moved along positive x.
                Assert.True(Travel.GetIsTravel());
                Assert.Equal("region1_forest", Travel.GetToTravel());
                Assert.Equal(0, Logic.Get<PlayerInventoryModule>().Count("food_water"));
                Assert.False(Find(scene, "Canvas/StartTrip/Panel").gameObject.activeSelf);
                World.Frames(30);
                Assert.True(Raft.x > 0.05f);
            }
        }

        [Fact]
        public void TheStartButton_SaysWhyATripCannotStart()
        {
            using (new World())
            {
                World.Load(SceneNames.WorldMap);
                var scene = Host.Scenes.Map.Root;
                // No food_water is held here, so the forest trip's requirement is unmet.
                TravelManager.instance.ShowStartTripInformationCanvas("region1_forest");

                Tap(scene, "Canvas/StartTrip/Panel/Start");

                Assert.False(Travel.GetIsTravel());
                var dialog = global::SimpleUI.SimpleUI.Instance.Get<YesNoDialog>();
                Assert.True(dialog.gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("not_enough_resources"), Text(dialog.gameObject, "Panel/Text"));

                // The dialog lies over the map's canvas: its OK takes the first tap, and the trip panel stays.
                World.Frames(30);
                Tap(dialog.gameObject, "Panel/Button1");
                World.Frames(30);
                Assert.False(dialog.gameObject.activeSelf);
                Assert.True(Find(scene, "Canvas/StartTrip/Panel").gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheFastButton_SpendsTheRoutesEnergy_OrOffersMoreEnergy()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                var energy = Logic.Get<EnergyModule>();
                // The forest's fast trip brings energy down to 10; after 3 more are spent, 7
                // remain, under the 15 the rocks route needs, so energy recovery opens instead of
                // a trip.
                energy.SpendEnergy(80);
                Logic.Get<PlayerInventoryModule>().Add("food_water", 2);
                Logic.Get<PlayerInventoryModule>().Add("food_meat_cooked", 1);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_forest");

                Tap(scene, "Canvas/StartTrip/Panel/Fast");

                Assert.True(Travel.GetIsFastTravel());
                Assert.Equal(10, energy.GetCurrentEnergy());
                Travel.EndTravel();
                energy.SpendEnergy(3);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_rocks");

                Tap(scene, "Canvas/StartTrip/Panel/Fast");

                Assert.False(Travel.GetIsTravel());
                Assert.True(Find(scene, "Canvas/EnergyRecovery").gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheIslandButton_SellsTheRestOfTheTrip_ThenEntersTheIsland()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_forest");
                Tap(scene, "Canvas/StartTrip/Panel/Start");
                // Once 300 of the trip has elapsed, the island button offers to sell the rest for
                // 5 energy, and tapping it turns the trip fast and leaves 95.
                RaftTravelModuleTests.Elapse(Travel, 300);
                PanTo("region1_forest");

                Assert.True(Find(scene, "Canvas/IslandButton/Button/Energy").gameObject.activeSelf);
                Assert.Equal("5", Text(scene, "Canvas/IslandButton/Button/Energy"));

                Tap(scene, "Canvas/IslandButton/Button");

                Assert.True(Travel.GetIsFastTravel());
                Assert.Equal(95, Logic.Get<EnergyModule>().GetCurrentEnergy());

                // The raft reaches the island, its timer's text over the island button.
                World.Frames(30 * 8);
                Assert.False(Travel.GetIsTravel());
                Assert.Equal(GameLocalization.Localize("enter"), Text(scene, "Canvas/IslandButton/Button/Enter"));
                // A second tap enters the island: a travel to the forest is counted and the
                // loading scene becomes active.
                Tap(scene, "Canvas/IslandButton/Button");
                World.Frames(1);

                var stats = Logic.Get<StatisticModule>();
                Assert.Equal(1, stats.GetStatisticCount(ActionType.Travel, "region1_forest"));
                Assert.True(stats.GetTempStats(TemporaryStats.IsDeadLastTime, "0"));
                Assert.Equal(SceneNames.LoadingScene, SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void TheIslandButton_OffersEnergyWhenTooLittleIsLeft_AndHidesAtTheLighthouse()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                // Spending 98 leaves too little to sell the rest of the trip, so the tap opens
                // energy recovery and the trip stays slow.
                Logic.Get<EnergyModule>().SpendEnergy(98);
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                TravelManager.instance.ShowStartTripInformationCanvas("region1_forest");
                Tap(scene, "Canvas/StartTrip/Panel/Start");
                PanTo("region1_forest");

                Tap(scene, "Canvas/IslandButton/Button");

                Assert.False(Travel.GetIsFastTravel());
                Assert.True(Find(scene, "Canvas/EnergyRecovery").gameObject.activeSelf);

                // Travelling to the lighthouse makes it the current island, and one frame later
                // the island button is hidden.
                Travel.EndTravel();
                Travel.StartTravelTo("region1_lighthouse");
                Travel.EndTravel();
                World.Frames(1);
                Assert.False(Find(scene, "Canvas/IslandButton/Button").gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheIslandRaft_AsksToLeave_NoStays_AndYesTakesThePlayerToTheWorldMap()
        {
            using (new World())
            {
                // The forest scene is loaded directly, and the island is entered in the logic so
                // that leaving it can be recorded.
                Host.Scenes.Register();
                SceneManager.LoadScene("ForestIsland");
                World.Frames(1);
                Logic.Get<IslandObjectsModule>().EnterIsland("ForestIsland");
                // The island raft is placed 10 units from the player at the origin; at that
                // distance no leave dialog opens.
                var raft = (GameObject)Object.Instantiate(Resources.Load("Raft/island_raft"));
                raft.transform.position = new Vector3(0, 0, 10);
                raft.SetActive(true);
                var player = Tests.Interactions.GameRig.Player(Vector3.zero);
                World.Frames(2);
                Assert.Null(global::SimpleUI.SimpleUI.Instance.Get<YesNoDialog>());

                // Within 1 unit of the raft the leave dialog opens; Button2 closes it, and the
                // forest stays the active scene.
                player.transform.position = new Vector3(0, 0, 9);
                World.Frames(8);
                var dialog = global::SimpleUI.SimpleUI.Instance.Get<YesNoDialog>().gameObject;
                Assert.Equal(GameLocalization.Localize("back_to_worldmap_title"), Text(dialog, "Panel/Title"));
                Tap(dialog, "Panel/Button2");
                World.Frames(8);
                Assert.False(dialog.activeSelf);
                Assert.Equal("ForestIsland", SceneManager.GetActiveScene().name);

                // The player steps away for a frame and back so the raft asks again; Button1 then
                // leaves, and after loading the exit, the last island and one travel to the world
                // map are recorded.
                player.transform.position = Vector3.zero;
                World.Frames(1);
                player.transform.position = new Vector3(0, 0, 9);
                World.Frames(8);
                Tap(dialog, "Panel/Button1");
                World.WhileLoading();

                Assert.True(Logic.Get<IslandObjectsModule>().IsFirstIslandExitted());
                Assert.True(Logic.Get<StatisticModule>().GetTempStats(TemporaryStats.LastIsland, "ForestIsland"));
                Assert.Equal(1, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, SceneNames.WorldMap));
                Assert.Equal(SceneNames.WorldMap, SceneManager.GetActiveScene().name);
            }
        }
    }
}
