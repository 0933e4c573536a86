/*
 * Shows the player's active quests as a list, with a detail panel for the chosen quest and Track
 * and Collect Reward buttons. Start fetches the shared QuestModule and calls Configure. Configure
 * rebuilds the list and picks the tracked quest, or else the first one, through ChooseQuest.
 * ChooseQuest marks that quest seen, moves the highlight and rebinds both buttons through
 * UpdateButtons. Quest flags are read from and written to the module, while the dictionary maps
 * each quest to its list item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestManagerUI : MonoBehaviour
{
    [SerializeField] private Transform _questListPanel;
    [SerializeField] private GameObject _noQuestPanel;
    [SerializeField] private GameObject _questListObject;
    /// <summary>
    /// Configure replaces this on every call, with keys taken from the module's active quests. Its
    /// enumeration order decides which quest First() returns as the fallback choice.
    /// </summary>
    [SerializeField] private Dictionary<QuestModule.Quest, QuestItem> _allQuestsList;
    [SerializeField] private QuestInfoIU _questInfo;
    [SerializeField] private Button _trackButton;
    [SerializeField] private TextMeshProUGUI _trackButtonText;
    [SerializeField] private Button _collectRewardButton;
    [SerializeField] private Button _exitButton;
    private QuestModule _questModule;
    private QuestModule.Quest _currentQuest;

    bool _initialized = false;

    private void OnEnable()
    {
        // Unity calls OnEnable before Start on the first activation, when _questModule is still
        // null and _initialized false. So only later re-activations rebuild the list here.
        if (!_initialized)
        {
            return;            
        }
        else
        {
            Configure();          
        }
    }

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();
        _exitButton.onClick.RemoveAllListeners();
        // Hiding the panel means the next activation goes through OnEnable and rebuilds the list
        // from fresh module state.
        _exitButton.onClick.AddListener(() => { gameObject.SetActive(false); });
        _exitButton.onClick.AddListener(PlayGUISound);
        Configure();
    }

    private void Configure()
    {
        _allQuestsList = new Dictionary<QuestModule.Quest, QuestItem>();
        // Destroy only takes effect at the end of the frame, so childCount stays fixed while this
        // loop runs and every old item is removed.
        for(int i = 0; i < _questListPanel.transform.childCount; ++i)
        {
            Destroy(_questListPanel.GetChild(i).gameObject);
        }
        foreach (var quest in _questModule.GetActiveQuests())
        {
            GameObject questItem = Instantiate(_questListObject, _questListPanel.transform, false);
            // The flag handed to SetQuest is the negation of the module's IsSeen state, so it is
            // true for a quest not yet opened.
            bool isSeen = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId);
            QuestItem item = questItem.GetComponent<QuestItem>();
            item.SetQuest(quest.QuestIconName, quest.QuestKeyName, isSeen, () => _questInfo.SetQuestInfo(quest), () => ChooseQuest(quest));
            item.SetTrackedHighlight(_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId));
            item.SetQuestCompleted(_questModule.CheckQuestCompleted(quest));
            // If the same quest is returned twice, only its first item enters the dictionary.
            if (!_allQuestsList.ContainsKey(quest))
            {
                _allQuestsList.Add(quest, questItem.GetComponent<QuestItem>());
            }
        }
        _noQuestPanel.SetActive(_allQuestsList.Count == 0);
        _initialized = true;
        // With no quests there is nothing to choose, so the info panel and both buttons are hidden
        // instead.
        if (_allQuestsList.Count == 0)
        {
            _questInfo.DisableInfoPanel();
            _trackButton.gameObject.SetActive(false);
            _collectRewardButton.gameObject.SetActive(false);
            return;
        }
        var currentQuest = _questModule.GetTrackedQuest() != null ? _questModule.GetTrackedQuest() : _allQuestsList.First().Key;
        ChooseQuest(currentQuest);
    }

    private void UpdateQuestStates()
    {
        // A changed quest count means quests were added or removed, so a full rebuild replaces the
        // in-place refresh.
        if (_questModule.GetActiveQuests().Count != _allQuestsList.Count)
        {
            Configure();
            return;
        }

        foreach (var questItem in _allQuestsList)
        {
            bool isSeen = !_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, questItem.Key.QuestId);
            questItem.Value.SetQuest(questItem.Key.QuestIconName, questItem.Key.QuestKeyName, isSeen, () => _questInfo.SetQuestInfo(questItem.Key), () => ChooseQuest(questItem.Key));
            questItem.Value.SetTrackedHighlight(_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, questItem.Key.QuestId));
            questItem.Value.SetQuestCompleted(_questModule.CheckQuestCompleted(questItem.Key));
        }
        // After a refresh the selection goes to the first quest, not the tracked one.
        ChooseQuest(_allQuestsList.First().Key);
    }

    private void SetChosenQuestTracked(bool state)
    {
        if (_allQuestsList.Count <= 0) return;
        // All highlights are cleared first, so after this call at most one item shows as tracked.
        foreach (var item in _allQuestsList)
        {
            item.Value.SetTrackedHighlight(false);
        }
        _questModule.SetQuestState(QuestModule.QuestParameterType.IsTracked, _currentQuest.QuestId, state);
        _allQuestsList[_currentQuest].SetTrackedHighlight(state);
        UpdateButtons(_currentQuest);
    }


    private void ChooseQuest(QuestModule.Quest quest)
    {
        foreach (var item in _allQuestsList)
        {
            item.Value.HighlighQuest(false);
        }
        // Opening a quest marks it seen. The notification flag below then reads that state back
        // from the module.
        if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId))
        {
            _questModule.SetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId, true);
        };
        _currentQuest = quest;
        _questInfo.SetQuestInfo(quest);
        _allQuestsList[quest].HighlighQuest(true);
        _allQuestsList[quest].SetNotificationQuest(!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId));
        UpdateButtons(quest);
    }

    private void UpdateButtons(QuestModule.Quest quest)
    {
        // The reward listener is only rebound for completed quests. For other quests
        // SetButtonsState hides the button, and it keeps its old listener.
        if (_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId))
        {
            _collectRewardButton.onClick.RemoveAllListeners();
            _collectRewardButton.onClick.AddListener(() => CollectReward(quest));
            _collectRewardButton.onClick.AddListener(PlayGUISound);
        }
        if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId))
        {
            // The text set here is a key, which the LocalizedLabel component is then asked to
            // cache and localize.
            _trackButtonText.text = "track_quest";
            _trackButtonText.GetComponent<Localization.LocalizedLabel>().CacheKey();
            _trackButtonText.GetComponent<Localization.LocalizedLabel>().Localize();
            _trackButton.onClick.RemoveAllListeners();
            _trackButton.onClick.AddListener(() => SetChosenQuestTracked(true));
            _trackButton.onClick.AddListener(PlayGUISound);
        }
        else
        {
            _trackButtonText.text = "stop_track_quest";
            _trackButtonText.GetComponent<Localization.LocalizedLabel>().CacheKey();
            _trackButtonText.GetComponent<Localization.LocalizedLabel>().Localize();
            _trackButton.onClick.RemoveAllListeners();
            _trackButton.onClick.AddListener(() => SetChosenQuestTracked(false));
            _trackButton.onClick.AddListener(PlayGUISound);
        }

        SetButtonsState(_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId));
    }

    private void SetButtonsState(bool isCompleted)
    {
        _collectRewardButton.gameObject.SetActive(isCompleted);
        _trackButton.gameObject.SetActive(!isCompleted);
    }

    private void CollectReward(QuestModule.Quest quest)
    {
        UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().CollectReward(quest.QuestId);
        // Configure rebuilds the list and selects a quest, and SetChosenQuestTracked then marks
        // that quest tracked. With an empty list, that call returns early.
        Configure();
        SetChosenQuestTracked(true);
    }

    private void PlayGUISound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
    }
}
