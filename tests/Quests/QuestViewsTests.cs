/*
 * Drives the quest UI in a running World. It covers the HUD's Quest button and its unseen-quest
 * badge, and the quest log opened from it with its list, conditions, rewards, and track and
 * collect buttons. It also covers the tracked quest's HUD panel and the condition hint. Tests
 * click or tap through the Scene helpers and advance frames with World.Frames so the views update.
 * They check both view text and QuestModule flags, reusing QuestModuleTests.FinishStartQuest to
 * finish start_quest.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using TMPro;
using Tests.WorldMap;
using static Tests.WorldMap.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using P = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

namespace Tests.Quests
{
    public class QuestViewsTests
    {
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>The HUD, with its quest button and the tracked quest's panel.</summary>
        private static GameObject Hud()
        {
            return Interactions.GameRig.Hud().gameObject;
        }

        private static GameObject OpenQuestLog(GameObject hud)
        {
            // The frame before the click and the two after it give the HUD, then the opened log,
            // time to update before the log is fetched from SimpleUI.
            World.Frames(1);
            Click(hud, "Quest");
            World.Frames(2);
            return global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>().gameObject;
        }

        [Fact]
        public void QuestButton_CountsTheUnseenActiveQuests_AndOpensTheQuestLog()
        {
            using (new World())
            {
                var hud = Hud();
                World.Frames(2);
                // "1" is start_quest, the only active quest, not yet seen.
                Assert.Equal("1", Text(hud, "Quest/Notif/Count"));
                Assert.True(Find(hud, "Quest/Notif").gameObject.activeSelf);

                var log = OpenQuestLog(hud);
                // After 31 frames with the log open, start_quest is marked seen, and the badge
                // reads "0" and is hidden.
                World.Frames(31);

                Assert.True(log.activeInHierarchy);
                Assert.True(Logic.Get<QuestModule>().GetQuestState(P.IsSeen, "start_quest"));
                Assert.Equal("0", Text(hud, "Quest/Notif/Count"));
                Assert.False(Find(hud, "Quest/Notif").gameObject.activeSelf);
            }
        }

        [Fact]
        public void QuestButton_WithTakeRewardOnTap_CollectsTheTrackedQuestOnceItIsDone()
        {
            using (new World())
            {
                var hud = Hud();
                // Fields.Set writes the private _takeRewardOnTap flag on the HUD's QuestButton.
                Fields.Set(hud.GetComponentInChildren<global::SimpleUI.QuestButton>(), "_takeRewardOnTap", true);
                var quests = Logic.Get<QuestModule>();
                quests.GetActiveQuests();
                quests.SetQuestState(P.IsTracked, "start_quest", true);
                QuestModuleTests.FinishStartQuest();
                World.Frames(2);

                // With the tracked quest finished, this click collects the reward and opens no
                // log. The second click, with nothing left to collect, opens the log.
                Click(hud, "Quest");

                Assert.True(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
                Assert.Null(global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>());

                Click(hud, "Quest");
                Assert.NotNull(global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>());
            }
        }

        [Fact]
        public void QuestLog_ListsTheActiveQuests_AndShowsTheChosenOnesConditionsAndRewards()
        {
            using (new World())
            {
                // One floor is built beforehand, so the build condition shows as met while harvest
                // shows 0/10.
                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_floor_1");
                var log = OpenQuestLog(Hud());

                var items = Find(log, "Panel/List");
                Assert.Equal(1, items.childCount);
                // The only item, start_quest, is highlighted as the chosen quest.
                Assert.True(Find(items.GetChild(0).gameObject, "Highlight").GetComponent<Image>().enabled);
                Assert.Equal(GameLocalization.Localize("start_quest_key"), Text(log, "Panel/Info/Content/Name"));
                var conditions = Find(log, "Panel/Info/Content/Conditions");
                // Each counter is rich text: the current count, colored by whether the condition
                // is met (0 of 10, then 1 of 1), then "/target" in a shared color.
                Assert.Equal(new[] { "<color=#FF0000>0<color=#E2DBC8>/10", "<color=#FFFFFF>1<color=#E2DBC8>/1" },
                    Enumerable.Range(0, 2).Select(i => Text(conditions.GetChild(i).gameObject, "Counter")));
                var rewards = Find(log, "Panel/Info/Content/Rewards");
                // The values match what CollectReward grants: 50 XP, 20 coins and 2 food_water.
                Assert.Equal(new[] { "50", "20", "2" }, Enumerable.Range(0, 3).Select(i => Text(rewards.GetChild(i).gameObject, "Count")));
                // Collect stays hidden while the quest is incomplete.
                Assert.False(Find(log, "Panel/Collect").gameObject.activeSelf);
            }
        }

        [Fact]
        public void QuestLog_TracksTheChosenQuest_CollectsItsRewardOnceDone_AndExits()
        {
            using (new World())
            {
                var hud = Hud();
                var quests = Logic.Get<QuestModule>();
                var log = OpenQuestLog(hud);
                var tracked = Find(Find(log, "Panel/List").GetChild(0).gameObject, "Tracked").GetComponent<Image>();
                // start_quest is already tracked when the log opens, so the Track button offers to
                // stop tracking.
                Assert.True(tracked.enabled);
                Assert.Equal(GameLocalization.Localize("stop_track_quest"), Text(log, "Panel/Track/Text"));

                Tap(log, "Panel/Track");
                Assert.Null(quests.GetTrackedQuest());
                Assert.False(tracked.enabled);
                Assert.Equal(GameLocalization.Localize("track_quest"), Text(log, "Panel/Track/Text"));

                Tap(log, "Panel/Track");
                Assert.Equal("start_quest", quests.GetTrackedQuest().QuestId);

                QuestModuleTests.FinishStartQuest();
                // The log is hidden and reopened so it rebuilds with the finished quest, which
                // swaps Track for Collect.
                log.SetActive(false);
                log = OpenQuestLog(hud);
                Assert.True(Find(log, "Panel/Collect").gameObject.activeSelf);
                Assert.False(Find(log, "Panel/Track").gameObject.activeSelf);

                Tap(log, "Panel/Collect");

                Assert.True(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
                Assert.Equal(2, Logic.Get<PlayerInventoryModule>().Count("food_water"));
                // After collecting, tracking moves to quest_craft_pickaxe, which replaces
                // start_quest in the list.
                Assert.Equal("quest_craft_pickaxe", quests.GetTrackedQuest().QuestId);
                Assert.Equal(1, Find(log, "Panel/List").childCount);

                Tap(log, "Panel/Exit");
                Assert.False(log.activeSelf);
            }
        }

        [Fact]
        public void HudQuest_TakesANewQuest_AndCountsItsConditionsAsTheyProgress()
        {
            using (new World())
            {
                var hud = Hud();
                World.Frames(2);

                // Without any direct GetActiveQuests call, two frames of the HUD are enough for
                // start_quest to be taken and tracked.
                Assert.Equal("start_quest", Logic.Get<QuestModule>().GetTrackedQuest().QuestId);
                Assert.True(Find(hud, "QuestPanel/Panel").gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("start_quest_key"), Text(hud, "QuestPanel/Panel/Conditions/Name"));
                var conditions = Find(hud, "QuestPanel/Panel/Conditions");
                // Before any progress, child 1 shows the harvest target 0/10.
                Assert.Equal("0/10", Text(conditions.GetChild(1).gameObject, "Counter"));

                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, "res_wood", 12);

                // After 12 wood the rows change: child 1 now shows the open build condition at
                // 0/1, and child 2 shows harvest capped at 10/10 with its cross on. A met
                // condition thus moves below the open one.
                Assert.Equal("0/1", Text(conditions.GetChild(1).gameObject, "Counter"));
                Assert.Equal("10/10", Text(conditions.GetChild(2).gameObject, "Counter"));
                Assert.True(Find(conditions.GetChild(2).gameObject, "Cross").GetComponent<Image>().enabled);

                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_floor_1");

                // Once both conditions hold, the panel shows Completed and hides the condition
                // list.
                Assert.True(Find(hud, "QuestPanel/Panel/Completed").gameObject.activeSelf);
                Assert.False(conditions.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ConditionHint_ShowsTheConditionsHelpAboveACopyOfIt_AndASecondTapHidesIt()
        {
            using (new World())
            {
                var log = OpenQuestLog(Hud());
                var condition = Find(log, "Panel/Info/Content/Conditions").GetChild(0).gameObject;
                var tip = Find(condition, "Tip").GetComponent<global::SimpleUI.HintShower.QuestHintTouchHandler>();

                Controls.Hud.Tap(tip.gameObject);

                var hint = global::SimpleUI.SimpleUI.Instance.Get<QuestHintPanelUI>();
                Assert.True(hint.gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("quest_cond_harvest_wood_help"), Text(hint.gameObject, "Text"));
                // Counting inactive children too, the hint holds exactly one QuestConditionUI, the
                // copy of the tapped condition.
                Assert.NotNull(hint.GetComponentsInChildren<QuestConditionUI>(true).SingleOrDefault());

                // Tapping the same tip again hides the hint.
                Controls.Hud.Tap(tip.gameObject);
                Assert.False(hint.gameObject.activeSelf);
            }
        }
    }
}
