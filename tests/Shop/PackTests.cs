/*
 * Tests the paid shop offers: packs, special offers, resource cards, coin, experience and black
 * mark packs, and the coin offer that appears when coins run short. Each test clicks through the
 * UI with the Shop helpers and checks that nothing is granted until Shop.StorePays reports the
 * store product paid. It then checks what reached the mail, wallet or modules, and the ItemBought
 * statistic. The ShopWorld player starts with 30 coins, one black mark, level 1 and 10 wood in the
 * mail, and the expected numbers build on these.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using Xunit;
using ShopType = ShopManagerUI.ShopType;

namespace Tests.Shop
{
    public class PackTests
    {
        /// <summary>
        /// Counts the ItemBought statistics of a shop resource id, i.e. its completed purchases.
        /// </summary>
        private static int Bought(string shopResourceId) => Shop.Get<StatisticModule>().GetStatisticCount(ActionType.ItemBought, shopResourceId);

        [Fact]
        public void APackBoughtInItsWindow_MailsEveryItem_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var shop = Shop.OpenShop();
                Shop.Click(Shop.Tab(shop, ShopType.Best).GetChild(0), "Buy");
                var window = Shop.Find(shop, "BuyWindow");
                // The window previews the pack's three items.
                Assert.Equal(3, Shop.Find(window, "Panel/FakeContent").childCount);

                Shop.Click(window, "Panel/Buy");
                World.Frames(1);
                Assert.Equal(0, Shop.Mail("food_water"));

                // Payment mails 5 water, 5 cooked meat and 40 wood, and leaves 2 more purchases of
                // this pack.
                Shop.StorePays("com.raft.shopsurvivorpack");
                Assert.Equal(new[] { 5, 5, 40 }, new[] { "food_water", "food_meat_cooked", "res_wood" }.Select(Shop.Mail));
                Assert.Equal(2, Shop.Get<ShopModule>().BuyCounterLeft(Shop.Res("ShopPackSurvival")));
                Assert.Equal(1, Bought("ShopPackSurvival"));

                World.Frames(20);
                Assert.True(Shop.Find(window, "Panel/Ok").gameObject.activeSelf);
                Assert.Equal("You get:", Shop.Text(window, "Panel/Description"));
            }
        }

        [Fact]
        public void AnOfferBoughtFromItsShopCard_EndsTheOffer()
        {
            using (new ShopWorld())
            {
                var offers = Shop.Get<SpecialOfferModule>();
                // With the offer active, the first Best card is the offer instead of the survival
                // pack.
                offers.StartOffer("SpecialOfferStarterPack");
                offers.FirstShowOffer("SpecialOfferStarterPack");
                var shop = Shop.OpenShop();

                Shop.Click(Shop.Tab(shop, ShopType.Best).GetChild(0), "Buy");
                Shop.Click(shop, "BuyWindow/Panel/Buy");
                Shop.StorePays("com.raft.specialofferbagmedium");

                Assert.Equal(1, Shop.Mail("bag_leather"));
                // The offer also pays 100 coins on top of the starting 30, and buying it ends the
                // offer.
                Assert.Equal(130, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.False(offers.IsOfferActive("SpecialOfferStarterPack"));
            }
        }

        [Fact]
        public void AResourceCard_MailsItsResourceForKeeps_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var card = Shop.ShowTab(Shop.OpenShop(), ShopType.Resource).GetChild(0);
                // The card shows 20 wood. Until payment, the mail still holds only the starting
                // 10.
                Assert.Equal("20", Shop.Text(card, "Resource1/Counter"));

                Shop.Click(card, "Resource1/Button");
                Assert.Equal(10, Shop.Mail("res_wood"));

                Shop.StorePays("com.raft.shopreswood");
                // The purchase is a separate mail entry marked as from the shop, so it does not
                // expire.
                var bought = Shop.Get<MailStorageModule>().GetAllItems().Last();
                Assert.Equal("res_wood", bought.ItemId);
                Assert.Equal(20, bought.Count.Value);
                Assert.True(bought.IsFromShop);
                Assert.Equal(1, Bought("ShopResWood"));
            }
        }

        [Fact]
        public void AGoldPack_CreditsItsCoins_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var card = Shop.ShowTab(Shop.OpenShop(), ShopType.Gold).GetChild(0);
                Shop.Click(card, "Button");
                // The click only starts the purchase. Coins arrive with payment (30 + 50 = 80).
                Assert.Equal(30, Shop.Get<MoneyModule>().GetMoneyAmount());

                Shop.StorePays("com.raft.shopcoins50");

                Assert.Equal(80, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(1, Bought("ShopGoldSmall"));
            }
        }

        [Fact]
        public void AnExperiencePack_AddsItsExperience_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var card = Shop.ShowTab(Shop.OpenShop(), ShopType.Experience).GetChild(0);
                // 100 experience takes the player from level 1 to level 2.
                Assert.Equal("100 " + GameLocalization.Localize("exp_key"), Shop.Text(card, "Counter"));
                Shop.Click(card, "Button");
                Assert.Equal(1, Shop.Get<ExperienceModule>().GetLvl());

                Shop.StorePays("com.raft.shopexp2000");

                Assert.Equal(100, Shop.Get<ExperienceModule>().GetXP());
                Assert.Equal(2, Shop.Get<ExperienceModule>().GetLvl());
            }
        }

        [Fact]
        public void BlackMarks_BoughtInTheShopTab_AreAdded_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var log = Shop.Log();
                // The second card is the five-mark pack, on top of the one mark held at the start.
                var card = Shop.ShowTab(Shop.OpenShop(), ShopType.BlackMark).GetChild(1);
                Shop.Click(card, "Button");
                Assert.Equal(1, Shop.Get<BlackMarkModule>().GetMarksAmount());

                Shop.StorePays("com.raft.blackmark5");

                Assert.Equal(6, Shop.Get<BlackMarkModule>().GetMarksAmount());
                Assert.Equal(1, Bought("ShopBlackMarkBig"));
                // The analytics line begins with source, product, amount bought and new total.
                Assert.Contains(log, line => line.StartsWith("Analytics BlackMarkGet (Shop, com.raft.blackmark5, 5, 6, 1"));
            }
        }

        [Fact]
        public void BlackMarks_BoughtFromTheDeathPopupsPanel_AreAdded_AndThePanelCloses()
        {
            using (new ShopWorld())
            {
                var bought = new List<string>();
                // Records each resource the purchase event reports, showing that the panel buys
                // through the same shop module.
                Shop.Get<ShopModule>().OnPurchaseElement += res => bought.Add(res.id);
                var panel = global::SimpleUI.SimpleUI.Instance.GetOrCreate<BlackMarkPanel>();
                panel.Show();

                // Only the active cards are offers: the one-mark and five-mark packs.
                var offers = Shop.Cards(Shop.Find(panel, "Panel/Marks")).Where(card => card.gameObject.activeSelf).ToList();
                Assert.Equal(new[] { "1", "5" }, offers.Select(card => Shop.Text(card, "Counter")));
                Shop.Click(offers[0], "Buy");
                Shop.StorePays("com.raft.blackmark1");
                // The frames let the panel finish closing after payment.
                World.Frames(10);

                Assert.Equal(2, Shop.Get<BlackMarkModule>().GetMarksAmount());
                Assert.Equal(new[] { "ShopBlackMarkSmall" }, bought);
                Assert.False(panel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void BuyingMarksBeyond99_OnlyWarns()
        {
            using (new ShopWorld())
            {
                // With 96 added to the starting mark the player holds 97, and five more would pass
                // 99. The payment only raises a warning dialog, and the marks stay at 97.
                Shop.Get<BlackMarkModule>().AddMark(96);
                var card = Shop.ShowTab(Shop.OpenShop(), ShopType.BlackMark).GetChild(1);

                Shop.Click(card, "Button");
                Shop.StorePays("com.raft.blackmark5");

                Assert.True(global::SimpleUI.SimpleUI.Instance.Get<YesNoDialog>().gameObject.activeSelf);
                Assert.Equal(97, Shop.Get<BlackMarkModule>().GetMarksAmount());
            }
        }

        [Fact]
        public void RunningShortOfCoins_OffersACoinPack_ThatCloses_AndCreditsOnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                global::SimpleUI.SimpleUI.Instance.Preload<CoinsShopUI>();
                // Spending 100 of 30 coins fails and opens the preloaded coin offer window.
                Assert.False(Shop.Get<MoneyModule>().SpendMoney(100));

                var window = global::SimpleUI.SimpleUI.Instance.Get<CoinsShopUI>();
                Assert.True(window.gameObject.activeSelf);
                Shop.Click(window, "Panel/Buy");
                Assert.Equal(30, Shop.Get<MoneyModule>().GetMoneyAmount());
                // Closing the window does not cancel the pending purchase: the later payment still
                // credits 300, making 330.
                Shop.Click(window, "Panel/Close");
                World.Frames(8);
                Assert.False(window.gameObject.activeSelf);

                Shop.StorePays("com.raft.shopcoins500");
                Assert.Equal(330, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(1, Bought("ShopGoldBig"));
            }
        }

        /// <summary>
        /// Of the packs of 50 and 300, the smallest that covers the shortfall is offered. When none
        /// covers it, the largest is offered.
        /// </summary>
        [Theory]
        [InlineData(10u, 50)]
        [InlineData(50u, 50)]
        [InlineData(51u, 300)]
        [InlineData(1000u, 300)]
        public void TheCoinOffer_IsTheSmallestPackThatCovers_TheMissingCoins_ElseTheLargest(uint missing, int offered)
        {
            using (new ShopWorld())
            {
                var window = global::SimpleUI.SimpleUI.Instance.GetOrCreate<CoinsShopUI>();
                window.Show(missing);

                // The description shows the current coins and the offered pack, with a real line
                // break between them.
                Assert.Equal($"You have 30 coins.\nBuy {offered} coins?", Shop.Text(window, "Panel/Description"));
            }
        }
    }
}
