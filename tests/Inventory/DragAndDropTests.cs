/*
 * Drives the inventory window with simulated mouse input and checks the storage contents that
 * result. Mouse sets the pointer position and the left button, then advances one frame, so each
 * call is one frame of input the UI can react to. Drag chains three of these frames into a press,
 * a move and a release. ShowInventory seeds the player storage through StoragesModule before it
 * opens the window, and it waits a frame so the cells exist before the tests look them up by name.
 * Each test runs inside a World, which the using block disposes at the end.
 */
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using SimpleUI.Inventory;
using SimpleUI.Inventory.Fabriques;
using Tests.Controls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>Pointer gestures on item slots, and what a slot does with an item dropped on it.</summary>
    public class DragAndDropTests
    {
        /// <summary>
        /// Storage id of the player's inventory, used for every storage query in these tests.
        /// </summary>
        private const int Player = PlayerInventoryModule.PlayerInventoryId;

        /// <summary>The mouse's left button, pressed or released at a point, and a frame for the input module.</summary>
        internal static void Mouse(Vector2 at, bool pressed)
        {
            UnityEngine.Input.SetMousePosition(at);
            UnityEngine.Input.SetMouseButton(0, pressed);
            // Without this frame, the next Mouse call would overwrite the position and button
            // before any frame had read them.
            World.Frames(1);
        }

        /// <summary>The player presses on one object, drags onto the other in the next frame and lets go there.</summary>
        internal static void Drag(Component from, Component to)
        {
            Mouse(Hud.Centre(from), true);
            // The middle frame moves the pointer while the button is still held, which starts the
            // drag; the release then happens over the target.
            Mouse(Hud.Centre(to), true);
            Mouse(Hud.Centre(to), false);
        }

        private static InventoryView ShowInventory(params string[] items)
        {
            var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            foreach (var item in items)
            {
                // Each name adds one unit. The later assertions expect the items in slots 0, 1, 2
                // in argument order.
                storages.Add(Player, item, 1);
            }

            var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            view.ShowWtihPlayerDoll();
            // One frame lets the window build its cells before they are looked up.
            World.Frames(1);
            return view;
        }

        private static EquipmentSlot Slot(InventoryView view, string name)
        {
            // Single throws if no slot, or more than one, carries the name, so a renamed doll slot
            // fails here rather than at an assert.
            return view.GetComponentsInChildren<EquipmentSlot>().Single(s => s.name == name);
        }

        private static bool Selected(Component cell)
        {
            // Passing true includes inactive children, so the "Selected" image is found even while
            // hidden; the selection state is read from its enabled flag.
            return cell.GetComponentsInChildren<Image>(true).Single(i => i.name == "Selected").enabled;
        }

        [Fact]
        public void Click_SelectsTheCellAndASecondClickDeselects_AndALongPressShowsTheHintUntilRelease()
        {
            using (new World())
            {
                var cell = InventoryViewTests.Cells(ShowInventory("res_wood"), "Pocket")[0];

                // Holding for 15 frames is a long press, and the hint opens while the button is
                // still down.
                Mouse(Hud.Centre(cell), true);
                World.Frames(15);
                Assert.True(SimpleUI.SimpleUI.Instance.Get<HintView>().gameObject.activeSelf);
                Mouse(Hud.Centre(cell), false);

                // After the release, Get finds no hint, and the long press still counts as a click
                // that selects the cell.
                Assert.Null(SimpleUI.SimpleUI.Instance.Get<HintView>());
                Assert.True(Selected(cell));

                // A short press and release on the same cell, two frames in all, toggles the
                // selection off.
                Mouse(Hud.Centre(cell), true);
                Mouse(Hud.Centre(cell), false);
                Assert.False(Selected(cell));
            }
        }

        [Fact]
        public void Drag_CarriesAGhostOfTheItem_AndADropOnNothingChangesNothing()
        {
            using (new World())
            {
                var view = ShowInventory("tool_axe_stone");
                var cell = InventoryViewTests.Cells(view, "Pocket")[0];
                var icon = cell.GetComponentsInChildren<Image>().Single(i => i.name == "Icon");
                var canvas = SimpleUI.SimpleUI.Instance.transform;
                // The canvas child count before the drag is the baseline for spotting the ghost
                // object the drag adds.
                var children = canvas.childCount;

                Mouse(Hud.Centre(cell), true);
                Mouse(Hud.Centre(cell) + new Vector2(60, 0), true);

                // Moving 60 pixels with the button held adds one child, the ghost, as the canvas's
                // new last child at the pointer position, and the source icon becomes fully
                // transparent.
                Assert.Equal(children + 1, canvas.childCount);
                Assert.Equal((Vector3)(Hud.Centre(cell) + new Vector2(60, 0)), canvas.GetChild(children).position);
                Assert.Equal(0f, icon.color.a);

                // Releasing over the window's centre, which is no slot, removes the ghost,
                // restores the icon's alpha and leaves the axe in slot 0.
                Mouse(Hud.Centre(view), true);
                Mouse(Hud.Centre(view), false);

                Assert.Equal(children, canvas.childCount);
                Assert.Equal(1f, icon.color.a);
                Assert.Equal("tool_axe_stone", UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().GetAt(Player, 0).ItemId);
            }
        }

        [Fact]
        public void Drop_OnACellSwaps_OnAMatchingDollSlotEquips_AndFromTheDollUnequips()
        {
            using (new World())
            {
                var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                var view = ShowInventory("res_wood", "tool_axe_stone", "armor_boots_leather");
                var pocket = InventoryViewTests.Cells(view, "Pocket");

                // Slot 4 is empty, so the drop moves the wood there and clears slot 0.
                Drag(pocket[0], pocket[4]);
                Assert.Equal("res_wood", storages.GetAt(Player, 4).ItemId);
                Assert.True(storages.GetAt(Player, 0).IsEmpty());

                // Boots do not fit the "Helm" slot, so the drop is refused and they stay in pocket
                // slot 2.
                Drag(pocket[2], Slot(view, "Helm"));
                Assert.Equal("armor_boots_leather", storages.GetAt(Player, 2).ItemId);
                Drag(pocket[2], Slot(view, "Boots"));
                Assert.Equal("armor_boots_leather", Slot(view, "Boots").Item.Id);

                // Equipping moves the axe out of the pocket and leaves slot 1 empty.
                Drag(pocket[1], Slot(view, "Weapon"));
                var weapon = Slot(view, "Weapon");
                Assert.Equal("tool_axe_stone", weapon.Item.Id);
                Assert.True(storages.GetAt(Player, 1).IsEmpty());

                // Dragging from the doll back to an empty cell unequips: the slot's Item becomes
                // null and the axe lands in slot 7.
                Drag(weapon, pocket[7]);
                Assert.Null(weapon.Item);
                Assert.Equal("tool_axe_stone", storages.GetAt(Player, 7).ItemId);
            }
        }

        [Fact]
        public void Drop_FeedsAnOvenSlot_RefusesTheResultSlot_AndTakesTheItemBackIntoAFreeCell()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var storages = core.Get<StoragesModule>();
                // Slot 0 holds the 2 raw meat and slot 1 the 3 stones, in the order they were
                // added.
                storages.Add(Player, "res_raw_meat", 2);
                storages.Add(Player, "res_stone", 3);
                var oven = core.Get<FabriquesModule>().RegisterNew("furniture_campfire");
                // The campfire's own storage id, used to read what sits in its input slot.
                var ovenStorage = core.Get<FabriquesModule>().GetConcreteFabriqueinfo(oven).InventoryId;
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
                view.ShowWithFabrique(oven);
                World.Frames(1);
                var pocket = InventoryViewTests.Cells(view, "Pocket");
                // Local helper that finds a FabriqueSlot by its object name.
                FabriqueSlot Part(string name) => view.GetComponentsInChildren<FabriqueSlot>().Single(f => f.name == name);

                // The result slot refuses drops, so all 3 stones stay with the player.
                Drag(pocket[1], Part("ResultSlot"));
                Assert.Equal(3, storages.Count(Player, "res_stone"));
                // The whole stack of 2 meat moves into slot 0 of the oven storage.
                Drag(pocket[0], Part("ItemSlot"));
                Assert.Equal(2, storages.GetAt(ovenStorage, 0).Count);
                Assert.Equal("res_raw_meat", Part("ItemSlot").ItemId);

                // Pocket slot 1 still holds stones, so dropping the meat there leaves the oven
                // slot unchanged. The drop onto empty slot 6 brings both pieces back and empties
                // the oven slot.
                Drag(Part("ItemSlot"), pocket[1]);
                Assert.Equal(2, storages.GetAt(ovenStorage, 0).Count);
                Drag(Part("ItemSlot"), pocket[6]);
                Assert.Equal(2, storages.GetAt(Player, 6).Count);
                Assert.True(storages.GetAt(ovenStorage, 0).IsEmpty());
            }
        }
    }
}
