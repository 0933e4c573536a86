/*
 * Drives the crafting buildings through the shared-logic modules and the inventory panel. Each
 * test builds a fabrique from a furniture id, fills its storage, moves a SyncedClock forward and
 * calls FabriquesModule.UpdateState, then reads the slots back as (item, count) pairs. In the
 * sawmill tests one wood becomes two planks per batch; in the campfire tests cooking pauses when
 * the wood in the fuel slot is used up. The panel tests open FabriqueView through
 * InventoryView.ShowWithFabrique and wait a frame before reading its texts, images and buttons.
 */
using System;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI.Inventory;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Recipies;
using Tests.Energy;
using Tests.Equipment;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Windows = SimpleUI.SimpleUI;

namespace Tests.Craft
{
    public class FabriquesTests
    {
        /// <summary>
        /// Expression-bodied, so each access reads UnitySharedLogic.Instance again rather than
        /// keeping an instance from an earlier access.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static FabriquesModule Fabriques => Logic.Get<FabriquesModule>();

        private static StoragesModule Storages => Logic.Get<StoragesModule>();

        /// <summary>A fabrique as a built furniture piece registers it, with the given items put in its slots in turn.</summary>
        private static int Build(string furnitureId, params (string id, int count)[] items)
        {
            // RegisterNew throws ArgumentException for an id that is not a fabrique furniture, as
            // the third test shows; the returned int is the key for every later lookup.
            var id = Fabriques.RegisterNew(furnitureId);
            foreach (var item in items)
            {
                // Items go into the slots in the order given, so for the campfire raw meat fills
                // slot 0 and wood fills slot 1.
                Storages.Add(Fabriques.GetConcreteFabriqueinfo(id).InventoryId, item.id, item.count);
            }

            return id;
        }

        private static (string, int)[] Slots(int fabriqueId)
        {
            // Empty slots map to (null, 0), so expected arrays can write an empty slot as
            // ((string)null, 0); slot 0 is the input and slot 2 the output.
            return Storages.GetAllElements(Fabriques.GetConcreteFabriqueinfo(fabriqueId).InventoryId)
                .ConvertAll(s => (s.IsEmpty() ? null : s.ItemId, (int)s.Count)).ToArray();
        }

        /// <summary>The fabrique panel as a furniture interaction opens it.</summary>
        private static FabriqueView ShowPanel(int fabriqueId)
        {
            // GetOrCreate makes the inventory window on first use; one frame is then run so the
            // panel can update before the caller reads its fields.
            var inventoryView = Windows.Instance.GetOrCreate<InventoryView>();
            inventoryView.ShowWithFabrique(fabriqueId);
            World.Frames(1);
            return inventoryView.GetComponentInChildren<FabriqueView>();
        }

        [Fact]
        public void AFactory_MakesOneBatchPerCraftTime_UntilItsInputRunsOut()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // Three wood: after 10 s one batch has used one wood and produced two planks, and
                // the Smelt statistic counts those two planks.
                var sawmill = Build("furniture_sawmill", ("res_wood", 3));

                clock.Advance(10_000);
                Fabriques.UpdateState();
                Assert.Equal(new[] { ("res_wood", 2), ((string)null, 0), ("res_plank", 2) }, Slots(sawmill));
                Assert.Equal(2, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.Smelt, "res_plank"));

