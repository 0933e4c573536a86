/*
 * Tests QuestModule against the quest set created with a new save: four quests, start_quest with a
 * harvest and a build condition, and quest_first_voyage with a GreaterEqual requirement that 100
 * XP meets. GetActiveQuests takes every quest whose requirements hold, and conditions are counted
 * from StatisticModule totals, relative to start counters only for quests that count from their
 * start. CheckQuestCompleted marks a quest done, and CollectReward grants items, XP and coins,
 * mailing items that don't fit, then opens the next quest. Flags set through SetQuestState survive
 * a save and reload, and onParameterQuestUpdated reports changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.Extensions;
using Tests.WorldMap;
using Xunit;
using P = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

namespace Tests.Quests
{
    public class QuestModuleTests
    {
        /// <summary>
        /// Read on every use rather than cached, so each test gets the core of the World it has
        /// open.
        /// </summary>
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        private static string[] Active(QuestModule quests)
        {
            // Keeps GetActiveQuests' order, which matters because the asserts compare whole
            // arrays.
            return quests.GetActiveQuests().Select(q => q.QuestId).ToArray();
        }

        /// <summary>Does what start_quest asks: 10 wood harvested and a floor built.</summary>
        internal static void FinishStartQuest()
        {
            // Storing the totals alone does not complete the quest; CheckQuestCompleted must still
            // be called. It is internal because QuestViewsTests reuses it.
            var stats = Logic.Get<StatisticModule>();
            stats.StoreStatitic(ActionType.Harvest, "res_wood", 10);
            stats.StoreStatitic(ActionType.Build, "build_floor_1");
        }

        [Fact]
        public void ANewSave_HoldsEveryConfiguredQuest_AndAReloadKeepsTheirFlags()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                // The container already holds all 4 quests before any quest has been taken.
                Assert.Equal(4, Scene.State<QuestContainer>(quests).AllQuests.Count);
                Assert.Equal(new[] { "harvest", "build" },
                    quests.GetQuestByID("start_quest").QuestConditions.Values.Select(c => c.ActionString));
                Assert.Equal(ConfigUtils.CompareType.GreaterEqual, quests.GetQuestByID("quest_first_voyage").Requires[0].CompareType);

                // Only quest_hunter's IsSeen is set, so after the reload it must be true while
                // start_quest's stays false, showing that flags are kept per quest.
                quests.SetQuestState(P.IsSeen, "quest_hunter", true);
                Logic.UpdateSerializedState();
                var reloaded = ConcreteSLCreater.CreateNewSharedLogic(Logic.SerialisedState).Get<QuestModule>();

                Assert.Equal(4, Scene.State<QuestContainer>(reloaded).AllQuests.Count);
                Assert.True(reloaded.GetQuestState(P.IsSeen, "quest_hunter"));
                Assert.False(reloaded.GetQuestState(P.IsSeen, "start_quest"));
            }
        }

        [Fact]
        public void Loading_ResetsAStartCounterAboveTheStatistics()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, "res_wood", 4);
                // Takes start_quest, creating its start counters.
                quests.GetActiveQuests();
                // Container entries carry the hashed id, hence ComputeHash. The wood counter is
                // forced to 9, above the 4 wood recorded. On load it comes back as 4, the
                // statistic total, while the untouched build counter stays 0.
                Scene.State<QuestContainer>(quests).AllQuests.First(q => q.QuestId == "start_quest".ComputeHash()).StartCounters[0] = 9;

                Logic.UpdateSerializedState();
                var reloaded = ConcreteSLCreater.CreateNewSharedLogic(Logic.SerialisedState).Get<QuestModule>();

                Assert.Equal(4, reloaded.GetQuestStartCounters("start_quest", 0));
                Assert.Equal(0, reloaded.GetQuestStartCounters("start_quest", 1));
            }
        }

        [Fact]
        public void GetActiveQuests_TakesEveryQuestWhoseRequirementsHold()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                var taken = new List<string>();
                // Each notification is recorded as "type id value" text, so order and content are
                // compared in one assert.
                quests.onParameterQuestUpdated += (type, id, value) => taken.Add($"{type} {id} {value}");

                // With no XP only start_quest qualifies. After 100 XP, the next GetActiveQuests
                // call inside Active also takes quest_first_voyage, with exactly one IsTaken event
                // per quest.
                Assert.Equal(new[] { "start_quest" }, Active(quests));
                Assert.True(quests.GetQuestState(P.IsTaken, "start_quest"));
                Assert.False(quests.GetQuestState(P.IsTaken, "quest_first_voyage"));

                Logic.Get<ExperienceModule>().AddExp(100);

                Assert.Equal(new[] { "start_quest", "quest_first_voyage" }, Active(quests));
                Assert.Equal(new[] { "IsTaken start_quest True", "IsTaken quest_first_voyage True" }, taken);
            }
        }

        [Fact]
        public void TakingAQuest_CountsFromNowOnlyWhenItSaysFromStart()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                var stats = Logic.Get<StatisticModule>();
                stats.StoreStatitic(ActionType.Harvest, "res_wood", 5);
                stats.StoreStatitic(ActionType.Travel, "ForestIsland", 2);
                stats.StoreStatitic(ActionType.Travel, "RockIsland", 1);
                // The statistics are stored before either quest is taken: 5 wood, and 3 travels
                // over two islands.
                Logic.Get<ExperienceModule>().AddExp(100);

                quests.GetActiveQuests();

                // start_quest does not count from its start, so its counter stays 0 despite the 5
                // wood. quest_first_voyage does, so it records 2 + 1 = 3 travels over both
                // islands. One further travel then completes it.
                Assert.Equal(0, quests.GetQuestStartCounters("start_quest", 0));
                Assert.Equal(3, quests.GetQuestStartCounters("quest_first_voyage", 0));
                Assert.False(quests.CheckQuestCompleted(quests.GetQuestByID("quest_first_voyage")));
                stats.StoreStatitic(ActionType.Travel, "RockIsland", 1);
                Assert.True(quests.CheckQuestCompleted(quests.GetQuestByID("quest_first_voyage")));
            }
        }

        [Fact]
        public void CheckQuestCompleted_NeedsEveryCondition_ThenMarksTheQuestCompleted()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                // Single relies on start_quest being the only active quest for a new player.
                var quest = quests.GetActiveQuests().Single();
                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, "res_wood", 12);

                // 12 wood meets the harvest condition but not the build one, so the quest stays
                // incomplete and no flag is set.
                Assert.False(quests.CheckQuestCompleted(quest));
                Assert.False(quests.GetQuestState(P.IsCompleted, "start_quest"));

                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_floor_1");

                Assert.True(quests.CheckQuestCompleted(quest));
                Assert.True(quests.GetQuestState(P.IsCompleted, "start_quest"));
                // Completion does not take the reward; that needs CollectReward.
                Assert.False(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
            }
        }

        [Fact]
        public void CollectReward_GivesItemsXpAndCoins_AndOpensTheNextQuest()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                quests.GetActiveQuests();
                // Tracked beforehand, so the later null from GetTrackedQuest shows that collecting
                // clears tracking.
                quests.SetQuestState(P.IsTracked, "start_quest", true);
                FinishStartQuest();
                quests.CheckQuestCompleted(quests.GetQuestByID("start_quest"));
                // Read just before collecting, so the +20 below is the reward alone.
                var money = Logic.Get<MoneyModule>().GetMoneyAmount();

                quests.CollectReward("start_quest");

                Assert.Equal(2, Logic.Get<PlayerInventoryModule>().Count("food_water"));
                Assert.Equal(50f, Logic.Get<ExperienceModule>().GetXP());
                Assert.Equal(money + 20, Logic.Get<MoneyModule>().GetMoneyAmount());
                Assert.True(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
                Assert.Null(quests.GetTrackedQuest());
                // The collected quest leaves the active list, and quest_craft_pickaxe, opened by
                // it, is the only active quest.
                Assert.Equal(new[] { "quest_craft_pickaxe" }, Active(quests));
            }
        }

        [Fact]
        public void CollectReward_MailsWhatTheInventoryCannotHold_AndGivesNothingForAnUnfinishedQuest()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                quests.GetActiveQuests();
                // Going by the asserts below, 200 stones leave no inventory room for the
                // food_water reward.
                Logic.Get<PlayerInventoryModule>().Add("res_stone", 200);
                var money = Logic.Get<MoneyModule>().GetMoneyAmount();

                // Collecting before completion changes neither the money nor the IsRewardTaken
                // flag.
                quests.CollectReward("start_quest");
                Assert.Equal(money, Logic.Get<MoneyModule>().GetMoneyAmount());
                Assert.False(quests.GetQuestState(P.IsRewardTaken, "start_quest"));

                FinishStartQuest();
                quests.CheckQuestCompleted(quests.GetQuestByID("start_quest"));
                quests.CollectReward("start_quest");

                // The 2 food_water go to MailStorageModule, while the 20 coins are still paid.
                Assert.Equal(0, Logic.Get<PlayerInventoryModule>().Count("food_water"));
                Assert.Equal(2, Logic.Get<MailStorageModule>().GetItemCountByID("food_water"));
                Assert.Equal(money + 20, Logic.Get<MoneyModule>().GetMoneyAmount());
            }
        }

        [Fact]
        public void SetQuestState_TracksOneQuestAtATime_AndTellsEveryChange()
        {
            using (new World())
            {
                var quests = Logic.Get<QuestModule>();
                var told = new List<string>();
                quests.onParameterQuestUpdated += (type, id, value) => told.Add($"{type} {id} {value}");
                Assert.Null(quests.GetTrackedQuest());

                quests.SetQuestState(P.IsTracked, "start_quest", true);
                // Tracking a second quest untracks the first. Only the two true events are
                // reported, so the implied untracking of start_quest raises none.
                quests.SetQuestState(P.IsTracked, "quest_hunter", true);

                Assert.Equal("quest_hunter", quests.GetTrackedQuest().QuestId);
                Assert.False(quests.GetQuestState(P.IsTracked, "start_quest"));
                Assert.Equal(new[] { "IsTracked start_quest True", "IsTracked quest_hunter True" }, told);
                // An unknown quest id throws rather than being ignored.
                Assert.Throws<InvalidOperationException>(() => quests.SetQuestState(P.IsSeen, "no_such_quest", true));
            }
        }
    }
}
