/*
 * Tests the purchase path from the shop window through StoreManager. A purchase request holds a
 * grant callback that runs only when the store reports the product paid, and a failure report
 * drops it. The other tests read the catalogue and price table StoreManager serves. Restores are
 * driven through OnRestorePurchase, checking money, black marks, experience, mail and statistics
 * afterwards. Each test builds a new ShopWorld, so the store bridge and the save start over.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Store;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests.Shop
{
    public class PurchaseTests
    {
        [Fact]
        public void APurchase_GrantsNothingUntilTheStoreReportsItPaid_ThenOnce()
        {
            using (new ShopWorld())
            {
                var log = Shop.Log();
                var shop = Shop.OpenShop();
                var grants = 0;

                // ShopGoldSmall is the resource whose in-app id is com.raft.shopcoins50, so the
                // StorePays calls below settle this purchase.
                shop.Purchase(Shop.Res("ShopGoldSmall"), () => grants++);
                World.Frames(2);
                Assert.Equal(0, grants);
                // Two frames pass with no grant and no logged purchaseProduct line, so asking
                // alone grants nothing.
                Assert.DoesNotContain(log, line => line.Contains("purchaseProduct"));

                Shop.StorePays("com.raft.shopcoins50");
                // A duplicate success report for the same id must not run the grant again; the
                // count stays at 1.
                Shop.StorePays("com.raft.shopcoins50");
                Assert.Equal(1, grants);
            }
        }

        [Fact]
        public void AFailedPurchase_DropsThePendingGrant()
        {
            using (new ShopWorld())
            {
                var shop = Shop.OpenShop();
                var grants = 0;
                // Purchase also accepts a raw in-app id in place of a ShopResource.
                shop.Purchase("com.raft.shopcoins50", () => grants++);

                var product = new Product(new ProductDefinition("com.raft.shopcoins50", ProductType.Consumable), new ProductMetadata());
                // The failure carries the default reason; after it, even a success report for the
                // same id grants nothing.
                StoreManager.Instance.OnPurchaseFailed(product, default);
                Shop.StorePays("com.raft.shopcoins50");

                Assert.Equal(0, grants);
            }
        }

        [Fact]
        public void TheCatalogue_HoldsEveryInAppId_OnceAndLowercase_WithoutAdsWhenNoAdIsReady()
        {
            using (new ShopWorld())
            {
                // The test expects thirteen ids in exactly this order, each once and lowercase,
                // and no ads product such as com.raft.ads.foodchest while no ad is ready.
                var ids = StoreManager.Instance.allProducts.Select(p => p.definition.id).ToList();

                Assert.Equal(new[]
                {
                    "com.raft.specialofferbagmedium", "com.raft.specialoffercaptainsaber", "com.raft.shopsurvivorpack", "com.raft.shopreswood",
                    "com.raft.shopresstone", "com.raft.shopcavewarriorpack", "com.raft.shoplootboxweapon1", "com.raft.shopexp2000",
                    "com.raft.shopcoins50", "com.raft.shopcoins500", "com.raft.blackmark1", "com.raft.blackmark5",
                    "com.raft.shoplootboxweapon5"
                }, ids);
            }
        }

        [Theory]
        [InlineData("com.raft.shopcoins50", 6f, "￥6.00")]
        [InlineData("com.raft.blackmark20", 25f, "￥25.00")]
        [InlineData("com.raft.ads.foodchest", -1f, "未开放")]
        public void Prices_ComeFromThePriceTable_AndUnknownProductsAreNotOnSale(string productId, float price, string label)
        {
            using (new ShopWorld())
            {
                // A known id gives its price and a yuan label with two decimals; an unknown id,
                // the ads chest here, gives -1 and a fixed not-on-sale label.
                Assert.Equal(price, StoreManager.Instance.GetProductPrice(productId));
                Assert.Equal(label, StoreManager.Instance.GetLocalizedPriceString(productId));
            }
        }

        [Fact]
        public void RestoringAGoldPack_AsksTheStoreOnce_AndCreditsTheCoins()
        {
            using (new ShopWorld())
            {
                var log = Shop.Log();
                StoreManager.Instance.RestorePurchase();
                StoreManager.Instance.RestorePurchase();
                // Two restore requests must produce exactly one restorePurchase log line.
                Assert.Single(log, line => line.Contains("restorePurchase"));

                StoreManager.Instance.OnRestorePurchase("com.raft.shopcoins500");

                // A new save holds 30 coins (the save test adds 5 and reads 35), so 330 means the
                // big gold pack credited 300; the restore also counts one ItemBought of
                // ShopGoldBig.
                Assert.Equal(330, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(1, Shop.Get<StatisticModule>().GetStatisticCount(ActionType.ItemBought, "ShopGoldBig"));
            }
        }

        [Theory]
        [InlineData("com.raft.blackmark5", "black_mark", 6)]
        [InlineData("com.raft.shopexp2000", "exp", 100)]
        [InlineData("com.raft.shopreswood", "res_wood", 30)]
        [InlineData("com.raft.shopcavewarriorpack", "tool_axe_stone", 1)]
        [InlineData("com.raft.shoplootboxweapon1", "lootbox_chest_wood", 1)]
        [InlineData("com.raft.unknown", "res_wood", 10)]
        public void ARestore_GrantsByTheShopTypeOfTheProduct(string productId, string itemId, int expected)
        {
            using (new ShopWorld())
            {
                Shop.OpenShop();
                // The grant follows the product's shop type: black marks and experience go to
                // their modules, the other packs go to mail, and an unknown id falls back to 10
                // wood.
                StoreManager.Instance.OnRestorePurchase(productId);

                var have = itemId == "black_mark" ? Shop.Get<BlackMarkModule>().GetMarksAmount()
                    : itemId == "exp" ? (int)Shop.Get<ExperienceModule>().GetXP()
                    : Shop.Mail(itemId);
                // For blackmark5 the 6 is the one mark a new save holds (the save test adds 2 and
                // reads 3) plus the pack's 5.
                Assert.Equal(expected, have);
                // No row mails the stone pickaxe; the cave warrior pack, for one, mails its stone
                // axe only.
                Assert.Equal(0, Shop.Mail("tool_pickaxe_stone"));
            }
        }

        [Fact]
        public void RestoringASpecialOffer_MailsItsItems_AndEndsTheOffer()
        {
            using (new ShopWorld())
            {
                Shop.OpenShop();
                var offers = Shop.Get<SpecialOfferModule>();
                offers.StartOffer("SpecialOfferStarterPack");
                // The offer must be started and then shown before it is active and can be ended by
                // the restore.
                offers.FirstShowOffer("SpecialOfferStarterPack");

                StoreManager.Instance.OnRestorePurchase("com.raft.specialofferbagmedium");

                Assert.Equal(1, Shop.Mail("bag_leather"));
                // 130 is the starting 30 coins plus the 100 coins among the starter pack's items.
                Assert.Equal(130, Shop.Get<MoneyModule>().GetMoneyAmount());
                // The restore ends the offer and records it as bought once.
                Assert.False(offers.IsOfferActive("SpecialOfferStarterPack"));
                Assert.Equal(1, Shop.Get<StatisticModule>().GetStatisticCount(ActionType.ItemBought, "SpecialOfferStarterPack"));
            }
        }
    }
}
