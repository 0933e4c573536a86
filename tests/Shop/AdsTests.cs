/*
 * Tests AdsManager's rewarded ads inside a ShopWorld, whose player starts with 30 coins. With no
 * ad network, no ad is ready and nothing is granted. When the network's result is fed in through
 * OnAdsResult, a watched ad pays out by reward kind and a skipped one pays nothing.
 */
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Tests.Shop
{
    public class AdsTests
    {
        [Fact]
        public void WithoutAnAdNetwork_NoAdIsReady_AndAskingForOneGrantsNothing()
        {
            using (new ShopWorld())
            {
                var ads = AdsManager.Instance;
                var after = 0;

                Assert.False(ads.RewardedVideoReady());
                ads.ShowRewardedAd(AdsManager.VideoReward.Coin, "coins", () => after++);
                // Two frames give any deferred work time to run, yet neither coins nor the
                // callback arrive.
                World.Frames(2);

                Assert.Equal(30, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(0, after);
            }
        }

        /// <summary>
        /// Coin grants 5 coins and Energy 15 energy, neither calling back. Shop grants nothing
        /// itself and only runs the callback. A skipped ad grants nothing and runs no callback.
        /// </summary>
        [Theory]
        [InlineData(AdsManager.VideoReward.Coin, true, 5, 0, 0)]
        [InlineData(AdsManager.VideoReward.Coin, false, 0, 0, 0)]
        [InlineData(AdsManager.VideoReward.Energy, true, 0, 15, 0)]
        [InlineData(AdsManager.VideoReward.Shop, true, 0, 0, 1)]
        [InlineData(AdsManager.VideoReward.Shop, false, 0, 0, 0)]
        public void TheAdNetworksResult_GrantsTheRewardOfAWatchedAd_AndNothingForASkippedOne(
            AdsManager.VideoReward reward, bool watched, int coins, int energy, int callbacks)
        {
            using (new ShopWorld())
            {
                var energyModule = Shop.Get<EnergyModule>();
                energyModule.SpendEnergy(30);
                // Energy is lowered first and then read, so the check counts only the reward's
                // change.
                var energyBefore = energyModule.GetCurrentEnergy();
                var after = 0;

                AdsManager.Instance.ShowRewardedAd(reward, "test", () => after++);
                // Delivers the network's result directly, as if the ad had finished.
                AdsManager.Instance.OnAdsResult(watched);

                Assert.Equal(30 + coins, Shop.Get<MoneyModule>().GetMoneyAmount());
                Assert.Equal(energyBefore + energy, energyModule.GetCurrentEnergy());
                Assert.Equal(callbacks, after);
            }
        }
    }
}
