/*
 * Tests the regions of the world map: which region is open at the start, which calls tell
 * listeners about a change, and what a trip to the lighthouse does to the map. The first test
 * works on GlobalMapRegionModule alone. The second loads the map and follows the second area's
 * material, the camera's bounds and the island icons through a fast trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.WorldMap.Scene;

namespace Tests.WorldMap
{
    public class RegionTests
    {
        [Fact]
        public void Regions_StartWithTheFirstOneOpen_AndTellWhenOneChanges()
        {
            using (new World())
            {
                var regions = UnitySharedLogic.Instance.SharedLogic.Get<GlobalMapRegionModule>();
                var updates = 0;
                // This counts onRegionUpdate calls, to show which of the calls below announce a
                // change.
                regions.onRegionUpdate += () => updates++;
                Assert.True(regions.IsRegionActive("FirstRegion"));
                Assert.False(regions.IsRegionActive("SecondRegion"));

                regions.SetRegion("SecondRegion", true);
                regions.SetRegion("ThirdRegion", true);
                regions.ActivateDeactivateRegion("FourthRegion", true);
                // SetRegion fires no update. After it the second region still reads closed, while
                // the third reads open.
                Assert.False(regions.IsRegionActive("SecondRegion"));
                Assert.True(regions.IsRegionActive("ThirdRegion"));
                Assert.Equal(0, updates);

                // Only this call raises the count. The same call on FourthRegion did not, and
                // asking about FourthRegion throws InvalidOperationException.
                regions.ActivateDeactivateRegion("SecondRegion", true);
                Assert.True(regions.IsRegionActive("SecondRegion"));
                Assert.Equal(1, updates);
                Assert.Throws<InvalidOperationException>(() => regions.IsRegionActive("FourthRegion"));
            }
        }

        [Fact]
        public void ATripToTheLighthouse_FadesInTheNextRegion_AndWidensWhereTheCameraMayGo()
        {
            using (new World())
            {
                var scene = WorldMapScene.Load();
                var regions = UnitySharedLogic.Instance.SharedLogic.Get<GlobalMapRegionModule>();
                // The second area is index 1 of the manager's list. While the region is closed its
                // material's _blend is 1, and the camera is clamped at an x of 150.
                var second = Fields.Get<List<AreaModel>>(AreaManager.instance, "_areas")[1];
                Assert.Equal(1f, second._regionMaterial.GetFloat("_blend"));
                Assert.Equal(150, AreaManager.instance.GetClampedVector3(new Vector3(250, 0, 0)).x);
                Assert.False(AreaManager.instance.CanMoveCam(new Vector3(200, 0, 0)));

                var travel = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
                var lighthouse = Find(scene, "Canvas/OnMap").GetComponentsInChildren<OnSpecialIslandIcon>()
                    .Single(i => Fields.Get<AreaIsland>(i, "_currentIsland").nameKey == "region1_lighthouse");
                lighthouse.GetComponent<Button>().onClick.Invoke();
                // The fast trip to the lighthouse is over within 90 frames. 15 frames later the
                // blend is partway through its fade, and the region still reads closed.
                Click(scene, "Canvas/StartTrip/Panel/Fast");
                World.Frames(90);
                Assert.False(travel.GetIsTravel());
                World.Frames(15);
                Assert.InRange(second._regionMaterial.GetFloat("_blend"), 0.2f, 0.8f);
                Assert.False(regions.IsRegionActive("SecondRegion"));

                // 30 more frames finish the fade. The region opens, the blend reaches 0, the clamp
                // moves to 250, the volcano gets an icon and the camera has moved past an x of
                // 100.
                World.Frames(30);

                Assert.True(regions.IsRegionActive("SecondRegion"));
                Assert.Equal(0f, second._regionMaterial.GetFloat("_blend"));
                Assert.Equal(250, AreaManager.instance.GetClampedVector3(new Vector3(250, 0, 0)).x);
                Assert.True(AreaManager.instance.CanMoveCam(new Vector3(200, 0, 0)));
                Assert.Contains(Find(scene, "Canvas/OnMap").GetComponentsInChildren<OnIslandIcon>(),
                    i => Fields.Get<AreaIsland>(i, "_currentIsland").nameKey == "region2_volcano");
                Assert.True(Camera.main.transform.position.x > 100);
            }
        }
    }
}
