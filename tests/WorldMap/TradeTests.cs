/*
 * Runs the trader island's trade through the shared logic and through the inventory screen, each
 * test inside a World that is disposed at its end. RaiseTheTrader opens the trade. The tests then
 * read it through the TradeIslandModule given by Trade: which trade the player's level gets, how
 * much of each requested item has been added, which items it refuses, and that the reward reaches
 * mail once every requirement is met. The third test drives the same trade from the island scene,
 * dragging inventory elements onto the trade's requirement slots and tapping its reward button.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SimpleUI.Inventory;
using SimpleUI.Inventory.Trading;
using Tests.TutorialFlow;
using UnityEngine;
using Xunit;
using static Tests.WorldMap.Scene;

namespace Tests.WorldMap
{
    public class TradeTests
    {
        /// <summary>
        /// Evaluated on every use, so each test reaches the shared logic of the World it has just
        /// created.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static TradeIslandModule Trade => Logic.Get<TradeIslandModule>();

        /// <summary>The trader island comes up, which opens a trade.</summary>
        private static void RaiseTheTrader()
        {
            // SetIsland picks the trader island and StartRandomIsland starts it under the same
            // key; the tests rely only on the trade being active afterwards.
            var events = Logic.Get<RandomIslandsGeneratorModule>();
            events.SetIsland("region1_trader");
            events.StartRandomIsland("region1_trader", 3600, 7200);
        }

        [Fact]
        public void TheTrader_AsksForItsLevelsGoods_TakesThemFromTheInventory_AndMailsItsReward()
        {
            using (new World())
            {
                RaiseTheTrader();
                Assert.True(Trade.IsActive());
                Assert.Equal("trade_wood_stone", Trade.GetTradeId());
                // Each requirement becomes "name added/needed", with the hashed item key mapped
                // back to its name through Definitions.ItemsHashMap, so the assertion also fixes
                // the order of the two requirements.
                Assert.Equal(new[] { "res_wood 0/10", "res_stone 0/6" },
                    Trade.GetInfo().Select(i => $"{Definitions.ItemsHashMap[i.Key]} {i.Value.Added}/{i.Value.Needed}"));
                // Reward keys are hashes of item names, so the expected key is computed from the
                // lootbox name with ComputeHash.
                Assert.Equal("lootbox_chest_wood".ComputeHash(), Trade.FirstReward().Key);
                var inventory = Logic.Get<PlayerInventoryModule>();
                inventory.Add("res_wood", 15);
                inventory.Add("res_stone", 6);

                // With 15 wood held against 10 needed, the later count of 5 shows that only the
                // needed amount is taken from the slot.
                Trade.AddItemsFromPlayerStorage(inventory.GetIndexOf("res_wood"));
                // Claiming while stone is still missing must leave the trade active, as the next
                // assertion checks.
                Trade.GetReward();
                Assert.True(Trade.IsActive());
                Trade.AddItemsFromPlayerStorage(inventory.GetIndexOf("res_stone"));

                // Stone is taken in full, 6 of 6, so both requirements are met and the trade
                // reports completed before any reward is claimed.
                Assert.True(Trade.IsCompleted());
                Assert.Equal(5, inventory.Count("res_wood"));
                Assert.Equal(0, inventory.Count("res_stone"));

                // Claiming now ends the trade, mails one wood lootbox and leaves no time on the
                // trader island.
                Trade.GetReward();

                Assert.False(Trade.IsActive());
                Assert.Equal(1, Logic.Get<MailStorageModule>().GetItemCountByID("lootbox_chest_wood"));
                Assert.Equal(0, Logic.Get<RandomIslandsGeneratorModule>().GetTimeLeft("region1_trader"));
            }
        }

        [Fact]
        public void TheTrader_TakesNothingItDoesNotAskFor_AndAHigherLevelGetsAnotherTrade()
        {
            using (new World())
            {
                // 1500 experience lifts the player to a level between 6 and 10, which gets the
                // planks and leather trade instead of wood and stone.
                Logic.Get<ExperienceModule>().AddExp(1500);
                Assert.InRange(Logic.Get<ExperienceModule>().GetLvl(), 6, 10);
                RaiseTheTrader();
                Assert.Equal("trade_planks_leather", Trade.GetTradeId());
                var inventory = Logic.Get<PlayerInventoryModule>();
                inventory.Add("res_wood", 5);

                // Wood is not among this trade's requirements, so adding it must leave all five
                // pieces in the inventory and every Added count at zero.
                Trade.AddItemsFromPlayerStorage(inventory.GetIndexOf("res_wood"));

                Assert.Equal(5, inventory.Count("res_wood"));
                Assert.All(Trade.GetInfo().Values, i => Assert.Equal(0, i.Added));

                // Ending the trade by force leaves it inactive and without a trade id.
                Trade.ForceDisable();
                Assert.False(Trade.IsActive());
                Assert.Null(Trade.GetTradeId());
            }
        }

        [Fact]
        public void TalkingToTheTrader_OpensTheTradePanel_WhereDroppedGoodsCount_AndItsButtonTakesTheReward()
        {
            using (new World())
            {
                RaiseTheTrader();
                var inventory = Logic.Get<PlayerInventoryModule>();
                inventory.Add("res_wood", 10);
                inventory.Add("res_stone", 6);
                // The trade is raised and the goods are held before the island scene loads, so the
                // panel opens on an active trade with full stocks.
                World.Load("TraderIsland");

                // The player walks up to the trader on the island's ground, looks at him and taps Interact.
                var trader = Object.FindObjectOfType<TraderInteraction>().transform;
                Hands.WalkTo(trader.position, 2f);
                Hands.Look(trader.position + Vector3.up * 1.4f);
                Hands.Tap(Hands.Control("Interact"));

                var view = global::SimpleUI.SimpleUI.Instance.Get<InventoryView>().gameObject;
                Assert.True(view.activeSelf);
                Assert.True(Find(view, "Trading/Active").gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("trade_wood_stone_description"), Text(view, "Trading/TraderText"));
                // The result count is the single lootbox this trade rewards.
                Assert.Equal("1", Text(view, "Trading/Active/Result/Count"));
                var requirements = Find(view, "Trading/Active/Requirements");
                // Counters are rich text, red while unmet, then the separator colour and the
                // needed amount; the requirement elements start at child index 1.
                Assert.Equal(new[] { "<color=#FF0000>0<color=#E2DBC8>/10", "<color=#FF0000>0<color=#E2DBC8>/6" },
                    Enumerable.Range(1, 2).Select(i => Text(requirements.GetChild(i).gameObject, "Counter")));

                var pocket = view.GetComponentsInChildren<InventoryElement>();
                // For each requirement slot, the first pocket element holding an item that the
                // slot's CanRecieve accepts is dragged onto it, as a player drops goods.
                foreach (var i in new[] { 1, 2 })
                {
                    var element = requirements.GetChild(i).GetComponent<TradeElementWithCount>();
                    Hands.Drag(pocket.First(p => p.Item != null && element.CanRecieve(p)), element);
                }

                // After the drop the wood counter turns white at 10/10 and all ten pieces have
                // left the inventory.
                Assert.Equal("<color=#FFFFFF>10<color=#E2DBC8>/10", Text(requirements.GetChild(1).gameObject, "Counter"));
                Assert.Equal(0, inventory.Count("res_wood"));

                // Tapping GetReward mails the lootbox and switches the panel from its Active part
                // to its Inactive part.
                Hands.Tap(Find(view, "Trading/Active/GetReward"));

                Assert.Equal(1, Logic.Get<MailStorageModule>().GetItemCountByID("lootbox_chest_wood"));
                Assert.False(Find(view, "Trading/Active").gameObject.activeSelf);
                Assert.True(Find(view, "Trading/Inactive").gameObject.activeSelf);
            }
        }
    }
}
