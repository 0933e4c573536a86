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
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using P = ConcreteSharedLogic.Modules.QuestModule.QuestParameterType;

namespace Tests.Quests
{
    public class QuestViewsTests
    {
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>The quest part of the HUD: the tracked quest panel and the quest button with its badge.</summary>
        private static GameObject BuildHud(bool takeRewardOnTap = false)
        {
            return Scene.Build(@"{ ""name"": ""HUD"", ""rect"": true, ""components"": [ { ""type"": ""UnityEngine.Canvas"" } ], ""children"": [
  { ""name"": ""Quest"", ""rect"": true, ""components"": [ { ""type"": ""HUDQuestManager"", ""fields"": {
      ""_popUpSettings"": { ""PanelToMove"": { ""ref"": ""Quest/Panel"" }, ""ShowPos"": [0, 0], ""HidePos"": [-400, 0] },
      ""_openCloseButton"": { ""ref"": ""Quest/Toggle"" }, ""QuestPanel"": { ""ref"": ""Quest/Panel"" },
      ""_openCloseImage"": { ""ref"": ""Quest/Toggle/Arrow"" }, ""_questName"": { ""ref"": ""Quest/Panel/Conditions/Name"" },
      ""_takeRewardQuestName"": { ""ref"": ""Quest/Panel/Completed/Name"" }, ""_conditionPanel"": { ""ref"": ""Quest/Panel/Conditions"" },
      ""_conditionObject"": { ""ref"": ""Quest/Templates/Condition"" }, ""_questConditionParent"": { ""ref"": ""Quest/Panel/Conditions"" },
      ""_questCompletedParent"": { ""ref"": ""Quest/Panel/Completed"" }, ""_startButtonSize"": [60, 100], ""_maxButtonSize"": [60, 300] } } ],
    ""children"": [
      { ""name"": ""Panel"", ""rect"": true, ""children"": [
        { ""name"": ""Conditions"", ""rect"": true, ""children"": [ { ""name"": ""Name"", ""rect"": true, ""components"": [ { ""type"": ""TMPro.TextMeshProUGUI"" } ] } ] },
        { ""name"": ""Completed"", ""rect"": true, ""children"": [ { ""name"": ""Name"", ""rect"": true, ""components"": [ { ""type"": ""TMPro.TextMeshProUGUI"" } ] } ] } ] },
      { ""name"": ""Toggle"", ""rect"": true, ""components"": [ { ""type"": ""UnityEngine.UI.Image"" }, { ""type"": ""UnityEngine.UI.Button"" } ],
        ""children"": [ { ""name"": ""Arrow"", ""rect"": true, ""components"": [ { ""type"": ""UnityEngine.UI.Image"" } ] } ] },
      { ""name"": ""Templates"", ""rect"": true, ""active"": false, ""children"": [
        { ""name"": ""Condition"", ""rect"": true, ""components"": [ { ""type"": ""QuestConditionHUD"", ""fields"": {
            ""_condText"": { ""ref"": ""Quest/Templates/Condition/Text"" }, ""_counterText"": { ""ref"": ""Quest/Templates/Condition/Counter"" },
            ""_crossImage"": { ""ref"": ""Quest/Templates/Condition/Cross"" } } } ],
          ""children"": [ { ""name"": ""Text"", ""rect"": true, ""components"": [ { ""type"": ""TMPro.TextMeshProUGUI"" } ] },
            { ""name"": ""Counter"", ""rect"": true, ""components"": [ { ""type"": ""TMPro.TextMeshProUGUI"" } ] },
            { ""name"": ""Cross"", ""rect"": true, ""components"": [ { ""type"": ""UnityEngine.UI.Image"" } ] } ] } ] } ] },
  { ""name"": ""QuestButton"", ""rect"": true, ""components"": [ { ""type"": ""UnityEngine.UI.Image"" }, { ""type"": ""UnityEngine.UI.Button"" },
      { ""type"": ""SimpleUI.QuestButton"", ""fields"": { ""_takeRewardOnTap"": " + (takeRewardOnTap ? "true" : "false") + @",
        ""_countOfNotif"": { ""ref"": ""QuestButton/Badge/Count"" }, ""_notifyGameObject"": { ""ref"": ""QuestButton/Badge"" },
        ""_button"": { ""ref"": ""QuestButton"" } } } ],
    ""children"": [ { ""name"": ""Badge"", ""rect"": true, ""children"": [
      { ""name"": ""Count"", ""rect"": true, ""components"": [ { ""type"": ""TMPro.TextMeshProUGUI"" } ] } ] } ] } ] }");
        }

        private static GameObject OpenQuestLog(GameObject hud)
        {
            World.Frames(1);
            Click(hud, "QuestButton");
            World.Frames(2);
            return global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>().gameObject;
        }

        [Fact]
        public void QuestButton_CountsTheUnseenActiveQuests_AndOpensTheQuestLog()
        {
            using (new World())
            {
                var hud = BuildHud();
                World.Frames(2);
                Assert.Equal("1", Text(hud, "QuestButton/Badge/Count"));
                Assert.True(Find(hud, "QuestButton/Badge").gameObject.activeSelf);

                var log = OpenQuestLog(hud);
                World.Frames(31);

                Assert.True(log.activeInHierarchy);
                Assert.True(Logic.Get<QuestModule>().GetQuestState(P.IsSeen, "start_quest"));
                Assert.Equal("0", Text(hud, "QuestButton/Badge/Count"));
                Assert.False(Find(hud, "QuestButton/Badge").gameObject.activeSelf);
            }
        }

