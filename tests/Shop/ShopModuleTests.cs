/*
 * Exercises ShopModule directly, without the window. PurchaseElement counts against a pack's buy
 * limit and raises OnPurchaseElement. WatchAdElement starts a refresh cooldown, read back through
 * GetTimeLeft and the ads counts. The whole shop state is serialised and loaded into a second
 * SharedLogic. Tests shift saved timestamps through Shop.StateOf instead of waiting.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Extensions;
using Xunit;

namespace Tests.Shop
{
    public class ShopModuleTests
    {
        [Fact]
        public void Purchases_CountAgainstThePacksLimit()
        {
            using (new ShopWorld())
            {
                var shop = Shop.Get<ShopModule>();
                var pack = Shop.Res("ShopPackSurvival");
                var bought = new List<string>();
                shop.OnPurchaseElement += res => bought.Add(res.id);
                // The saved state holds one element per ShopResource definition.
                Assert.Equal(Definitions.GetAll<ShopResource>().Count, Shop.StateOf<AllShopElements>(shop).AllElements.Count);

                shop.PurchaseElement(pack);
                shop.PurchaseElement(pack);
                Assert.True(shop.CanBuyCounter(pack));
                // ShopPackSurvival allows three buys: two leave 1, the third leaves 0 and turns
                // CanBuyCounter false, yet every call still raises OnPurchaseElement.
                Assert.Equal(1, shop.BuyCounterLeft(pack));

                shop.PurchaseElement(pack);
                Assert.False(shop.CanBuyCounter(pack));
                Assert.Equal(0, shop.BuyCounterLeft(pack));
                Assert.Equal(new[] { "ShopPackSurvival", "ShopPackSurvival", "ShopPackSurvival" }, bought);
            }
        }

        [Fact]
        public void UnlimitedPacks_CanAlwaysBeBought()
        {
            using (new ShopWorld())
            {
                var shop = Shop.Get<ShopModule>();
                var gold = Shop.Res("ShopGoldSmall");
                shop.PurchaseElement(gold);

                Assert.True(shop.CanBuyCounter(gold));
                // A BuyCounterLeft of -1 marks a pack with no limit, which CanBuyCounter always
                // allows.
                Assert.Equal(-1, shop.BuyCounterLeft(gold));
            }
        }

        [Fact]
        public void WatchingAnAd_StartsTheCooldown_UntilTheRefreshTimerPasses()
        {
            using (new ShopWorld())
            {
                var shop = Shop.Get<ShopModule>();
                var chest = Shop.Res("ShopAppChestFood");
                // In a new world exactly one ad element of the Best tab is ready.
                Assert.Equal(1, shop.GetAvailableAdsCount("Best"));

                shop.WatchAdElement(chest);
                // The cooldown starts at RefreshTimer seconds; the range allows two seconds of
                // clock drift during the test.
                Assert.InRange(shop.GetTimeLeft(chest), chest.RefreshTimer - 2, chest.RefreshTimer);
                Assert.False(shop.IsAvailable(chest));
                Assert.Equal(0, shop.GetAvailableAdsCount());
                Assert.Equal(0, shop.GetAvailableAdsCount("Best"));

                // StartRefresh is a millisecond timestamp on the element keyed by the hash of the
                // resource id, so subtracting RefreshTimer*1000 moves the refresh one full timer
                // into the past and the ad is ready again.
                Shop.StateOf<AllShopElements>(shop).AllElements.Find(e => e.Id == chest.id.ComputeHash()).StartRefresh -= chest.RefreshTimer * 1000L;
                Assert.Equal(0, shop.GetTimeLeft(chest));
                Assert.True(shop.IsAvailable(chest));
                Assert.Equal(1, shop.GetAvailableAdsCount());
            }
        }

        [Fact]
        public void TheShopsState_SurvivesASaveAndReload()
        {
            using (new ShopWorld())
            {
                Shop.Get<MailStorageModule>().AddLootbox("lootbox_chest_wood", 2, "test", true, -1);
                Shop.Get<ShopModule>().PurchaseElement(Shop.Res("ShopPackSurvival"));
                Shop.Get<SpecialOfferModule>().StartOffer("SpecialOfferStarterPack");
                Shop.Get<SpecialOfferModule>().FirstShowOffer("SpecialOfferStarterPack");
                Shop.Get<BlackMarkModule>().AddMark(2);
                Shop.Get<MoneyModule>().AddMoney(5);

                Shop.Logic.UpdateSerializedState();
                // UpdateSerializedState must run first so SerialisedState carries the changes
                // above into the loaded logic.
                var loaded = ConcreteSLCreater.CreateNewSharedLogic(Shop.Logic.SerialisedState);

                var chests = loaded.Get<MailStorageModule>().GetAllItems().Last();
                // The lootbox was added last with its from-shop flag set, so it is the last mail
                // item and keeps both flags.
                Assert.Equal(new object[] { "lootbox_chest_wood", 2, true, true }, new object[] { chests.ItemId, chests.Count.Value, chests.IsLootBox, chests.IsFromShop });
                // Three allowed buys minus the one made leaves 2.
                Assert.Equal(2, loaded.Get<ShopModule>().BuyCounterLeft(Shop.Res("ShopPackSurvival")));
                Assert.True(loaded.Get<SpecialOfferModule>().CanBuyOffer("SpecialOfferStarterPack"));
                // A new save holds one mark and 30 coins, so adding 2 and 5 reads 3 and 35.
                Assert.Equal(3, loaded.Get<BlackMarkModule>().GetMarksAmount());
                Assert.Equal(35, loaded.Get<MoneyModule>().GetMoneyAmount());
            }
        }
    }
}
