/*
 * Fills a quest detail panel: SetQuestInfo shows the panel, sets the icon, localized name and
 * description, then rebuilds the condition and reward lists. Each list is rebuilt by destroying
 * the panel's current children and instantiating one prefab row per entry. A condition's progress
 * is the summed statistic counts for its item ids minus the counter stored when the quest started.
 * DisableInfoPanel only hides the parent panel.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class QuestInfoIU : MonoBehaviour
{
    [SerializeField]
    private Image _questInfoImage;
    [SerializeField]
    private TextMeshProUGUI _questName;
    [SerializeField]
    private TextMeshProUGUI _questDescription;
    [SerializeField]
    private GameObject _conditionObject;
    [SerializeField]
    private Transform _conditionPanel;
    [SerializeField]
    private GameObject _questRewardObj;
    [SerializeField]
    private Transform _questRewardPanel;
    [SerializeField]
    private GameObject _questInfoParentPanel;

    public void SetQuestInfo(QuestModule.Quest quest)
    {
        _questInfoParentPanel.SetActive(true);
        
        _questInfoImage.sprite = GameItem.LoadIcon(quest.QuestIconName);
        _questName.text = GameLocalization.Localize(quest.QuestKeyName);
        _questDescription.text = GameLocalization.Localize(quest.QuestDescriptionKey);

        SetQuestCondition(quest);
        SetQuestReward(quest);
    }

    public void DisableInfoPanel()
    {
        _questInfoParentPanel.SetActive(false);
    }

    private void SetQuestCondition(QuestModule.Quest quest)
    {
        // Destroy is deferred to the end of the frame, so childCount stays constant during this
        // loop and every old row is removed by index.
        for (var i = 0; i < _conditionPanel.transform.childCount; i++)
        {
            Destroy(_conditionPanel.GetChild(i).gameObject);
        }

        foreach (var cond in quest.QuestConditions)
        {
            var condObj = Instantiate(_conditionObject, _conditionPanel.transform, false);
            var counterHave = 0;
            // Progress is summed over every item id of the condition, using the condition's
            // statistic type.
            foreach (string id in cond.Value.ItemIds)
            {
                counterHave += UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StatisticModule>().GetStatisticCount(cond.Value.Type, id);
            }

            var counterLast = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>()
                .GetQuestStartCounters(quest.QuestId, cond.Key);
            // Only progress since the quest began counts: a statistic total of 12 with 8 recorded
            // at start gives 4.
            var restCounter = counterHave - counterLast;

            condObj.GetComponent<QuestConditionUI>().SetCondition(restCounter, cond.Value);
        }
    }

    private void SetQuestReward(QuestModule.Quest quest)
    {
        for (int i = 0; i < _questRewardPanel.transform.childCount; i++)
        {
            Destroy(_questRewardPanel.GetChild(i).gameObject);
        }

        // Experience and money rows are always created and then hidden when their amount is zero,
        // which keeps them ahead of the item rows.
        var expObj = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
        expObj.GetComponent<QuestRewardItem>().SetQuestReward(GameItem.LoadIcon("exp_icon"), quest.QuestRewardExp);
        expObj.SetActive(quest.QuestRewardExp != 0);
        
        var moneyObj = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
        moneyObj.GetComponent<QuestRewardItem>().SetQuestReward(GameItem.LoadIcon("coins_icon"), quest.QuestRewardMoney);
        moneyObj.SetActive(quest.QuestRewardMoney != 0);

        // Each entry maps an item definition key to its reward amount, and the added hint handler
        // is set up with that item's definition.
        foreach (var item in quest.QuestRewardItem)
        {
            var rewardObj = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
            rewardObj.GetComponent<QuestRewardItem>().SetQuestReward(Definitions.Get<GameItem>(item.Key).LoadIcon(),item.Value);
            rewardObj.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(item.Key));
        }
    }
}