        [Fact]
        public void QuestButton_WithTakeRewardOnTap_CollectsTheTrackedQuestOnceItIsDone()
        {
            using (new World())
            {
                var hud = BuildHud(true);
                var quests = Logic.Get<QuestModule>();
                quests.GetActiveQuests();
                quests.SetQuestState(P.IsTracked, "start_quest", true);
                QuestModuleTests.FinishStartQuest();
                World.Frames(2);

                Click(hud, "QuestButton");

                Assert.True(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
                Assert.Null(global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>());

                Click(hud, "QuestButton");
                Assert.NotNull(global::SimpleUI.SimpleUI.Instance.Get<QuestManagerUI>());
            }
        }

        [Fact]
        public void QuestLog_ListsTheActiveQuests_AndShowsTheChosenOnesConditionsAndRewards()
        {
            using (new World())
            {
                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_floor_1");
                var log = OpenQuestLog(BuildHud());

                var items = Find(log, "Panel/List");
                Assert.Equal(1, items.childCount);
                Assert.True(Find(items.GetChild(0).gameObject, "Highlight").GetComponent<Image>().enabled);
                Assert.Equal(GameLocalization.Localize("start_quest_key"), Text(log, "Panel/Info/Content/Name"));
                var conditions = Find(log, "Panel/Info/Content/Conditions");
                Assert.Equal(new[] { "<color=#FF0000>0<color=#E2DBC8>/10", "<color=#FFFFFF>1<color=#E2DBC8>/1" },
                    Enumerable.Range(0, 2).Select(i => Text(conditions.GetChild(i).gameObject, "Counter")));
                var rewards = Find(log, "Panel/Info/Content/Rewards");
                Assert.Equal(new[] { "50", "20", "2" }, Enumerable.Range(0, 3).Select(i => Text(rewards.GetChild(i).gameObject, "Count")));
                Assert.False(Find(log, "Panel/Collect").gameObject.activeSelf);
            }
        }

        [Fact]
        public void QuestLog_TracksTheChosenQuest_AndCollectsItsRewardOnceDone()
        {
            using (new World())
            {
                var hud = BuildHud();
                var quests = Logic.Get<QuestModule>();
                var log = OpenQuestLog(hud);
                var tracked = Find(Find(log, "Panel/List").GetChild(0).gameObject, "Tracked").GetComponent<Image>();
                Assert.True(tracked.enabled);
                Assert.Equal(GameLocalization.Localize("stop_track_quest"), Text(log, "Panel/Track/Text"));

                Click(log, "Panel/Track");
                Assert.Null(quests.GetTrackedQuest());
                Assert.False(tracked.enabled);
                Assert.Equal(GameLocalization.Localize("track_quest"), Text(log, "Panel/Track/Text"));

                Click(log, "Panel/Track");
                Assert.Equal("start_quest", quests.GetTrackedQuest().QuestId);

                QuestModuleTests.FinishStartQuest();
                log.SetActive(false);
                log = OpenQuestLog(hud);
                Assert.True(Find(log, "Panel/Collect").gameObject.activeSelf);
                Assert.False(Find(log, "Panel/Track").gameObject.activeSelf);

                Click(log, "Panel/Collect");
                World.Frames(1);

                Assert.True(quests.GetQuestState(P.IsRewardTaken, "start_quest"));
                Assert.Equal(2, Logic.Get<PlayerInventoryModule>().Count("food_water"));
                Assert.Equal("quest_craft_pickaxe", quests.GetTrackedQuest().QuestId);
                Assert.Equal(1, Find(log, "Panel/List").childCount);
            }
        }

        [Fact]
        public void HudQuest_TakesANewQuest_AndCountsItsConditionsAsTheyProgress()
        {
            using (new World())
            {
                var hud = BuildHud();
                World.Frames(2);

                Assert.Equal("start_quest", Logic.Get<QuestModule>().GetTrackedQuest().QuestId);
                Assert.True(Find(hud, "Quest/Panel").gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("start_quest_key"), Text(hud, "Quest/Panel/Conditions/Name"));
                var conditions = Find(hud, "Quest/Panel/Conditions");
                Assert.Equal("0/10", Text(conditions.GetChild(1).gameObject, "Counter"));

                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Harvest, "res_wood", 12);

                Assert.Equal("0/1", Text(conditions.GetChild(1).gameObject, "Counter"));
                Assert.Equal("10/10", Text(conditions.GetChild(2).gameObject, "Counter"));
                Assert.True(Find(conditions.GetChild(2).gameObject, "Cross").GetComponent<Image>().enabled);

                Logic.Get<StatisticModule>().StoreStatitic(ActionType.Build, "build_floor_1");

                Assert.True(Find(hud, "Quest/Panel/Completed").gameObject.activeSelf);
                Assert.False(conditions.gameObject.activeSelf);
            }
        }

        [Fact]
        public void ConditionHint_ShowsTheConditionsHelpAboveACopyOfIt_AndASecondPressHidesIt()
        {
            using (new World())
            {
                var log = OpenQuestLog(BuildHud());
                var condition = Find(log, "Panel/Info/Content/Conditions").GetChild(0).gameObject;
                var tip = Find(condition, "Tip").GetComponent<global::SimpleUI.HintShower.QuestHintTouchHandler>();

                tip.OnPointerDown(new PointerEventData(EventSystem.current));

                var hint = global::SimpleUI.SimpleUI.Instance.Get<QuestHintPanelUI>();
                Assert.True(hint.gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("quest_cond_harvest_wood_help"), Text(hint.gameObject, "Text"));
                Assert.NotNull(hint.GetComponentsInChildren<QuestConditionUI>(true).SingleOrDefault());

                tip.OnPointerDown(new PointerEventData(EventSystem.current));
                Assert.False(hint.gameObject.activeSelf);
            }
        }
    }
}
