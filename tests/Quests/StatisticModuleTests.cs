/*
 * Tests StatisticModule. StoreStatitic adds amounts per action type and item id, using 1 when no
 * amount is given. It reports each new total through onStatsChanged, and the totals survive a save
 * and reload. Temporary stats keep only the latest value per kind. ConfigUtils.CompareByType
 * compares its first number with its second for each compare type and throws for None.
 */
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Xunit;

namespace Tests.Quests
{
    public class StatisticModuleTests
    {
        [Fact]
        public void StoreStatitic_AddsUpPerItem_TellsTheNewTotal_AndIsKeptInTheSave()
        {
            using (new World())
            {
                var logic = UnitySharedLogic.Instance.SharedLogic;
                var stats = logic.Get<StatisticModule>();
                var told = new List<string>();
                stats.onStatsChanged += (type, id, total) => told.Add($"{type} {id} {total}");

                stats.StoreStatitic(ActionType.Harvest, "res_wood", 3);
                // No amount adds 1, so the total goes from 3 to 4.
                stats.StoreStatitic(ActionType.Harvest, "res_wood");
                stats.StoreStatitic(ActionType.Harvest, "res_stone", 2);
                // A null id is its own key. The event prints it as empty text, hence the double
                // space in "Kill  2".
                stats.StoreStatitic(ActionType.Kill, null, 2);

                Assert.Equal(new[] { "Harvest res_wood 3", "Harvest res_wood 4", "Harvest res_stone 2", "Kill  2" }, told);
                // Missing keys read 0. Kill was stored only under null, and res_wood under Craft
                // is a separate key from res_wood under Harvest.
                Assert.Equal(0, stats.GetStatisticCount(ActionType.Kill, "mob_boar"));
                Assert.Equal(0, stats.GetStatisticCount(ActionType.Craft, "res_wood"));

                logic.UpdateSerializedState();
                // The reloaded module keeps the null-id Kill count as well.
                var reloaded = ConcreteSLCreater.CreateNewSharedLogic(logic.SerialisedState).Get<StatisticModule>();
                Assert.Equal(4, reloaded.GetStatisticCount(ActionType.Harvest, "res_wood"));
                Assert.Equal(2, reloaded.GetStatisticCount(ActionType.Harvest, "res_stone"));
                Assert.Equal(2, reloaded.GetStatisticCount(ActionType.Kill, null));
            }
        }

        [Fact]
        public void StoreTempStats_KeepsOnlyTheLastValueOfEachKind()
        {
            using (new World())
            {
                var stats = UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>();
                // Asking before anything is stored returns false and does not throw.
                Assert.False(stats.GetTempStats(TemporaryStats.LastIsland, "HomeLocation"));

                stats.StoreTempStats(TemporaryStats.LastIsland, "HomeLocation");
                stats.StoreTempStats(TemporaryStats.IsDeadLastTime, "1");
                Assert.True(stats.GetTempStats(TemporaryStats.LastIsland, "HomeLocation"));

                // A new LastIsland replaces HomeLocation, while IsDeadLastTime keeps its own
                // value.
                stats.StoreTempStats(TemporaryStats.LastIsland, "ForestIsland");
                Assert.False(stats.GetTempStats(TemporaryStats.LastIsland, "HomeLocation"));
                Assert.True(stats.GetTempStats(TemporaryStats.LastIsland, "ForestIsland"));
                Assert.True(stats.GetTempStats(TemporaryStats.IsDeadLastTime, "1"));
            }
        }

        [Theory]
        [InlineData(ConfigUtils.CompareType.Less, 1, 2, true)]
        [InlineData(ConfigUtils.CompareType.Less, 2, 2, false)]
        [InlineData(ConfigUtils.CompareType.LessEqual, 2, 2, true)]
        [InlineData(ConfigUtils.CompareType.LessEqual, 3, 2, false)]
        [InlineData(ConfigUtils.CompareType.Equal, 2, 2, true)]
        [InlineData(ConfigUtils.CompareType.Equal, 1, 2, false)]
        [InlineData(ConfigUtils.CompareType.Greater, 3, 2, true)]
        [InlineData(ConfigUtils.CompareType.Greater, 2, 2, false)]
        [InlineData(ConfigUtils.CompareType.GreaterEqual, 2, 2, true)]
        [InlineData(ConfigUtils.CompareType.GreaterEqual, 1, 2, false)]
        [InlineData(ConfigUtils.CompareType.NotEqual, 1, 2, true)]
        [InlineData(ConfigUtils.CompareType.NotEqual, 2, 2, false)]
        public void CompareByType_ComparesTheFirstNumberWithTheSecond(ConfigUtils.CompareType how, int a, int b, bool expected)
        {
            // Argument order matters: Less with 1 and 2 is true because the test is a < b.
            Assert.Equal(expected, ConfigUtils.CompareByType(how, a, b));
        }

        [Fact]
        public void CompareByType_RefusesNone()
        {
            // None names no comparison, so CompareByType throws a plain Exception.
            Assert.Throws<System.Exception>(() => ConfigUtils.CompareByType(ConfigUtils.CompareType.None, 1, 1));
        }
    }
}
