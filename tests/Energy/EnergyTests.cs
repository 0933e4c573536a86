/*
 * Covers the energy spent on trips: spending, the refill of one point every five minutes up to
 * 100, bought and rewarded energy, and the HUD and popup that show and sell it. Time moves only
 * through SyncedClock.Advance, so the refill follows the synced clock. The UI tests load the world
 * map scene, run a few frames and read private fields of EnergyUI and EnergyRecovery.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI.YesNoDialog;
using Tests.Equipment;
using Tests.WorldMap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Windows = SimpleUI.SimpleUI;

namespace Tests.Energy
{
    public class EnergyTests
    {
        /// <summary>
        /// Five minutes in milliseconds, the refill period for one point.
        /// </summary>
        private const long FiveMinutes = 5 * 60 * 1000;

        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static EnergyModule Energy => Logic.Get<EnergyModule>();

        [Fact]
        public void EnergySpentOnATrip_ComesBackOnePointEveryFiveMinutes_UpToTheMaximum()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // From 100, spending 10 succeeds; 91 is more than the 90 left, so that spend is
                // refused and changes nothing, and the statistic counts only the 10.
                Assert.True(Energy.SpendEnergy(10));
                Assert.False(Energy.SpendEnergy(91));
                Assert.Equal(90, Energy.GetCurrentEnergy());
                Assert.Equal(10, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.SpendEnergy, "energy"));

                // Half a second past five minutes one point is back; GetTimeTillNextEnergy is in
                // seconds, so 298 to 300 of the next 300 remain.
                clock.Advance(FiveMinutes + 500);
                Assert.Equal(91, Energy.GetCurrentEnergy());
                Assert.InRange(Energy.GetTimeTillNextEnergy(), 298, 300);

                // Twelve more periods would give 103, but energy stops at 100 and the countdown
                // reads 0.
                clock.Advance(12 * FiveMinutes);
                Assert.Equal(100, Energy.GetCurrentEnergy());
                Assert.Equal(0, Energy.GetTimeTillNextEnergy());
            }
        }

        [Fact]
        public void TheRefillClock_StartsWhenEnergyLeavesTheMaximum_NotOnEverySpending()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                // Trace: the spend at 0 leaves 90 and starts the refill; the second spend at 4 min
                // leaves 80 without restarting it, so at 5 min 0.5 s one point is back (81); the
                // other 19 points take 19 × 300 s, less the half second already passed.
                Energy.SpendEnergy(10);
                clock.Advance(FiveMinutes - 60_000);
                Energy.SpendEnergy(10);
                clock.Advance(60_500);

                Assert.Equal(81, Energy.GetCurrentEnergy());
                Assert.InRange(Energy.GetTimeToRefreshAllEnergy(), 19 * 300 - 2, 19 * 300);
            }
        }

        [Fact]
        public void BoughtOrRewardedEnergy_StopsAtTheMaximum_AndWithoutAnAdNetworkNoAdRewardIsOffered()
        {
            using (new World())
            using (new SyncedClock())
            {
                // 50 + 80 would be 130, which is capped at 100; later 50 + 15 + 15 gives 80.
                Energy.SpendEnergy(50);
                Energy.BuyEnergy(80);
                Assert.Equal(100, Energy.GetCurrentEnergy());

                Energy.SpendEnergy(50);
                Energy.AddEnergyReward(15);
                Energy.AddEnergyReward(15);
                Assert.Equal(80, Energy.GetCurrentEnergy());
                // No ad network is set up here, so no ad reward is offered.
                Assert.False(Energy.CanGetBuyEnergyReward());
            }
        }

        [Fact]
        public void EnergyUI_ShowsTheCountTheBarAndTheTimeToTheNextPoint()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                Energy.SpendEnergy(10);
                // Energy is spent before the scene loads; a minute later the next point is 4:00 or
                // 3:59 away, and after four frames the counter shows 90/100 and the bar 0.9.
                var ui = WorldMapScene.Load().GetComponentInChildren<EnergyUI>();
                clock.Advance(60_000);

                World.Frames(4);

                Assert.Equal("90/100", Fields.Get<TextMeshProUGUI>(ui, "_counter").text);
                Assert.Equal(0.9f, Fields.Get<Image>(ui, "_fillImage").fillAmount, 4);
                var timeLeft = Fields.Get<TextMeshProUGUI>(ui, "_timeLeft");
                Assert.Matches("^0(4:00|3:59)$", timeLeft.text);
                Assert.True(timeLeft.enabled);
            }
        }

        /// <summary>The world map's refill popup.</summary>
        private static EnergyRecovery EnergyRecovery()
        {
            // Passing true finds the popup even while it is inactive.
            return WorldMapScene.Load().GetComponentInChildren<EnergyRecovery>(true);
        }

        [Fact]
        public void EnergyRecoveryBuyButton_RefillsTheEnergyFor25Coins()
        {
            using (new World())
            using (new SyncedClock())
            {
                var money = Logic.Get<MoneyModule>();
                Energy.SpendEnergy(50);
                var popUp = EnergyRecovery();
                var buy = Fields.Get<Button>(popUp, "_buyButton");

                popUp.Show();
                // No ad can be watched, so the ad option stays hidden.
                Assert.False(Fields.Get<GameObject>(popUp, "_watchAdObject").activeSelf);
                World.Frames(8);
                // The refill costs 25 coins: energy goes back to 100 and 5 coins remain.
                Controls.Hud.Tap(buy.gameObject);

                Assert.Equal(100, Energy.GetCurrentEnergy());
                Assert.Equal(5, money.GetMoneyAmount());

                // With only 5 coins left, a second tap refills nothing and takes nothing.
                Energy.SpendEnergy(50);
                popUp.Show();
                World.Frames(8);
                Controls.Hud.Tap(buy.gameObject);
                Assert.Equal(50, Energy.GetCurrentEnergy());
                Assert.Equal(5, money.GetMoneyAmount());
            }
        }

        [Fact]
        public void EnergyRecoveryAdButton_WithNoAdToWatch_SaysSoAndGivesNothing()
        {
            using (new World())
            using (new SyncedClock())
            {
                Energy.SpendEnergy(50);
                var popUp = EnergyRecovery();
                popUp.Show();

                // With no ad available, the button opens a YesNoDialog and gives no energy.
                Fields.Get<Button>(popUp, "_watchAdButton").onClick.Invoke();

                Assert.True(Windows.Instance.Get<YesNoDialog>().gameObject.activeSelf);
                Assert.Equal(50, Energy.GetCurrentEnergy());
            }
        }
    }
}
