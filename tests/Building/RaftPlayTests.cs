/*
 * Plays one long touch-driven session: boot past the tutorial, then build, upgrade and remove raft
 * floors, place three furniture pieces, quit and boot again, and check that the raft and furniture
 * came back and still open. Module<T> reads shared-logic state. Floors collects the raft's floor
 * pieces sorted by x, so indices follow left to right. Tap, At and Interact wrap the Hands helpers
 * that aim the view and press named HUD controls. The steps must run in order, because each
 * section uses the floors, furniture and inventory left by the one before it.
 */
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Building;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using Tests.Inventory;
using Tests.TutorialFlow;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Building
{
    /// <summary>The home raft built by touches on the host's home island, past the tutorial, and played again after a relaunch.</summary>
    public class RaftPlayTests
    {
        private static T Module<T>() where T : class, SharedLogic.Core.ISharedModule => UnitySharedLogic.Instance.SharedLogic.Get<T>();

        /// <summary>
        /// Searches again on every read, so destroyed pieces disappear from the result. The x order
        /// makes floors[0] the leftmost piece.
        /// </summary>
        private static BuildUnit[] Floors => GameObject.FindWithTag("BuildingSite").GetComponentsInChildren<BuildUnit>()
            .Where(u => u.name.StartsWith("Floor")).OrderBy(u => u.transform.position.x).ToArray();

        private static void Tap(string control)
        {
            Hands.Tap(Hands.Control(control));
        }

        /// <summary>The view turned to the point, and the control tapped.</summary>
        private static void At(Vector3 point, string control)
        {
            Hands.Look(point);
            Tap(control);
        }

        private static InventoryView Interact(Component furniture)
        {
            // Aims half a unit above the furniture's position so the view lands on it, taps
            // Interact, and returns the InventoryView held by SimpleUI.
            At(furniture.transform.position + Vector3.up * 0.5f, "Interact");
            return SimpleUI.SimpleUI.Instance.Get<InventoryView>();
        }

        [Fact]
        public void TheRaft_BuiltUpgradedFurnishedAndTrimmedByTouches_IsThereAfterARelaunch_AndItsFurnitureOpens()
        {
            using (new World())
            {
                // Starts with the tutorial completed. The resources and one of each furniture
                // piece feed the later steps.
                TutorialFlowTests.BootAt(TutorialStep.Completed);
                var inventory = Module<PlayerInventoryModule>();
                // Three wood: the first upgrade costs one (3 to 2, as asserted), and the two later
                // upgrades use the rest.
                inventory.Add("res_wood", 3);
                inventory.Add("res_stone", 3);
                foreach (var id in new[] { "furniture_box_wood", "furniture_campfire", "furniture_sawmill" })
                {
                    inventory.Add(id, 1);
                }

                // Three frames, on the foundation's anchor and on either side of the first; a side one, selected by its name and
                // removed alone; the first, upgraded to a wooden floor for a wood (what start_quest counts), removed with the other.
                Hands.WalkTo(new Vector3(0.5f, 0f, -4f), 0.2f);
                // Opens the build mode near the raft. The 45 frames give the panels time to slide
                // in.
                Tap("Open");
                World.Frames(45);
                At(new Vector3(0, 0, -1), "Build");
                At(new Vector3(-1, 0, -2), "Build");
                At(new Vector3(1, 0, -2), "Build");
                var floors = Floors;
                // Freshly built frames are level 0.
                Assert.Equal(new[] { 0, 0, 0 }, floors.Select(f => f.GetLevel()));
                Tap("UpgradeTab");
                At(floors[1].transform.position, "Build");
                Assert.Equal(2, inventory.Count("res_wood"));
                Assert.Equal(1, floors[1].GetLevel());
                // The upgrade is counted once under the level-1 floor's Build statistic.
                Assert.Equal(1, Module<StatisticModule>().GetStatisticCount(ActionType.Build, "build_floor_1"));
                Tap("RemoveTab");
                // ErrorLog collects errors raised while aiming and deleting. None are expected.
                using (var log = new Controls.ErrorLog())
                {
                    Hands.Look(floors[2].transform.position);
                    World.Frames(1);
                    // Before the delete, the DeleteInfo label should name the aimed piece with the
                    // localized level-0 floor text.
                    Assert.Equal(GameLocalization.Localize("build_floor_0_key"), WorldMap.Scene.Text(Hands.Control("DeleteInfo").gameObject, "Label"));
                    Tap("Delete");
                    Assert.Empty(log.Errors);
                }

                World.Frames(3);
                // The right piece goes alone, and the left one remains.
                Assert.True(floors[2] == null && floors[0] != null);
                // Deleting the upgraded middle piece is expected to take the left one with it,
                // since all three are null afterwards.
                At(floors[1].transform.position, "Delete");
                World.Frames(3);
                Assert.All(floors, f => Assert.True(f == null));

                // Built again, the side ones upgraded.
                Tap("Floor");
                // Tapping Floor selects the plain frame again before the middle and left pieces
                // are rebuilt.
                At(new Vector3(0, 0, -1), "Build");
                At(new Vector3(-1, 0, -2), "Build");
                floors = Floors;
                Tap("UpgradeTab");
                At(floors[0].transform.position, "Build");
                At(floors[1].transform.position, "Build");
                // Both remaining pieces are upgraded to level 1.
                Assert.Equal(new[] { 1, 1 }, floors.Select(f => f.GetLevel()));

                // Each chosen by its toggle: the box for the middle floor, the sawmill for the foundation, the campfire for the left floor.
                Tap("FurnTab");
                // Each toggle picks the next piece. Furniture points sit 0.15 above a floor's
                // position, and the sawmill goes on the foundation anchor at (0.5, 0.15, 0.5).
                Tap("Box");
                At(floors[1].transform.position + Vector3.up * 0.15f, "Build");
                Tap("Sawmill");
                At(new Vector3(0.5f, 0.15f, 0.5f), "Build");
                Tap("Campfire");
                At(floors[0].transform.position + Vector3.up * 0.15f, "Build");
                World.Frames(3);
                var placed = GameObject.FindGameObjectsWithTag("Furniture").Select(f => f.GetComponent<FurnUnit>()).ToArray();
                // Ids are sorted so the check does not depend on the order FindGameObjectsWithTag
                // returns.
                Assert.Equal(new[] { "furniture_box_wood", "furniture_campfire", "furniture_sawmill" }, placed.Select(f => f.GetID()).OrderBy(i => i));
                // The box is expected to be parented to the middle floor it was placed on.
                Assert.Same(floors[1].transform, placed.Single(f => f.GetID() == "furniture_box_wood").transform.parent);

                // A floor holding the campfire (aimed at beside it) is not removed.
                Tap("RemoveTab");
                // Aims 0.8 behind the left floor's centre, at the floor beside the campfire rather
                // than at the campfire. The removal is refused with the can't-remove notice.
                At(floors[0].transform.position + new Vector3(0, 0.1f, -0.8f), "Delete");
                Assert.Equal(GameLocalization.Localize("buildingUI_CantRemoveBuild"), BuildModeTests.Notice(NotifType.Small));
                Assert.True(floors[0] != null);
                Tap("Open");
                World.Frames(45);
                // Positions are recorded before quitting, in the same x order that Floors and the
                // sort below will give after the relaunch.
                var kept = new[] { floors[0].transform.position, floors[1].transform.position };
                var furnished = placed.Select(f => f.transform.position).OrderBy(p => p.x).ToArray();

                // Quit followed by Boot acts as a relaunch. Everything below reads restored state.
                Engine.Quit();
                World.Boot();
                var again = Floors;
                Assert.Equal(kept, again.Select(f => f.transform.position));
                Assert.All(again, f => Assert.Equal(1, f.GetLevel()));
                // After the relaunch, the left floor is expected to be parented to the middle one.
                Assert.Same(again[0].transform.parent, again[1].transform);
                // Keyed by item id, which needs the three restored pieces to have distinct ids.
                var furniture = GameObject.FindGameObjectsWithTag("Furniture").Select(f => f.GetComponent<FurnUnit>()).ToDictionary(f => f.GetID());
                Assert.Equal(furnished, furniture.Values.Select(f => f.transform.position).OrderBy(p => p.x));

                // The floor holding the campfire is still refused, and the campfire stays on it.
                Hands.WalkTo(new Vector3(0.5f, 0f, -4f), 0.2f);
                // Walks back to the raft and reopens the build mode to repeat the refused removal
                // on the restored floor.
                Tap("Open");
                World.Frames(45);
                Tap("RemoveTab");
                At(again[0].transform.position + new Vector3(0, 0.1f, -0.8f), "Delete");
                World.Frames(3);
                Assert.Equal(GameLocalization.Localize("buildingUI_CantRemoveBuild"), BuildModeTests.Notice(NotifType.Small));
                // The campfire is still parented to the left floor.
                Assert.Same(again[0].transform, furniture["furniture_campfire"].transform.parent);
                Tap("Open");
                World.Frames(45);

                // The box opens and keeps the stones dragged into it; the campfire and the sawmill open their workshops.
                var box = furniture["furniture_box_wood"].GetComponent<BoxInteraction>();
                // The box opens in the OtherStorage context.
                var view = Interact(box);
                Assert.Equal(InventoryViewContext.OtherStorage, view.CurrentContext);
                // Drags the first pocket cell holding stone onto the first cell of the other
                // storage. Finding 3 stone in the box after closing shows that the whole stack
                // moved.
                Hands.Drag(InventoryViewTests.Cells(view, "Pocket").First(c => c.Item?.Id == "res_stone"),
                    view.GetComponentInChildren<OtherInventory>().GetComponentsInChildren<InventoryElement>()[0]);
                Hands.Tap(view.GetCloseBtnRect());
                Assert.Equal(3, Module<StoragesModule>().Count(box.Id, "res_stone"));
                // The campfire opens in the Fabrique (workshop) context.
                Assert.Equal(InventoryViewContext.Fabrique, Interact(furniture["furniture_campfire"]).CurrentContext);
                Hands.Tap(view.GetCloseBtnRect());
                // Walks to z -2.5 before aiming at the sawmill on the foundation.
                Hands.WalkTo(new Vector3(0.5f, 0f, -2.5f), 0.2f);
                Assert.Equal(InventoryViewContext.Fabrique, Interact(furniture["furniture_sawmill"]).CurrentContext);
            }
        }
    }
}
