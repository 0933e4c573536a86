/*
 * Tests lootboxes in the shop: buying a chest pack, opening mailed chests and rerolling their
 * loot. Each roll is read back from the LootboxOpen analytics line in the captured log and
 * compared with what arrived in the mail, so the random outcome never has to be predicted. A
 * purchase completes only when Shop.StorePays reports the store product paid. Animations are
 * waited out with World.Frames before checking which buttons show.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using Xunit;
using ShopType = ShopManagerUI.ShopType;

namespace Tests.Shop
{
    public class LootboxTests
    {
        /// <summary>
        /// The item ids MailedLoot checks, so loot outside this list would go unseen.
        /// </summary>
        private static readonly string[] PossibleLoot = { "food_water", "food_berries", "food_meat_cooked", "tool_axe_stone", "tool_pickaxe_stone", "weapon_spear_wood" };

        /// <summary>The rewards of the last roll, as the game reports them to analytics: "LootboxOpen (resId, index, price, id: n, ...)".</summary>
        private static Dictionary<string, int> LastRoll(List<string> log, out int rerollPrice)
        {
            // Takes the latest LootboxOpen line, strips the closing bracket and splits the inside
            // on comma-space. For "LootboxOpen (res, 0, 10, food_water: 2)" the price is 10 and
            // the roll is food_water = 2.
            var args = log.Last(line => line.StartsWith("Analytics LootboxOpen (")).TrimEnd(')').Split('(')[1].Split(", ");
            rerollPrice = int.Parse(args[2]);
            return args.Skip(3).Select(pair => pair.Split(": ")).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]));
        }

        /// <summary>
        /// Counts each possible item in the mail and keeps only those present, so it equals a roll
        /// when the mail held none of them before.
        /// </summary>
        private static Dictionary<string, int> MailedLoot() => PossibleLoot.Where(id => Shop.Mail(id) > 0).ToDictionary(id => id, Shop.Mail);

        [Fact]
        public void AChestPack_MailsItsChests_OnceTheStoreReportsItPaid_AndTheChestCanBeOpened()
        {
            using (new ShopWorld())
            {
                var log = Shop.Log();
                var shop = Shop.OpenShop();
                // The second card of the Best tab opens the lootbox window, whose Buy leads to the
                // pack list.
                Shop.Click(Shop.ShowTab(shop, ShopType.Best).GetChild(1), "Buy");
                var window = Shop.Find(shop, "LootboxBuyWindow");
                Shop.Click(window, "Panel/Buy");

                var packs = Shop.Cards(Shop.Find(shop, "LootboxShop/Panel/Content"));
                // The packs hold 1 and 5 chests. Buying the second mails nothing until the store
                // pays.
                Assert.Equal(new[] { "1", "5" }, packs.Select(pack => Shop.Text(pack, "Counter")));
                Shop.Click(packs[1], "Buy");
                Assert.Equal(0, Shop.Mail("lootbox_chest_wood"));

                // Payment mails five chests as one lootbox entry and counts one ShopLootboxWood
                // purchase. After some frames the pack list closes and Open shows with five chests
                // left.
                Shop.StorePays("com.raft.shoplootboxweapon5");
                World.Frames(10);

                var chests = Shop.Get<MailStorageModule>().GetAllItems().Single(m => m.ItemId == "lootbox_chest_wood");
                Assert.True(chests.IsLootBox);
                Assert.Equal(5, chests.Count.Value);
                Assert.Equal(1, Shop.Get<StatisticModule>().GetStatisticCount(ActionType.ItemBought, "ShopLootboxWood"));
                Assert.Contains("Analytics LootboxGet (Shop, ShopLootboxWood, 5, 5)", log);
                Assert.False(Shop.Find(shop, "LootboxShop").gameObject.activeSelf);
                Assert.True(Shop.Find(window, "Panel/Open").gameObject.activeSelf);
                Assert.Equal("Chests left : 5", Shop.Text(window, "Panel/ChestsLeft"));
            }
        }

        [Fact]
        public void OpeningAMailedChest_MailsTheRolledLoot_AndTakesOneChest_ClosingItOpensNone()
        {
            using (new ShopWorld())
            {
                // Two mailed chests. A lootbox's mail card hides Get and offers Open instead.
                Shop.Get<MailStorageModule>().AddLootbox("lootbox_chest_wood", 2, "test", true, -1);
                var log = Shop.Log();
                var shop = Shop.OpenShop();
                var card = Shop.ShowTab(shop, ShopType.Mail).GetChild(0);
                Assert.False(Shop.Find(card, "Get").gameObject.activeSelf);
                Shop.Click(card, "Open");
                var window = Shop.Find(shop, "LootboxBuyWindow");
                // Closing the window and letting its animation finish uses up no chest.
                Shop.Click(window, "Panel/Close");
                World.Frames(8);
                Assert.False(window.gameObject.activeSelf);
                Assert.Equal(2, Shop.Mail("lootbox_chest_wood"));

                Shop.Click(card, "Open");
                // Opening takes one chest and mails the rolled loot at once. The first roll is
                // free, at price 0.
                Shop.Click(window, "Panel/Open");

                Assert.Equal(1, Shop.Mail("lootbox_chest_wood"));
                var roll = LastRoll(log, out var price);
                Assert.NotEmpty(roll);
                Assert.Equal(0, price);
                Assert.Equal(roll, MailedLoot());
                // After the reveal, a reroll is offered for 10 coins.
                World.Frames(120);
                Assert.True(Shop.Find(window, "Panel/Reroll").gameObject.activeSelf);
                Assert.Equal("10", Shop.Text(window, "Panel/Reroll/Cost"));
            }
        }

        [Fact]
        public void ARerollForCoins_TakesBackTheLastLoot_AndRollsAgain_UntilTheRerollsRunOut()
        {
            using (new ShopWorld())
            {
                Shop.Get<MailStorageModule>().AddLootbox("lootbox_chest_wood", 1, "test", true, -1);
                var log = Shop.Log();
                var shop = Shop.OpenShop();
                Shop.Click(Shop.ShowTab(shop, ShopType.Mail).GetChild(0), "Open");
                var window = Shop.Find(shop, "LootboxBuyWindow");
                Shop.Click(window, "Panel/Open");
                World.Frames(120);

                // The first reroll costs 10 of the 30 coins, takes back the previous loot and
                // mails the new roll, so the mail equals only the last roll.
                Shop.Click(window, "Panel/Reroll");
                var roll = LastRoll(log, out var price);
                Assert.Equal(10, price);
                Assert.Equal(20, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(roll, MailedLoot());
                World.Frames(120);

                // The price rises to 20, which spends the last coins. After that no reroll is
                // offered, and Ok takes its place.
                Assert.Equal("20", Shop.Text(window, "Panel/Reroll/Cost"));
                Shop.Click(window, "Panel/Reroll");
                Assert.Equal(0, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(LastRoll(log, out price), MailedLoot());
                World.Frames(120);
                Assert.False(Shop.Find(window, "Panel/Reroll").gameObject.activeSelf);
                Assert.True(Shop.Find(window, "Panel/Ok").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ARerollWithoutCoins_KeepsTheLoot_AndOffersCoins()
        {
            using (new ShopWorld())
            {
                global::SimpleUI.SimpleUI.Instance.Preload<CoinsShopUI>();
                // Leaves 5 coins, below the 10 a reroll costs.
                Shop.Get<MoneyModule>().SpendMoney(25);
                Shop.Get<MailStorageModule>().AddLootbox("lootbox_chest_wood", 1, "test", true, -1);
                var shop = Shop.OpenShop();
                Shop.Click(Shop.ShowTab(shop, ShopType.Mail).GetChild(0), "Open");
                var window = Shop.Find(shop, "LootboxBuyWindow");
                Shop.Click(window, "Panel/Open");
                World.Frames(120);
                var loot = MailedLoot();

                // The refused reroll keeps both the loot and the coins and opens the preloaded
                // coin shop.
                Shop.Click(window, "Panel/Reroll");

                Assert.Equal(loot, MailedLoot());
                Assert.Equal(5, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.True(global::SimpleUI.SimpleUI.Instance.Get<CoinsShopUI>().gameObject.activeSelf);
            }
        }
    }
}
