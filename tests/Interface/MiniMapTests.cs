/*
 * Checks where minimap markers land. BuildMapAndCamera makes a 200-unit map under a canvas plus a
 * MainCamera-tagged camera turned by a yaw. Marker adds MiniMapReceiver objects in the world, and
 * Rect reads the RectTransform of each marker's map unit. Tests step frames, then check placement,
 * hiding out of range, removal when a marker is disabled, the HUD's own map with a boar prefab,
 * and the WayNotifier path line.
 */
using MiniMap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Interface
{
    public class MiniMapTests
    {
        // A map 200 wide (radius 100, scale 5: 20 world units around the player) and the player's camera.
        private static Camera BuildMapAndCamera(float yaw)
        {
            var canvas = new GameObject("Canvas", typeof(Canvas));
            var map = new GameObject("MiniMap", typeof(RectTransform));
            map.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
            map.transform.SetParent(canvas.transform);
            // Adding the component to an inactive object holds back its Awake and OnEnable until
            // SetActive(true), so the material is already injected when they run.
            map.SetActive(false);
            Fields.Set(map.AddComponent<MiniMapMain>(), "_materialForMiniMapUnit", Resources.Load<Material>("Materials/MiniMapUnit"));
            map.SetActive(true);

            var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            // The MainCamera tag lets Camera.main find this camera; the test later expects it to
            // carry the origin receiver.
            camera.tag = "MainCamera";
            camera.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            return camera;
        }

        private static MiniMapReceiver Marker(Vector3 position)
        {
            var marker = new GameObject("marker").AddComponent<MiniMapReceiver>();
            marker.transform.position = position;
            return marker;
        }

        private static RectTransform Rect(MiniMapReceiver marker) => Fields.Get<RectTransform>(marker._mapUnit, "_rectTrans");

        // A marker sits at its offset from the player, turned by the player's yaw and scaled.
        [Theory]
        [InlineData(0f, -50f, -100f)]
        [InlineData(90f, -100f, -50f)]
        public void Marker_IsPlacedAtItsOffsetFromThePlayer_TurnedByTheYawAndScaled(float yaw, float x, float y)
        {
            using (new World())
            {
                var camera = BuildMapAndCamera(yaw);
                var marker = Marker(new Vector3(10f, 0f, 0f));
                World.Frames(2);

                var origin = camera.GetComponent<MiniMapReceiver>();
                Assert.True(origin._isOrigin);
                Assert.Equal("pers", origin._mapUnit._sprite.name);
                Assert.Equal(x, Rect(marker).localPosition.x, 3);
                Assert.Equal(y, Rect(marker).localPosition.y, 3);
                Assert.True(Fields.Get<Image>(marker._mapUnit, "_image").enabled);
            }
        }

        [Fact]
        public void TheHudsMap_DrawsABoarsMarkerWhereTheBoarIs()
        {
            using (new World())
            {
                var map = Interactions.GameRig.Hud().GetComponentInChildren<MiniMapMain>();
                new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
                var boar = Object.Instantiate(Resources.Load<GameObject>("Mobs/mob_boar"), new Vector3(10f, 0f, 0f), Quaternion.identity);
                boar.SetActive(true);
                World.Frames(2);

                // 10 m to the right of the player is 50 px to the right of the map's centre.
                var offset = (Vector2)Rect(boar.GetComponentInChildren<MiniMapReceiver>()).position - Controls.Hud.Centre(map);
                Assert.True(Vector2.Distance(new Vector2(50f, 0f), offset) < 1f, offset.ToString());
            }
        }

        [Fact]
        public void Marker_OutOfRangeIsHidden_AndADisabledMarkerLeavesTheMap()
        {
            using (new World())
            {
                BuildMapAndCamera(0f);
                // 30 units lies beyond the 20 world units the map covers (radius 100 / scale 5),
                // so the marker's image is disabled.
                var far = Marker(new Vector3(30f, 0f, 0f));
                World.Frames(2);
                Assert.False(Fields.Get<Image>(far._mapUnit, "_image").enabled);

                var rect = Rect(far);
                far.gameObject.SetActive(false);
                World.Frames(1);
                // The == null check uses Unity's overloaded equality, which is true for a
                // destroyed object; the unit has also left the main map's list.
                Assert.True(rect == null);
                Assert.DoesNotContain(far._mapUnit, Fields.Get<System.Collections.Generic.List<MiniMapUnit>>(MiniMapMain.Instance, "_units"));
            }
        }

        // A guide path grows from the start to the end, fades out and, when not looping, goes away.
        [Fact]
        public void WayNotifier_GrowsThePathToTheEnd_ThenFadesAndGoesAway()
        {
            using (new World())
            {
                var way = Object.Instantiate(Resources.Load<GameObject>("WayNotifier")).GetComponent<WayNotifier>();
                World.Frames(1);
                // The path runs from the origin to (10, 0, 0) with looping off; the test expects
                // the line to reach the end within 40 frames.
                way.ShowWay(new Vector3(0f, 0f, 0f), new Vector3(10f, 0f, 0f), 1f, 10f, false);
                var line = way.GetComponent<LineRenderer>();

                World.Frames(40);
                Assert.Equal(2, line.positionCount);
                Assert.True(Vector3.Distance(new Vector3(10f, 0f, 0f), line.GetPosition(1)) <= 0.01f);

                World.Frames(60);
                // Without looping, the WayNotifier object is destroyed within the next 60 frames.
                Assert.True(way == null);
            }
        }
    }
}
