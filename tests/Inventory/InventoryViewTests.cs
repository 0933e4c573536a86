/*
 * Opens the inventory window in its player-doll and other-storage modes and checks its cells
 * against the StoragesModule contents. Cells finds a cell container by its own name or its
 * parent's name and returns its active cells in order; DragAndDropTests reuses it. Changes made
 * through StoragesModule after the window opens show up without another Show call. The close and
 * "take all" buttons are driven by a simulated click or by invoking onClick, and the last test
 * checks that a chest shown once can still be unregistered.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine.UI;
using Xunit;

namespace Tests.Inventory
{
    /// <summary>The inventory window and its cells, and a foreign storage and its "take all" button.</summary>
    public class InventoryViewTests
    {
        internal static InventoryElement[] Cells(InventoryView view, string controller)
        {
            // The container lookup passes true so a hidden container is still found. The cells are
            // gathered without it, so an inactive container yields no cells, as the empty "Bag"
            // shows.
            var cells = view.GetComponentsInChildren<InventoryElementsController>(true).Single(c => c.name == controller || c.transform.parent.name == controller);
            return cells.GetComponentsInChildren<InventoryElement>().ToArray();
        }

        [Fact]
        public void ShowWithPlayerDoll_DrawsThePocketsAndTheDoll_AndRedrawsWhenTheInventoryChanges()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var storages = core.Get<StoragesModule>();
                storages.Add(PlayerInventoryModule.PlayerInventoryId, "res_wood", 7);
                // The factor 0.2 scales the axe's durability, and the cell's "Fill" image shows
                // that fraction.
                storages.Add(PlayerInventoryModule.PlayerInventoryId, "tool_axe_stone", 1, 0, 0.2f);
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();

                view.ShowWtihPlayerDoll();
                World.Frames(1);

                Assert.True(view.gameObject.activeSelf);
                Assert.Equal(InventoryViewContext.PlayerDoll, view.CurrentContext);
                Assert.True(view.GetComponentInChildren<PlayerSlotsView>().gameObject.activeSelf);
                var pocket = Cells(view, "Pocket");
                // Without a bag, the pocket has 10 cells.
                Assert.Equal(10, pocket.Length);
                Assert.Equal("res_wood", pocket[0].Item.Id);
                Assert.Equal(7, pocket[0].GetCount());
                // The fill amount is compared to 3 decimal places to allow for float rounding.
                Assert.Equal(0.2f, pocket[1].GetComponentsInChildren<Image>(true).Single(i => i.name == "Fill").fillAmount, 3);
                Assert.True(pocket[2].IsEmpty);
                Assert.Empty(Cells(view, "Bag"));

                // The 20 wood top up slot 0 from 7 to 20 and put the other 7 in slot 2, since the
                // axe holds slot 1. The cells are fetched again and show this with no new Show
                // call.
                storages.Add(PlayerInventoryModule.PlayerInventoryId, "res_wood", 20);
                pocket = Cells(view, "Pocket");
                Assert.Equal(20, pocket[0].GetCount());
                Assert.Equal(7, pocket[2].GetCount());

                // A real click at the button's centre, a press frame then a release frame, closes
                // the window.
                var close = Controls.Hud.Centre(view.GetComponentsInChildren<Button>().Single(b => b.name == "Close"));
                DragAndDropTests.Mouse(close, true);
                DragAndDropTests.Mouse(close, false);
                Assert.False(view.gameObject.activeSelf);
                Assert.Equal(InventoryViewContext.None, view.CurrentContext);
            }
        }

        [Fact]
        public void TakeAll_EmptiesTheChestIntoTheInventory_AndClosesTheWindowOnceTheTutorialIsDone()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                // The tutorial is marked completed first, because "take all" is expected to close
                // the window only then.
                core.Get<TutorialModule>().SetStep(TutorialStep.Completed);
                var storages = core.Get<StoragesModule>();
                var chest = storages.RegisterStorage(6);
                storages.Add(chest, "res_stone", 25);
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();

                view.ShowWithOtherStorage(chest, "chest_wood");

                Assert.Equal(InventoryViewContext.OtherStorage, view.CurrentContext);
                Assert.Equal(chest, view.GetOtherInventoryIndex());
                var cells = view.GetComponentInChildren<OtherInventory>().GetComponentsInChildren<InventoryElement>();
                Assert.Equal(6, cells.Length);
                // The 25 stones fill the first chest cell to 20 and put 5 in the next, and the
                // window shows all 6 of the chest's cells.
                Assert.Equal(new[] { 20, 5 }, cells.Take(2).Select(c => c.GetCount()));

                view.GetComponentsInChildren<Button>().Single(b => b.name == "TakeAll").onClick.Invoke();

                Assert.Equal(25, storages.Count(PlayerInventoryModule.PlayerInventoryId, "res_stone"));
                Assert.True(storages.IsEmpty(chest));
                Assert.False(view.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AChestSeenInTheWindow_CanBeUnregisteredWhenItsIslandIsLeft()
        {
            using (new World())
            {
                var storages = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
                var chest = ShowAndCloseChest(storages);
                World.Frames(2);

                storages.UnRegisterStorage(chest);
                // A full collection runs and finalizers complete before the check, so no finalizer
                // is still pending when the chest's presence is tested.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                Assert.False(storages.Contains(chest));
            }
        }

        /// <summary>
        /// NoInlining keeps the view locals in their own stack frame, so they are out of scope when
        /// the caller runs the garbage collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ShowAndCloseChest(StoragesModule storages)
        {
            var chest = storages.RegisterStorage(4);
            var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            view.ShowWithOtherStorage(chest, "chest_wood");
            // The window is hidden right after being shown, so the chest stays registered but is
            // no longer on screen.
            SimpleUI.SimpleUI.Instance.Hide<InventoryView>();
            return chest;
        }
    }
}