                // At 35 s in total three batches are done (3 wood to 6 planks); with the input
                // empty, no recipe stays in progress.
                clock.Advance(25_000);
                Fabriques.UpdateState();
                Assert.Equal(new[] { ((string)null, 0), ((string)null, 0), ("res_plank", 6) }, Slots(sawmill));
                Assert.Null(Fabriques.GetConcreteFabriqueinfo(sawmill).CurrentReciepeInProgress);
            }
        }

        [Fact]
        public void AnOven_CooksWhileItsFuelBurns_AndWaitsForMoreFuel()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // A batch takes about 20 s, so GetMsToEnd starts just under 20 000.
                var campfire = Build("furniture_campfire", ("res_raw_meat", 2), ("res_wood", 1));
                var state = Fabriques.GetConcreteFabriqueinfo(campfire);
                Assert.InRange(Fabriques.GetMsToEnd(state), 19_900, 20_000);

                // After 20.5 s the first meat is cooked into the output slot.
                clock.Advance(20_500);
                Fabriques.UpdateState();
                Assert.Equal(("food_meat_cooked", 1), Slots(campfire)[2]);

                // At 40.5 s the second batch has stopped with 10 000 to 10 600 ms left, so it ran
                // about 10 s before its fuel gave out; the output still holds one.
                clock.Advance(20_000);
                Fabriques.UpdateState();
                Assert.True(state.IsProgressStoped);
                Assert.InRange(Fabriques.GetMsToEnd(state), 10_000, 10_600);
                Assert.Equal(("food_meat_cooked", 1), Slots(campfire)[2]);

                // One more wood lets progress resume; 11 s covers the remaining time of at most
                // 10.6 s, leaving both input slots empty and two cooked meats.
                Storages.Add(state.InventoryId, "res_wood", 1);
                clock.Advance(11_000);
                Fabriques.UpdateState();
                Assert.Equal(new[] { ((string)null, 0), ((string)null, 0), ("food_meat_cooked", 2) }, Slots(campfire));
            }
        }

        [Fact]
        public void AFabrique_IsOnlyMadeOfAKnownFurniture_AndAFullOutputStopsIt()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // A resource id is not a furniture, so registering it as a fabrique throws.
                Assert.Throws<ArgumentException>(() => Fabriques.RegisterNew("res_wood"));

                // Planks are added first so that no wood sits in the input while the output is
                // prepared; the swap moves them from slot 0 into output slot 2, and the wood then
                // goes into the freed slot 0.
                var sawmill = Build("furniture_sawmill", ("res_plank", 19));
                var inventoryId = Fabriques.GetConcreteFabriqueinfo(sawmill).InventoryId;
                Storages.Swap(inventoryId, inventoryId, 0, 2);
                Storages.Add(inventoryId, "res_wood", 1);
                // With 19 planks already in the output no recipe starts, and a minute of time
                // changes neither slot.
                Assert.Null(Fabriques.GetConcreteFabriqueinfo(sawmill).CurrentReciepeInProgress);

                clock.Advance(60_000);
                Fabriques.UpdateState();
                Assert.Equal(("res_plank", 19), Slots(sawmill)[2]);
                Assert.Equal(("res_wood", 1), Slots(sawmill)[0]);
            }
        }

        [Fact]
        public void Panel_ShowsTheTimeLeft_AndSpeedUpFinishesTheCraftForAMinuteInCoins()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                var money = Logic.Get<MoneyModule>();
                // One wood gives a single batch of about 10 s; 2 s later the panel shows 0:07 or
                // 0:08, depending on rounding.
                var sawmill = Build("furniture_sawmill", ("res_wood", 1));
                var panel = ShowPanel(sawmill);
                clock.Advance(2_000);
                World.Frames(1);
                Assert.Matches("^0:0[78]$", Fields.Get<Text>(panel, "_remainingTimeText").text);
                var speedUp = Fields.Get<Button>(panel, "_speedUpButton");
                Assert.True(speedUp.gameObject.activeSelf);
                // With about 8 s left, the speed-up price shown is 1.
                Assert.Equal("Speed up for 1", Fields.Get<Text>(panel, "_speedUpText").text);

                // With the whole balance spent the click is refused, and the craft in progress
                // keeps its wood in slot 0.
                money.SpendMoney((uint)money.GetMoneyAmount());
                speedUp.onClick.Invoke();
                Assert.Equal(("res_wood", 1), Slots(sawmill)[0]);

                // Five coins pay for it: the batch finishes at once with two planks and one coin
                // is taken, leaving 4.
                money.AddMoney(5);
                speedUp.onClick.Invoke();
                Assert.Equal(("res_plank", 2), Slots(sawmill)[2]);
                Assert.Equal(4, money.GetMoneyAmount());
            }
        }

        [Fact]
        public void ShowWithFabrique_ShowsTheSlotsTheTimeLeftAndTheFuel()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // The campfire is built empty and filled after the panel is open, so the panel
                // must follow storage changes.
                var campfire = Build("furniture_campfire");
                var panel = ShowPanel(campfire);
                var inventoryId = Fabriques.GetConcreteFabriqueinfo(campfire).InventoryId;
                Storages.Add(inventoryId, "res_raw_meat", 1);
                Storages.Add(inventoryId, "res_wood", 2);
                // At 5 s, one of the two wood is burning and the fire slot counts 1; progress is 5
                // of 20 s, about 0.25; the remaining time reads 0:14 or 0:15.
                clock.Advance(5_000);
                World.Frames(1);

                Assert.Equal("1", Fields.Get<Text>(Fields.Get<FabriqueSlot>(panel, "_fabriqueSlotOne"), "_countText").text);
                Assert.Equal("1", Fields.Get<Text>(Fields.Get<FabriqueSlot>(panel, "_fireSlot"), "_countText").text);
                Assert.Matches("^0:1[45]$", Fields.Get<Text>(panel, "_remainingTimeText").text);
                Assert.InRange(Fields.Get<Image>(panel, "_progressImage").fillAmount, 0.25f, 0.3f);
                var fire = Fields.Get<Image>(Fields.Get<FabriqueSlot>(panel, "_fireSlot"), "_fireImage");
                Assert.InRange(fire.fillAmount, 0.8f, 5f / 6f);
                Assert.True(Fields.Get<Image>(Fields.Get<FabriqueSlot>(panel, "_resultSlot"), "_image").enabled);
                // 7 s more, 12 s in total, leaves 0:07 or 0:08 of the 20 s batch.
                clock.Advance(7_000);
                World.Frames(1);
                Assert.Matches("^0:0[78]$", Fields.Get<Text>(panel, "_remainingTimeText").text);
            }
        }

        [Fact]
        public void PanelRecipesButton_ListsTheRecipesOfThatFabrique_AndCloseClosesThem()
        {
            using (new World())
            using (new SyncedClock())
            {
                var panel = ShowPanel(Build("furniture_campfire"));

                // The recipe button opens ReciepesView listing the campfire's two recipes; the
                // first row turns one item into one.
                Fields.Get<Button>(panel, "_reciepeButton").onClick.Invoke();

                var recipes = Windows.Instance.Get<ReciepesView>();
                Assert.True(recipes.gameObject.activeSelf);
                var rows = recipes.GetComponentsInChildren<OneReciepeView>();
                Assert.Equal(2, rows.Length);
                Assert.Equal(new[] { "1", "1" }, new[] { Fields.Get<Text>(rows[0], "_fromCount").text, Fields.Get<Text>(rows[0], "_toCount").text });

                // A frame passes before the tap on the close button, which must hide the list.
                World.Frames(1);
                Controls.Hud.Tap(Fields.Get<Button>(recipes, "_closeButton").gameObject);
                Assert.False(recipes.gameObject.activeSelf);
            }
        }
    }
}
