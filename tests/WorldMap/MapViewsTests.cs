/*
 * Tests the world map's views: the icons over islands that can be sailed to, the trip preview
 * panel, the raft's timer and header, edge pointers toward islands off screen, camera moves with
 * one or two fingers, the aim button, and the marker of the last death. Each test loads the map in
 * a fresh World through WorldMapScene and steps it with World.Frames. It then checks the scene's
 * objects, the camera and the shared-logic modules. Camera positions are checked against
 * CamOffset: when the camera frames a point, it sits at that point plus the offset.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.GlobalMap;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Tests.Controls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.WorldMap.Scene;

namespace Tests.WorldMap
{
    public class MapViewsTests
    {
        /// <summary>
        /// The raft's home spot is at the origin, so the aim test and the home pointer test expect
        /// the camera at this offset itself.
        /// </summary>
        private static readonly Vector3 CamOffset = new Vector3(10, 102.1f, -135);

        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>
        /// This is read anew each time, because every World ends by destroying the camera along
        /// with the rest of the scene.
        /// </summary>
        private static Transform Camera => UnityEngine.Camera.main.transform;

        private static OnIslandIcon IconOf(GameObject scene, string island)
        {
            // Single throws unless exactly one icon is bound to the island, so a missing or
            // doubled icon fails the test here.
            return Find(scene, "Canvas/OnMap").GetComponentsInChildren<OnIslandIcon>()
                .Single(i => Fields.Get<AreaIsland>(i, "_currentIsland").nameKey == island);
        }

        [Fact]
        public void TheMap_ShowsAnIconOverEachIslandThePlayerCanSailTo_AndATapPreviewsTheTrip_TillCloseOrTheBackgroundIsTapped()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                var onMap = Find(scene, "Canvas/OnMap");
                var panel = Find(scene, "Canvas/StartTrip/Panel").gameObject;
                // In a fresh world only the forest and the rocks have icons. The names are sorted,
                // so the order of the children does not affect the check.
                Assert.Equal(new[] { "region1_forest", "region1_rocks" },
                    onMap.GetComponentsInChildren<OnIslandIcon>().Select(i => Fields.Get<AreaIsland>(i, "_currentIsland").nameKey).OrderBy(n => n));
                Assert.Equal(2, onMap.GetComponentsInChildren<OnSpecialIslandIcon>().Length);
                var forest = IconOf(scene, "region1_forest");
                Assert.Same(Fields.Get<Sprite[]>(forest, "_images")[0], forest.GetComponent<Image>().sprite);
                // The icon must sit where the camera projects a point 10 units below (50, 0, 40),
                // the forest point that the camera later frames.
                Assert.True(Vector3.Distance(UnityEngine.Camera.main.WorldToScreenPoint(new Vector3(50, -10, 40)), forest.transform.position) < 0.01f);

                Hud.Tap(forest.gameObject);
                // These 30 frames let the camera head for the forest; it must end up within 60
                // units of the forest's point plus the offset.
                World.Frames(30);

                Assert.True(panel.activeSelf);
                Assert.Equal(GameLocalization.Localize("region1_forest_key"), Text(scene, "Canvas/StartTrip/Panel/Name"));
                Assert.True(Vector3.Distance(Camera.position, new Vector3(50, 0, 40) + CamOffset) < 60);
                Tap(scene, "Canvas/StartTrip/Panel/Close");
                Assert.False(panel.activeSelf);

                Hud.Tap(forest.gameObject);
                Assert.True(panel.activeSelf);
                // A finger goes down and is lifted at (1800, 100), away from the panel. This
                // counts as a tap on the background and closes the panel.
                Hud.Finger(new Vector2(1800, 100));
                Hud.Finger(new Vector2(1800, 100), TouchPhase.Ended);
                Assert.False(panel.activeSelf);
            }
        }

        [Fact]
        public void AnOpenedRegion_GetsItsIslandIcons()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();

                // Opening the second region in the logic is enough: one frame later the map has a
                // third icon, the volcano's.
                Logic.Get<GlobalMapRegionModule>().ActivateDeactivateRegion("SecondRegion", true);
                World.Frames(1);

                Assert.Equal(3, Find(scene, "Canvas/OnMap").GetComponentsInChildren<OnIslandIcon>().Length);
                Assert.NotNull(IconOf(scene, "region2_volcano"));
                Assert.True(TravelManager.instance.GetIslandByName("region2_volcano").CanTravel());
            }
        }

        [Fact]
        public void TheRaftTimer_AndTheHeader_ShowTheTripUnderWay()
        {
            using (new World())
            {
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                var travel = Logic.Get<RaftTravelModule>();
                travel.StartTravelTo("region1_forest");
                // StartTime is in milliseconds. The forest trip lasts 600 s, so with 474.5 s gone
                // 125.5 s remain, which the timer shows as 02:05.
                State<RaftTravelPositions>(travel).StartTime -= 474500;
                var scene = WorldMapScene.Load();

                Assert.Equal("02:05", Text(scene, "Canvas/BoatTimer/Text"));
                Assert.Equal(GameLocalization.Localize("destination_title_key"), Text(scene, "Canvas/Destination/Title"));
                Assert.Equal(GameLocalization.Localize("region1_forest_key"), Text(scene, "Canvas/Destination/Name"));

                // OnPathEnd ends the trip as the raft's arrival does. One frame later the timer is
                // empty and the header names the current island.
                RaftMover.instance.OnPathEnd();
                World.Frames(1);

                Assert.Equal("", Text(scene, "Canvas/BoatTimer/Text"));
                Assert.Equal(GameLocalization.Localize("current_island_title_key"), Text(scene, "Canvas/Destination/Title"));
            }
        }

        [Fact]
        public void AnIslandOffScreen_GetsAPointerAtTheScreenEdge_WhichTakesTheCameraThere()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                var pointer = Find(scene, "Canvas/OnMap").GetComponentInChildren<GlobalMapObjectPointer>(true);
                var root = Find(pointer.gameObject, "Root");
                // The pointer's target belongs to the home island, and its Root stays hidden while
                // home is on screen.
                Assert.Equal(Find(scene, "Islands/Home"), pointer.GetTarget().parent);
                World.Frames(1);
                Assert.False(root.gameObject.activeSelf);

                // The camera is moved 590 units along x from its home offset, which takes home off
                // screen. The pointer then shows 60 px from the left edge, kept 60 px inside the
                // top and bottom of the 1080 px height the test assumes.
                Camera.position = new Vector3(600, 102.1f, -135);
                World.Frames(1);

                Assert.True(root.gameObject.activeSelf);
                Assert.Equal(60, pointer.transform.position.x);
                Assert.InRange(pointer.transform.position.y, 60, 1080 - 60);

                // Clicking the pointer must bring the camera back to home within 60 frames.
                root.GetComponent<Button>().onClick.Invoke();
                World.Frames(60);
                Assert.True(Vector3.Distance(Camera.position, CamOffset) < 60);
            }
        }

        [Fact]
        public void TheCamera_PansWithOneFinger_AndSlidesBackIntoTheOpenedRegions()
        {
            using (new World())
            {
                WorldMapScene.Load();
                var start = Camera.position;

                // A finger held down, moving 30 px right each frame, drags the camera toward
                // smaller x and leaves its z unchanged.
                UnityEngine.Input.SetTouches(new Touch { deltaPosition = new Vector2(30, 0) });
                World.Frames(10);
                Assert.True(Camera.position.x < start.x - 10);
                Assert.Equal(start.z, Camera.position.z, 3);

                // The finger stays down until the point the camera frames is outside the area the
                // camera may move in, for at most 200 frames.
                for (var i = 0; i < 200 && AreaManager.instance.CanMoveCam(Camera.position - CamOffset); i++)
                {
                    World.Frames(1);
                }

                // After the finger is lifted, 120 frames let the camera slide back to the open
                // region's edge, which lies between -80.5 and -70 on x.
                UnityEngine.Input.SetTouches();
                World.Frames(120);
                Assert.InRange(Camera.position.x - CamOffset.x, -80.5f, -70f);
            }
        }

        [Fact]
        public void TheCamera_ZoomsWithTwoFingers_AndEasesBackToItsFieldOfView()
        {
            using (new World())
            {
                WorldMapScene.Load();
                var camera = UnityEngine.Camera.main;

                // Two fingers 200 px apart each move 50 px outward, spreading the pinch. In one
                // frame the field of view must drop to between 12.5 and 13.9.
                UnityEngine.Input.SetTouches(new Touch { position = new Vector2(900, 540), deltaPosition = new Vector2(-50, 0) },
                    new Touch { fingerId = 1, position = new Vector2(1100, 540), deltaPosition = new Vector2(50, 0) });
                World.Frames(1);
                Assert.InRange(camera.fieldOfView, 12.5f, 13.9f);

                UnityEngine.Input.SetTouches();
                // With no fingers down, 90 frames ease the field of view back to about 14.
                World.Frames(90);
                Assert.InRange(camera.fieldOfView, 13.89f, 14f);
            }
        }

        [Fact]
        public void TheAimButton_TakesTheCameraToTheRaft()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                // The camera is moved away first, so the tap has a distance to bring it back over.
                Camera.position = new Vector3(100, 102.1f, -100);

                Tap(scene, "Canvas/AimOnPlayer");
                World.Frames(90);

                Assert.True(Vector3.Distance(Camera.position, CamOffset) < 3);
            }
        }

        [Fact]
        public void ThePlaceOfDeath_IsMarkedWithTheCorpsesTimeAndAPointer()
        {
            using (new World())
            {
                var islands = Logic.Get<IslandObjectsModule>();
                islands.EnterIsland("ForestIsland");
                // The death is registered on the forest, and the forest is left before the map
                // loads.
                islands.RegisterDeath(new SharedVector3());
                islands.ExitIsland("ForestIsland");
                var scene = WorldMapScene.Load();

                var seconds = islands.GetSecondsForCorpAlive();
                // The corpse lasts 600 s; a little time may already have passed, so anything from
                // 598 to 600 is accepted.
                Assert.InRange(seconds, 598, 600);
                Assert.True(Find(scene, "Canvas/DeathIndicator/Content").gameObject.activeSelf);
                // The timer shows minutes and two-digit seconds: 599 s reads 9:59 and 600 s reads
                // 10:00.
                Assert.Equal($"{seconds / 60}:{seconds % 60:00}", Text(scene, "Canvas/DeathIndicator/Content/Timer"));
                Assert.Equal(Find(scene, "Islands/Forest"), DeathIndicator.Pointer.GetTarget());
                // The home island's own pointer stays enabled here, unlike after a death at home
                // below.
                Assert.True(Find(scene, "Islands/Home/Pointer").GetComponent<GlobalMapPointerReciever>().enabled);

                // The forest just past the pointers' top edge: its pointer there, under the timer, takes the tap.
                var forest = Find(scene, "Islands/Forest").position;
                // The camera steps back along z, 0.1 units at a time and 200 units at most, until
                // a point 3 units above the forest projects within 58 px of the top of the screen.
                // This leaves the forest just past the top, where its pointer sits under the death
                // timer.
                for (var z = 0f; z < 200 && UnityEngine.Camera.main.WorldToScreenPoint(forest + Vector3.up * 3).y < Screen.height - 58; z += 0.1f)
                {
                    Camera.position = forest + CamOffset - new Vector3(0, 0, z);
                }

                // The tap goes to the pointer's first child; 90 frames later the camera must be
                // framing the forest.
                Tests.Controls.Hud.Tap(DeathIndicator.Pointer.transform.GetChild(0).gameObject);
                World.Frames(90);
                Assert.True(Vector3.Distance(Camera.position, forest + CamOffset) < 3);

                // Clearing the death record hides the marker after one frame and leaves the static
                // pointer null.
                islands.SetDieInfoNull();
                World.Frames(1);
                Assert.False(Find(scene, "Canvas/DeathIndicator/Content").gameObject.activeSelf);
                Assert.Null(DeathIndicator.Pointer);
            }
        }

        [Fact]
        public void ADeathAtHome_LastsForEver_AndItsPointerReplacesTheIslandsOwn()
        {
            using (new World())
            {
                var islands = Logic.Get<IslandObjectsModule>();
                islands.EnterIsland("HomeLocation");
                islands.RegisterDeath(new SharedVector3());
                var scene = WorldMapScene.Load();

                // A death at home does not run out, so its timer shows ∞.
                Assert.Equal("∞", Text(scene, "Canvas/DeathIndicator/Content/Timer"));
                Assert.Equal(Find(scene, "Islands/Home"), DeathIndicator.Pointer.GetTarget());
                // The death pointer replaces home's own pointer: home's receiver is disabled, and
                // only one pointer exists even when inactive ones are counted.
                Assert.False(Find(scene, "Islands/Home/Pointer").GetComponent<GlobalMapPointerReciever>().enabled);
                Assert.Single(Find(scene, "Canvas/OnMap").GetComponentsInChildren<GlobalMapObjectPointer>(true));
            }
        }
    }
}
