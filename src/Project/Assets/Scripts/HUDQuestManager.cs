/*
 * Shows the tracked quest in a collapsible HUD popup with its localized name, one progress row per
 * condition, and a completed view once the quest module reports the quest done. Changes from
 * QuestModule and StatisticModule flow into SetQuestInfo, SetQuestCondition and
 * UpdateQuestConditions, which rebuild or refresh the rows and move satisfied ones to the end. The
 * open/close button swaps its own listeners between ShowQuest and HideQuest, so each click toggles
 * the popup. While nothing is tracked, Update polls about every two seconds and asks the module to
 * track an eligible active quest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Settings;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDQuestManager : PopUp
{
    [SerializeField]
    private Button _openCloseButton;
    [SerializeField]
    private GameObject QuestPanel;
    [SerializeField]
    private Image _openCloseImage;
    [SerializeField]
    private TextMeshProUGUI _questName;
    [SerializeField]
    private TextMeshProUGUI _takeRewardQuestName;
    [SerializeField]
    private Transform _conditionPanel;
    [SerializeField]
    private GameObject _conditionObject;
    [SerializeField]
    private List<QuestConditionHUD> _hudConditions;
    [SerializeField]
    private GameObject _questConditionParent;
    [SerializeField]
    private GameObject _questCompletedParent;

    [SerializeField] private Vector2 _startButtonSize;
    [SerializeField] private Vector2 _maxButtonSize;

    /// <summary>
    /// Set in OnEnable, which Unity calls before Start, so Start, Update and the event handlers can
    /// rely on it.
    /// </summary>
    private QuestModule _questModule;

    /// <summary>
    /// Starts at 2, so the first Update without a tracked quest already reaches the check and picks
    /// a quest right away instead of waiting two seconds.
    /// </summary>
    private float _timer = 2f;
    
    private void OnEnable()
    {
        _questModule = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>();

        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().onStatsChanged += UpdateQuestConditions;
        _questModule.onParameterQuestUpdated += UpdateTrackedQuest;
        SettingsController.onSettingsUpdated += SetQuestInfo;

        StartCheckTrackedQuest();
    }

    protected override void Start()
    {
        base.Start();
        // Clearing first keeps Start from adding a second ShowQuest and sound pair on top of
        // listeners that OnEnable may already have set through ShowQuest or HideQuest.
        _openCloseButton.onClick.RemoveAllListeners();
        _openCloseButton.onClick.AddListener(ShowQuest);
        _openCloseButton.onClick.AddListener(PlayGUISound);

        StartCheckTrackedQuest();
    }

    /// <summary>
    /// With no tracked quest, the panel object is deactivated and the popup collapsed; otherwise
    /// the popup opens with fresh info. Both OnEnable and Start call this, so the first enable
    /// evaluates it twice.
    /// </summary>
    private void StartCheckTrackedQuest()
    {
        var quest = _questModule.GetTrackedQuest();
        if (quest == null)
        {
            QuestPanel.SetActive(false);
            HideQuest();
        }
        else
        {
            ShowQuest();
        }
    }
    
    private void OnDisable()
    {
        SettingsController.onSettingsUpdated -= SetQuestInfo;
        // Unsubscribing from the shared modules is skipped when no initialized instance exists.
        if (UnitySharedLogic.HasInstance && UnitySharedLogic.Instance.IsInitialized)
        {
            UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().onStatsChanged -= UpdateQuestConditions;
            
            if (_questModule != null)
            {
                _questModule.onParameterQuestUpdated -= UpdateTrackedQuest;
            }
        }
    }

    private void Update()
    {
        base.Update();
        // Polling only happens while nothing is tracked; once a quest is tracked, the timer keeps
        // its last value.
        if (_questModule.GetTrackedQuest() != null)
        {
            return;
        }
        
        // At 60 fps the timer rises by about 0.017 per frame, crosses 2 after roughly 120 frames,
        // and is then reset to 0.
        _timer += Time.deltaTime;
        if (_timer > 2f)
        {
            TakeNewQuest();
            _timer = 0f;
        }
    }

    /// <summary>
    /// Scans active quests in the order the module returns them and marks the first match as
    /// tracked, then stops. A quest qualifies when it is not yet seen, or is already completed, or
    /// its reward is already taken.
    /// </summary>
    private void TakeNewQuest()
    {
        if (_questModule.GetTrackedQuest() == null && _questModule.GetActiveQuests().Count > 0)
        {
            foreach (var quest in _questModule.GetActiveQuests())
            {
                if (!_questModule.GetQuestState(QuestModule.QuestParameterType.IsSeen, quest.QuestId) || _questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId) || _questModule.GetQuestState(QuestModule.QuestParameterType.IsRewardTaken, quest.QuestId))
                {
                    _questModule.SetQuestState(QuestModule.QuestParameterType.IsTracked, quest.QuestId, true);
                    return;
                }
            }
        }
    }

    private void HideQuest()
    {
        _openCloseButton.onClick.RemoveAllListeners();
        _openCloseButton.onClick.AddListener(ShowQuest);
        _openCloseButton.onClick.AddListener(PlayGUISound);
        // A scale of minus one mirrors the image on both axes, so the same sprite points the other
        // way than in ShowQuest.
        _openCloseImage.rectTransform.localScale = -Vector3.one;        
        DisableWindow();
    }

    /// <summary>
    /// Info is refreshed before the window opens, so the rows match the current tracked quest, and
    /// the listener swap makes the next click call HideQuest.
    /// </summary>
    private void ShowQuest()
    {
        SetQuestInfo();
        _openCloseButton.onClick.RemoveAllListeners();
        _openCloseButton.onClick.AddListener(HideQuest);
        _openCloseButton.onClick.AddListener(PlayGUISound);
        _openCloseImage.rectTransform.localScale = Vector3.one;
        ShowWindow();
    }

    private void SetQuestInfo()
    {
        var quest = _questModule.GetTrackedQuest();

        if (quest == null)
        {
            return;
        }
        
        _questName.text = GameLocalization.Localize(quest.QuestKeyName);
        _takeRewardQuestName.text = _questName.text;
        SetQuestCondition(quest);
        // Button sizing runs in a coroutine because the condition panel only gets its final size
        // after layout processes the new rows.
        StartCoroutine(SetQuestHideShowButton());
        CheckIsCompleted();
    }

    IEnumerator SetQuestHideShowButton()
    {
        // Waiting until the end of the frame lets layout resize the condition panel and lets
        // Destroy remove the old rows before the panel is measured.
        yield return new WaitForEndOfFrame();

        var scaleFactor = SimpleUI.SimpleUI.Instance.GetCanvas().scaleFactor;
        
        var openCloseButtonRect = _openCloseButton.GetComponent<RectTransform>();
        // The height is the local height times the panel's lossy scale, clamped to
        // _maxButtonSize.y, then divided by the canvas scaleFactor. For example, height 300, scale
        // 1.5, max 400 and scaleFactor 2 give 450, clamped to 400, so the button is 200 high at y
        // -100.
        var conditionsHeight = _conditionPanel.GetComponent<RectTransform>().sizeDelta.y *
                               _conditionPanel.transform.lossyScale.y;
        if (conditionsHeight > _maxButtonSize.y)
        {
            conditionsHeight = _maxButtonSize.y;
        }

        openCloseButtonRect.sizeDelta = new Vector2(_startButtonSize.x, conditionsHeight / scaleFactor);

        // Moving the button down by half its own height puts its centre halfway down the measured
        // span below its anchor.
        openCloseButtonRect.anchoredPosition = new Vector2(openCloseButtonRect.anchoredPosition.x, -(conditionsHeight/2)/scaleFactor);
        
        openCloseButtonRect.ForceUpdateRectTransforms();
        
        // This also stops any other coroutine still running on this component, including earlier
        // instances of this one started by repeated SetQuestInfo calls.
        StopAllCoroutines();

    }

    private void SetQuestCondition(QuestModule.Quest quest)
    {
        // Starting at index 1 keeps the panel's first child; Destroy only takes effect at the end
        // of the frame.
        for (var i = 1; i < _conditionPanel.childCount; i++)
        {
            Destroy(_conditionPanel.GetChild(i).gameObject);
        }

        var transformsToUpdate = new List<Transform>();
        // The list is rebuilt alongside the rows because UpdateQuestConditions looks up each row
        // here by ConditionId.
        _hudConditions = new List<QuestConditionHUD>();
        foreach (var cond in quest.QuestConditions)
        {
            var condObj = Instantiate(_conditionObject, _conditionPanel, false);
            var counterHave = 0;
            foreach (string id in cond.Value.ItemIds)
            {
                counterHave += UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .GetStatisticCount(cond.Value.Type, id);
            }

            var counterLast = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>()
                .GetQuestStartCounters(quest.QuestId, cond.Key);
            // Progress counts only what was gained since the quest started: the statistic summed
            // over all ItemIds, minus the counter stored at start. For example, 12 now and 5 at
            // start give 7 against a target of 10, so the row keeps its place.
            var restCounter = counterHave - counterLast;
            
            var condUi = condObj.GetComponent<QuestConditionHUD>();
            condUi.ConditionId = cond.Key;
            condUi.SetCondition(restCounter, cond.Value.Counter, cond.Value);
            if (restCounter >= cond.Value.Counter)
            {
                transformsToUpdate.Add(condObj.transform);
            }
            _hudConditions.Add(condObj.GetComponent<QuestConditionHUD>());
        }

        // Satisfied rows move to the end in condition order, which keeps unfinished ones above
        // them.
        foreach (var trans in transformsToUpdate)
        {
            trans.transform.SetAsLastSibling();
        }
    }

    private void UpdateQuestConditions()
    {
        var quest = _questModule.GetTrackedQuest();
        
        if (quest == null)
        {
            return;
        }

        // Once the quest is completed, the completed view replaces the rows and no per-row refresh
        // happens.
        if (CheckIsCompleted())
        {
            return;
        }

        var transformsToUpdate = new List<Transform>();
        foreach (var cond in quest.QuestConditions)
        {
            var counterHave = 0;
            foreach (string id in cond.Value.ItemIds)
            {
                counterHave += UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .GetStatisticCount(cond.Value.Type, id);
            }

            var counterLast = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>()
                .GetQuestStartCounters(quest.QuestId, cond.Key);
            var restCounter = counterHave - counterLast;

            // First throws if no row has this key, so SetQuestCondition must already have built
            // rows for the currently tracked quest.
            var condUi = _hudConditions.First(x => x.ConditionId == cond.Key);
            condUi.SetCondition(restCounter, cond.Value.Counter, cond.Value);
            if (restCounter >= cond.Value.Counter)
            {
                transformsToUpdate.Add(condUi.transform);
            }
        }

        foreach (var trans in transformsToUpdate)
        {
            trans.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// When the reward is taken on the tracked quest, the popup collapses and the panel hides. A
    /// tracking change expands or collapses the popup and sets the panel's active state to match.
    /// Other parameter types are ignored.
    /// </summary>
    private void UpdateTrackedQuest(QuestModule.QuestParameterType type, string questId, bool value)
    {
        switch (type)
        {
            case QuestModule.QuestParameterType.IsRewardTaken:
                if (_questModule.GetTrackedQuest() != null && _questModule.GetTrackedQuest().QuestId == questId)
                {
                    HideQuest();
                    QuestPanel.SetActive(false);
                }
                break;
            case QuestModule.QuestParameterType.IsTracked:
                
                if (value)
                {
                    ShowQuest();
                }
                else
                {
                    HideQuest();
                }
                
                QuestPanel.SetActive(value);
                break;
        }
    }

    /// <summary>
    /// Asks the module to re-evaluate completion, then switches between the completed and condition
    /// views. A completed quest also forces the window open even if it was collapsed. Returns true
    /// only when the tracked quest is completed.
    /// </summary>
    private bool CheckIsCompleted()
    {
        var quest = _questModule.GetTrackedQuest();
        if (quest == null)
        {
            return false;
        }
        
        _questModule.CheckQuestCompleted(quest);

        if (_questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, quest.QuestId))
        {
            _questCompletedParent.SetActive(true);
            _questConditionParent.SetActive(false);
            ShowWindow();
            return true;
        }

        _questCompletedParent.SetActive(false);
        _questConditionParent.SetActive(true);
        return false;
    }

    /// <summary>
    /// Refreshes rows only when itemId belongs to some condition of the tracked quest; type and
    /// count are not used. CheckIsCompleted runs here and again inside the parameterless overload.
    /// </summary>
    private void UpdateQuestConditions(SharedLogic.ConcreteSharedLogic.src.Modules.ActionType type, string itemId, int count)
    {
        var trackedQuest = _questModule.GetTrackedQuest();
        
        if (trackedQuest == null)
        {
            return;
        }
        
        if (CheckIsCompleted())
        {
            return;
        }

        if (trackedQuest.QuestConditions.Any(x => x.Value.ItemIds.Contains(itemId)))
        {
            UpdateQuestConditions();
        }
    }

    private void PlayGUISound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)", 1f, null, 0f, null, null);
    }
}
