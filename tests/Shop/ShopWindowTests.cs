/*
 * Drives the shop window as a player would: it opens ShopManagerUI, reads the cards each tab
 * builds and taps buttons through Shop.Click, which waits eight frames for a window to slide in.
 * Cards are checked against ShopModule and SpecialOfferModule state set up beforehand. The HUD
 * shop button's badge is checked against mail, ready ads and offers on show.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using Xunit;
using ShopType = ShopManagerUI.ShopType;

namespace Tests.Shop
{
    public class ShopWindowTests
    {
        [Fact]
        public void TheShop_FillsEachTabWithItsCards_AndACardOpensItsBuyWindow_WhoseCloseClosesIt()
        {
            using (new ShopWorld())
            {
                var shop = Shop.OpenShop();

                var counts = new[] { ShopType.Best, ShopType.Resource, ShopType.Equipment, ShopType.Experience, ShopType.Gold, ShopType.BlackMark, ShopType.Mail }
                    .Select(type => Shop.Tab(shop, type).childCount);
                // Counts follow the ShopType order above; Best holds the survival pack and the
                // wooden chest.
                Assert.Equal(new[] { 2, 1, 1, 1, 2, 2, 2 }, counts);
                var pack = Shop.Tab(shop, ShopType.Best).GetChild(0);
                Assert.Equal("Survival pack", Shop.Text(pack, "Name"));
                // The card shows the three buys allowed and the pack's three items under Content.
                Assert.Equal("Left: 3", Shop.Text(pack, "TimesToBuyLeft"));
                Assert.Equal(3, Shop.Find(pack, "Content").childCount);

                Shop.Click(pack, "Buy");
                Assert.True(Shop.Find(shop, "BuyWindow").gameObject.activeSelf);
                // Click waits for the window to slide in before tapping Close; the further eight
                // frames let it slide out before activeSelf is read.
                Shop.Click(shop, "BuyWindow/Panel/Close");
                World.Frames(8);
                Assert.False(Shop.Find(shop, "BuyWindow").gameObject.activeSelf);
                // The second Best card is a lootbox, so its Buy opens LootboxBuyWindow instead.
                Shop.Click(Shop.Tab(shop, ShopType.Best).GetChild(1), "Buy");
                Assert.True(Shop.Find(shop, "LootboxBuyWindow").gameObject.activeSelf);
            }
        }

        [Fact]
        public void ASoldOutPack_IsNotOffered()
        {
            using (new ShopWorld())
            {
                // Three purchases use up the pack's limit, so only the wooden chest card is built.
                for (var i = 0; i < 3; i++)
                {
                    Shop.Get<ShopModule>().PurchaseElement(Shop.Res("ShopPackSurvival"));
                }

                var shop = Shop.OpenShop();

                Assert.Equal(new[] { "Wooden chest" }, Shop.Cards(Shop.Tab(shop, ShopType.Best)).Select(card => Shop.Text(card, "Name")));
            }
        }

        [Fact]
        public void AnOfferOnShow_HasACardWithItsCountdown_AndAtMostFiveItemIcons()
        {
            using (new ShopWorld())
            {
                var offers = Shop.Get<SpecialOfferModule>();
                offers.StartOffer("SpecialOfferStarterPack");
                offers.FirstShowOffer("SpecialOfferStarterPack");
                // StartTime is in milliseconds; moving it back one hour and one millisecond leaves
                // 22:59:59 of the 24-hour show time.
                offers.GetTimerObject("SpecialOfferStarterPack").StartTime -= 3600001;
                var shop = Shop.OpenShop();
                World.Frames(1);

                var card = Shop.Tab(shop, ShopType.Best).GetChild(0);
                Assert.Equal("Starter pack", Shop.Text(card, "Name"));
                Assert.True(Shop.Find(card, "Timer").gameObject.activeSelf);
                Assert.Equal("22:59:59", Shop.Text(card, "Timer/Text"));
                var icons = Shop.Cards(Shop.Find(card, "Content"));
                // The starter pack has six items; five icons are shown and the sixth child is a
                // "+1" counter for the one left out.
                Assert.Equal(6, icons.Count);
                Assert.Equal("+1", Shop.Text(icons[5], "Counter"));
            }
        }

        [Fact]
        public void TheShopButtonsBadge_CountsTheMail_AndOpensTheShop()
        {
            using (new ShopWorld())
            {
                global::SimpleUI.SimpleUI.Instance.Show<HUDView>();
                World.Frames(1);
                var hud = global::SimpleUI.SimpleUI.Instance.Get<HUDView>();
                // A new save has two mail items, which the badge counts.
                Assert.Equal("2", Shop.Text(hud, "Shop/Notif/Count"));

                Shop.Get<MailStorageModule>().AddItem("food_water", 1, "test");
                // The badge follows the mail change without the HUD being shown again.
                Assert.Equal("3", Shop.Text(hud, "Shop/Notif/Count"));

                Shop.Click(hud, "Shop");
                Assert.True(global::SimpleUI.SimpleUI.Instance.Get<ShopManagerUI>().gameObject.activeSelf);
            }
        }

        [Fact]
        public void AfterTheTutorial_Badges_AlsoCountReadyAdsAndOffersOnShow()
        {
            using (new ShopWorld())
            {
                global::SimpleUI.SimpleUI.Instance.Show<HUDView>();
                var offers = Shop.Get<SpecialOfferModule>();
                offers.StartOffer("SpecialOfferStarterPack");
                offers.FirstShowOffer("SpecialOfferStarterPack");
                var shop = Shop.OpenShop();
                // Before the tutorial is completed the Best tab shows no badge, even with an offer
                // on show.
                Assert.False(Shop.Find(shop, "Tabs/Best/Notif").gameObject.activeSelf);

                Shop.Get<TutorialModule>().SetStep(TutorialStep.Completed);
                // UpdateShop rebuilds the badges after the tutorial step changes.
                shop.UpdateShop();

                var ads = Shop.Get<ShopModule>().GetAvailableAdsCount("Best");
                // Best's badge is the ready ads plus the one offer on show; the HUD adds the two
                // mail items on top, while Gold has nothing ready.
                Assert.Equal($"{ads + 1}", Shop.Text(shop, "Tabs/Best/Notif/Count"));
                Assert.False(Shop.Find(shop, "Tabs/Gold/Notif").gameObject.activeSelf);
                Assert.Equal($"{2 + ads + 1}", Shop.Text(global::SimpleUI.SimpleUI.Instance.Get<HUDView>(), "Shop/Notif/Count"));
            }
        }
    }
}
