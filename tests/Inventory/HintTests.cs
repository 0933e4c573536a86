/*
 * Checks the item hint shown by HintView.ShowFor and the two touch handlers that open it. Shown
 * fetches the current hint from the UI root and gives null when none is shown; Text reads one
 * named text child of it. The theories compare the shown text with localized keys rather than
 * fixed strings, and they check where the box lands for touches near the screen edges. The last
 * test sends pointer events by hand and advances frames to time the long press.
 */
using System.Globalization;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>The item tooltip, its text, its place on the screen and the touches that show it.</summary>
    public class HintTests
    {
        private static HintView Shown()
        {
            return SimpleUI.SimpleUI.Instance.Get<HintView>();
        }

        private static string Text(string child)
        {
            return Shown().GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.name == child).text;
        }

        private static PointerEventData Pointer(float x, float y)
        {
            // A bare pointer event tied to the current EventSystem, with only its screen position
            // set.
            return new PointerEventData(EventSystem.current) { position = new Vector2(x, y) };
        }

        [Theory]
        [InlineData("tool_axe_stone", "damage_key : 8|ats_key : 0.8", "armor_key")]
        [InlineData("armor_boots_leather", "move_speed_key : 5|armor_key : 1", "damage_key")]
        [InlineData("food_meat_cooked", "hunger_key : 35|health_key : 10", "thirst_key")]
        [InlineData("res_wood", "", "")]
        public void ShowFor_TitlesTheItem_AndListsItsNonZeroStats(string id, string lines, string absent)
        {
            using (new World())
            {
                var item = Definitions.Get<GameItem>(id);

                HintView.ShowFor(item, new Vector2(900, 300));

                Assert.True(Shown().gameObject.activeSelf);
                // The title is the localized name in upper case, using the invariant culture.
                Assert.Equal(GameLocalization.Localize(item.GetNameKey()).ToUpperInvariant(), Text("Title"));
                var description = Text("Description");
                var about = GameLocalization.Localize(item.GetDescriptionKey());
                // An item with no listed stats shows only its localized description.
                if (lines.Length == 0)
                {
                    Assert.Equal(about, description);
                    return;
                }

                Assert.StartsWith(about, description);
                foreach (var line in lines.Split('|'))
                {
                    var parts = line.Split(" : ");
                    // Expected numbers are written with a dot, which is swapped for the current
                    // culture's decimal separator; for example, 0.8 becomes 0,8 under a comma
                    // culture.
                    var value = parts[1].Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                    Assert.Contains(GameLocalization.Localize(parts[0]) + " : " + value, description);
                }

                // A stat whose value is zero must not be listed, such as armor for the axe.
                Assert.DoesNotContain(GameLocalization.Localize(absent), description);
            }
        }

        [Theory]
        [InlineData(1900, 1050, "left")]
        [InlineData(20, 1050, "right")]
        [InlineData(5, 100, "above")]
        public void ShowFor_PlacesTheBoxBesideTheFingerInsideTheScreen(float x, float y, string side)
        {
            using (new World())
            {
                HintView.ShowFor(Definitions.Get<GameItem>("tool_axe_stone"), new Vector2(x, y));

                var box = Shown().GetComponent<RectTransform>();
                // Half the size is added to and subtracted from the position to get the edges,
                // which treats the position as the box's centre.
                var half = box.sizeDelta / 2;
                var center = box.position;
                // Whichever side is chosen, the left edge, the right edge and the top stay on the
                // screen.
                Assert.InRange(center.x - half.x, 0f, Screen.width);
                Assert.InRange(center.x + half.x, 0f, Screen.width);
                Assert.InRange(center.y + half.y, 0f, Screen.height);
                switch (side)
                {
                    case "left":
                        Assert.True(center.x + half.x <= x);
                        break;
                    case "right":
                        Assert.True(center.x - half.x >= x);
                        break;
                    default:
                        // For "above", the box's bottom edge sits at or over the touch point.
                        Assert.True(center.y - half.y >= y);
                        break;
                }
            }
        }

        [Fact]
        public void LongPress_ShowsTheHint_ImmediateTouchShowsItAtOnce_AndReleaseHidesIt()
        {
            using (new World())
            {
                var item = Definitions.Get<GameItem>("food_water");
                var longPress = new GameObject("ShopItem").AddComponent<HintTouchHandler>();
                longPress.Setup(item);

                // The hint needs more than five frames of holding: after five nothing is shown,
                // and after ten it is.
                longPress.OnPointerDown(Pointer(400, 300));
                World.Frames(5);
                Assert.Null(Shown());
                World.Frames(5);
                Assert.True(Shown().gameObject.activeSelf);
                // Releasing hides the hint at once, without waiting for a frame.
                longPress.OnPointerUp(Pointer(400, 300));
                Assert.Null(Shown());

                var immediate = new GameObject("TradeResult").AddComponent<ImmediateHintTouch>();
                // The second argument becomes the alpha of the hint's background image, and the
                // hint opens on the press itself, with no frame in between.
                immediate.Setup(item, 0.9f);
                immediate.OnPointerDown(Pointer(0, 0));
                Assert.Equal(0.9f, Shown().GetComponent<UnityEngine.UI.Image>().color.a);
                immediate.OnPointerUp(Pointer(0, 0));
                Assert.Null(Shown());
            }
        }
    }
}
