using System;
using System.Reflection;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SimpleUI.YesNoDialog;
using Tests.Equipment;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Windows = SimpleUI.SimpleUI;

namespace Tests.Energy
{
    public class EnergyTests
    {
        private const long FiveMinutes = 5 * 60 * 1000;

        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static EnergyModule Energy => Logic.Get<EnergyModule>();

        [Fact]
        public void EnergySpentOnATrip_ComesBackOnePointEveryFiveMinutes_UpToTheMaximum()
        {
            using (new World())
            using (var clock = new SyncedClock())
            {
                Assert.True(Energy.SpendEnergy(10));
                Assert.False(Energy.SpendEnergy(91));
                Assert.Equal(90, Energy.GetCurrentEnergy());
                Assert.Equal(10, Logic.Get<StatisticModule>().GetStatisticCount(ActionType.SpendEnergy, "energy"));

                clock.Advance(FiveMinutes + 500);
                Assert.Equal(91, Energy.GetCurrentEnergy());
                Assert.InRange(Energy.GetTimeTillNextEnergy(), 298, 300);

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
                Energy.SpendEnergy(50);
                Energy.BuyEnergy(80);
                Assert.Equal(100, Energy.GetCurrentEnergy());

                Energy.SpendEnergy(50);
                Energy.AddEnergyReward(15);
                Energy.AddEnergyReward(15);
                Assert.Equal(80, Energy.GetCurrentEnergy());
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
                Fields.Component<EnergyManager>("EnergyManager").gameObject.SetActive(true);
                var ui = Fields.Component<EnergyUI>("EnergyUI");
                Fields.Set(ui, "_counter", Fields.Component<TextMeshProUGUI>("Counter", ui.transform));
                Fields.Set(ui, "_timeLeft", Fields.Component<TextMeshProUGUI>("TimeLeft", ui.transform));
                Fields.Set(ui, "_fillImage", Fields.Component<Image>("Fill", ui.transform));
                ui.gameObject.SetActive(true);
                clock.Advance(60_000);

                World.Frames(1);

                Assert.Equal("90/100", Fields.Get<TextMeshProUGUI>(ui, "_counter").text);
                Assert.Equal(0.9f, Fields.Get<Image>(ui, "_fillImage").fillAmount, 4);
                var timeLeft = Fields.Get<TextMeshProUGUI>(ui, "_timeLeft");
                Assert.Matches("^0(4:00|3:59)$", timeLeft.text);
                Assert.True(timeLeft.enabled);
            }
        }

        /// <summary>The refill popup as the world map scene holds it.</summary>
        private static EnergyRecovery BuildEnergyRecovery()
        {
            var popUp = Fields.Component<EnergyRecovery>("EnergyRecovery");
            var settings = Activator.CreateInstance(typeof(PopUp).GetNestedType("PoUpSettings", BindingFlags.NonPublic));
            Fields.Set(settings, "PanelToMove", Fields.Component<RectTransform>("Panel", popUp.transform));
            Fields.Set(popUp, "_popUpSettings", settings);
            foreach (var button in new[] { "_buyButton", "_watchAdButton", "_modalBlockerButton", "_closeButton" })
            {
                Fields.Set(popUp, button, Fields.Component<Button>(button, popUp.transform));
            }

            var watchAd = Fields.Get<Button>(popUp, "_watchAdButton");
            var indicator = Fields.Component<StartTripButtonUI>("Indicator", watchAd.transform);
            Fields.Set(indicator, "_cover", indicator.gameObject.AddComponent<Image>());
            Fields.Set(popUp, "_watchAdButtonActiveIndicator", indicator);
            Fields.Set(popUp, "_watchAdObject", watchAd.gameObject);
            return popUp;
        }

        [Fact]
        public void EnergyRecoveryBuyButton_RefillsTheEnergyFor25Coins()
        {
            using (new World())
            using (new SyncedClock())
            {
                var money = Logic.Get<MoneyModule>();
                Energy.SpendEnergy(50);
                var popUp = BuildEnergyRecovery();
                var buy = Fields.Get<Button>(popUp, "_buyButton");

                popUp.Show();
                Assert.False(Fields.Get<GameObject>(popUp, "_watchAdObject").activeSelf);
                buy.onClick.Invoke();

                Assert.Equal(100, Energy.GetCurrentEnergy());
                Assert.Equal(5, money.GetMoneyAmount());

                Energy.SpendEnergy(50);
                popUp.Show();
                buy.onClick.Invoke();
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
                var popUp = BuildEnergyRecovery();
                popUp.Show();

                Fields.Get<Button>(popUp, "_watchAdButton").onClick.Invoke();

                Assert.True(Windows.Instance.Get<YesNoDialog>().gameObject.activeSelf);
                Assert.Equal(50, Energy.GetCurrentEnergy());
            }
        }
    }
}
