/*
 * Tests special offers end to end. SpecialOfferModule keeps per-offer timers (start delay, show
 * time, cooldown) and buy counts. SpecialOfferManager on the world map starts offers from
 * experience, statistics and the last death. The HUD badge and the SpecialOfferUI popup show an
 * offer and pass its purchase to the store; once the store reports it paid, its items go to mail.
 * Time is moved by shifting saved millisecond timestamps back rather than waiting.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    public class SpecialOfferTests
    {
        private const string Starter = "SpecialOfferStarterPack";
        private const string Death = "SpecialOfferDeathPack";
        /// <summary>
        /// Offer timestamps are in milliseconds, so an hour is 3,600,000.
        /// </summary>
        private const long Hour = 3600 * 1000;

        /// <summary>The world map's offer manager (loading the map already checks the offers once).</summary>
        private static SpecialOfferManager OfferManager()
        {
            global::SimpleUI.SimpleUI.Instance.Preload<ShopManagerUI>();
            return WorldMap.WorldMapScene.Load().GetComponentInChildren<SpecialOfferManager>();
        }

        private static SpecialOfferModule OfferOnShow(string offerId)
        {
            // Starting alone leaves an offer not yet buyable; FirstShowOffer makes it buyable,
            // which most tests need.
            var offers = Shop.Get<SpecialOfferModule>();
            offers.StartOffer(offerId);
            offers.FirstShowOffer(offerId);
            return offers;
        }

        [Fact]
        public void AnOffer_StartsWaitsItsDelay_ShowsForItsTime_AndEndsWhenBought()
        {
            using (new ShopWorld())
            {
                var offers = Shop.Get<SpecialOfferModule>();
                Assert.False(offers.IsOfferActive(Starter));
                offers.StartOffer(Death);
                // The death pack waits about 60 seconds before it can show; the range allows two
                // seconds of clock drift.
                Assert.InRange(offers.GetDelayTimerLeft(Death), 58, 60);
                Assert.False(offers.CanShowOffer(Death));

                offers.StartOffer(Starter);
                // The starter pack has no delay and can show at once, but it is only buyable after
                // its first show.
                Assert.True(offers.CanShowOffer(Starter));
                Assert.False(offers.CanBuyOffer(Starter));
                offers.FirstShowOffer(Starter);
                Assert.True(offers.CanBuyOffer(Starter));
                Assert.Equal(1, offers.BuyCountLeft(Starter));
                // The show time is 86400 seconds, 24 hours, less any seconds the test has taken.
                Assert.InRange(offers.GetShowTimeLeft(Starter), 86398, 86400);
                Assert.Contains(Starter, offers.GetActveOffersIds());

                offers.BuyOffer(Starter);
                Assert.False(offers.IsOfferActive(Starter));
                Assert.False(offers.GetTimerObject(Starter).IsOfferShowed);
                // Buying ends the offer, clears its shown flag and starts a 345600-second
                // (96-hour) cooldown.
                Assert.InRange(offers.GetCooldownTimeLeft(Starter), 345598, 345600);
            }
        }

        [Fact]
        public void AnOfferWhoseShowTimeRanOut_IsNoLongerListed()
        {
            using (new ShopWorld())
            {
                var offers = OfferOnShow(Starter);
                // Moving the start back a full 24 hours uses up the show time, so the offer leaves
                // the active list without being bought.
                offers.GetTimerObject(Starter).StartTime -= 24 * Hour;

                Assert.Equal(0, offers.GetShowTimeLeft(Starter));
                Assert.DoesNotContain(Starter, offers.GetActveOffersIds());
            }
        }

        [Fact]
        public void AtLevelTwo_TheStarterOfferStarts_WithABadgeAndItsPopup()
        {
            using (new ShopWorld())
            {
                var manager = OfferManager();
                // 100 experience meets the starter offer's condition.
                Shop.Get<ExperienceModule>().AddExp(100);

                // SetSpecialOffers returns true when this call started an offer.
                Assert.True(manager.SetSpecialOffers());

                var offers = Shop.Get<SpecialOfferModule>();
                Assert.True(offers.IsOfferActive(Starter));
                Assert.True(offers.GetTimerObject(Starter).IsOfferShowed);
                // The manager adds one badge under its private _specialOfferContent, opens the
                // popup and asks the shop window to rebuild.
                Assert.Equal(1, Fields.Get<Transform>(manager, "_specialOfferContent").childCount);
                Assert.True(global::SimpleUI.SimpleUI.Instance.Get<SpecialOfferUI>().gameObject.activeSelf);
                Assert.True(ShopManagerUI.Instance.NeedUpdate);
            }
        }

        /// <summary>
        /// Rows: no experience and no death start nothing; enough experience but the starter
        /// already bought once start nothing; a death last time starts the death pack; that death
        /// with the death pack started six hours ago starts nothing.
        /// </summary>
        [Theory]
        [InlineData(0, 0, false, false, null)]
        [InlineData(100, 1, false, false, null)]
        [InlineData(0, 0, true, false, Death)]
        [InlineData(0, 0, true, true, null)]
        public void AnOfferStarts_OnlyWhenAllItsConditionsHold(int exp, int starterBought, bool diedLastTime, bool deathOfferCoolingDown, string started)
        {
            using (new ShopWorld())
            {
                var manager = OfferManager();
                Shop.Get<ExperienceModule>().AddExp(exp);
                Shop.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought, Starter, starterBought);
                if (diedLastTime)
                {
                    Shop.Get<StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "1");
                }

                var offers = Shop.Get<SpecialOfferModule>();
                if (deathOfferCoolingDown)
                {
                    // Setting the death pack's start six hours back is enough to keep it from
                    // starting again.
                    offers.GetTimerObject(Death).StartTime = SharedTime.GetTimestamp() - 6 * Hour;
                }

                Assert.Equal(started != null, manager.SetSpecialOffers());
                // The active offers must be exactly the expected one, or none.
                Assert.Equal(new[] { started }.Where(id => id != null), new[] { Starter, Death }.Where(offers.IsOfferActive));
            }
        }

        [Fact]
        public void OneCall_StartsOneOffer_TheNextCallTheNext()
        {
            using (new ShopWorld())
            {
                var manager = OfferManager();
                Shop.Get<ExperienceModule>().AddExp(100);
                Shop.Get<StatisticModule>().StoreTempStats(TemporaryStats.IsDeadLastTime, "1");
                var offers = Shop.Get<SpecialOfferModule>();

                // With both conditions met, the first call starts only the starter pack and the
                // second starts the death pack.
                manager.SetSpecialOffers();
                Assert.False(offers.IsOfferActive(Death));
                manager.SetSpecialOffers();
                Assert.True(offers.IsOfferActive(Starter) && offers.IsOfferActive(Death));
            }
        }

        [Fact]
        public void TheOffersBadge_CountsDown_OpensTheOffer_AndGoesWhenTheTimeIsUp()
        {
            using (new ShopWorld())
            {
                var offers = OfferOnShow(Starter);
                // One hour and one millisecond gone leaves 22:59:59 on the badge.
                offers.GetTimerObject(Starter).StartTime -= Hour + 1;
                var badge = Object.Instantiate(Resources.Load<GameObject>("UI/Shop/SpecialOfferItemHUD"), global::SimpleUI.SimpleUI.Instance.GetCanvas().transform)
                    .GetComponent<SpecialOfferItemHUD>();
                // The badge is built by hand from its prefab and started with an empty callback.
                badge.StartOnHUDOffer(Starter, () => { });
                World.Frames(1);

                Assert.Equal("-70%", Shop.Text(badge, "Discount"));
                Assert.Equal("22:59:59", Shop.Text(badge, "Timer"));
                // The empty path taps the badge's own root button, which opens the popup.
                Shop.Click(badge, "");
                Assert.True(global::SimpleUI.SimpleUI.Instance.Get<SpecialOfferUI>().gameObject.activeSelf);

                offers.GetTimerObject(Starter).StartTime -= 23 * Hour;
                // Another 23 hours uses up the 24-hour show time; within two frames the offer ends
                // and the badge is destroyed, which Unity's overloaded == reports as null.
                World.Frames(2);
                Assert.False(offers.IsOfferActive(Starter));
                Assert.True(badge == null);
            }
        }

        [Fact]
        public void TheOfferPopup_ShowsThePack_AndMailsIt_OnceTheStoreReportsItPaid()
        {
            using (new ShopWorld())
            {
                var log = Shop.Log();
                var offers = OfferOnShow(Starter);
                var popup = global::SimpleUI.SimpleUI.Instance.GetOrCreate<SpecialOfferUI>();
                // Showing the popup records one OfferShow statistic and logs an OnOfferShow
                // analytics line.
                popup.Show(Starter);

                Assert.Equal("Starter pack", Shop.Text(popup, "Panel/Name"));
                Assert.Equal("-70%", Shop.Text(popup, "Panel/Discount"));
                var items = Shop.Cards(Shop.Find(popup, "Panel/Items/Content")).Where(item => item.gameObject.activeSelf);
                // Only active item slots are read; the counts are the starter pack's six items,
                // with the 100 coins last.
                Assert.Equal(new[] { "1", "1", "5", "5", "1", "100" }, items.Select(item => Shop.Text(item, "Count")));
                Assert.Equal(1, Shop.Get<StatisticModule>().GetStatisticCount(ActionType.OfferShow, Starter));
                Assert.Contains($"Analytics OnOfferShow ({Starter}, 1)", log);

                Shop.Click(popup, "Panel/Buy");
                // Tapping Buy only asks the store; mail stays empty until StorePays reports the
                // payment.
                Assert.Equal(0, Shop.Mail("bag_leather"));
                Shop.StorePays("com.raft.specialofferbagmedium");
                // Ten frames let the grant land and the popup close.
                World.Frames(10);

                // Five items go to mail and the 100 coins to money (30 + 100 = 130); the offer
                // ends and counts as bought once.
                Assert.Equal(new[] { 1, 1, 1, 5, 5 }, new[] { "bag_leather", "tool_axe_stone", "tool_pickaxe_stone", "food_water", "food_meat_cooked" }.Select(Shop.Mail));
                Assert.Equal(130, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.False(offers.IsOfferActive(Starter));
                Assert.Equal(1, Shop.Get<StatisticModule>().GetStatisticCount(ActionType.ItemBought, Starter));
                Assert.False(popup.gameObject.activeSelf);
            }
        }

        [Fact]
        public void TheProStarterGift_MailsTheStarterPack_OnlyOnce()
        {
            using (new ShopWorld())
            {
                var pro = Shop.Get<ProVersionModule>();

                Assert.True(pro.GetStartGift());
                // The second call returns false and grants nothing more, so every count below
                // stays single.
                Assert.False(pro.GetStartGift());

                Assert.Equal(new[] { 1, 1, 1, 5, 5 }, new[] { "bag_leather", "tool_axe_stone", "tool_pickaxe_stone", "food_water", "food_meat_cooked" }.Select(Shop.Mail));
                Assert.Equal(130, Shop.Get<MoneyModule>().GetMoneyAmount());
            }
        }

        [Fact]
        public void TheFreeGame_GivesNoProGift_WhenItStartsAfterTheTutorial()
        {
            // A plain World is used, so the game boots twice and no ShopWorld store bridge is
            // made.
            using (new World())
            {
                World.Boot();
                Shop.Get<TutorialModule>().SetStep(TutorialStep.Completed);
                // The first run completes the tutorial before quitting, so the second boot starts
                // after it.
                Engine.Quit();

                World.Boot();

                // After that boot the gift is not marked sent and no starter bag reaches mail.
                Assert.False(Shop.StateOf<ProVersionState>(Shop.Get<ProVersionModule>()).StartGiftSended);
                Assert.Equal(0, Shop.Mail("bag_leather"));
            }
        }
    }
}
