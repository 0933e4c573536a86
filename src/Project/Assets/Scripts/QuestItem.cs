/*
 * Shows one entry in a quest list: its icon, localized name, click actions, and several status
 * marks that are toggled by enabling their Image. SetQuest replaces every button listener with the
 * passed actions in order, followed by the click sound, so reusing an item does not pile up
 * handlers.
 */
using System;
using ConcreteSharedLogic.Modules;
using DarkTonic.MasterAudio;
using SimpleUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour
{
    [SerializeField]
    private Image _questImage;
    [SerializeField]
    private TextMeshProUGUI _questName;
    [SerializeField]
    private Button _questItemButton;
    [SerializeField]
    private Image _highlightFrame;
    [SerializeField]
    private Image _trackedImage;
    [SerializeField]
    private Image _completeImage;
    [SerializeField]
    private Image _notificationImage;

    /// <summary>
    /// True only while the highlight frame is enabled and its GameObject is active in the
    /// hierarchy.
    /// </summary>
    public bool IsChosenQuest => _highlightFrame.isActiveAndEnabled;
    
    public void SetQuest(string questImageName, string questName, bool isSeen, params Action[] buttonAction)
    {
        _questImage.sprite = ConcreteSharedLogic.src.Items.GameItem.LoadIcon(questImageName);
        _questName.text = GameLocalization.Localize(questName);
        _questItemButton.onClick.RemoveAllListeners();

        foreach (var action in buttonAction)
        {
            _questItemButton.onClick.AddListener(action.Invoke);
        }

        _questItemButton.onClick.AddListener(PlayGUISound);

        // The notification image's enabled state follows isSeen directly.
        SetNotificationQuest(isSeen);
    }

    public void HighlighQuest(bool highlightState)
    {
        _highlightFrame.enabled = highlightState;
    }
    
    public void SetTrackedHighlight(bool state)
    {
        _trackedImage.enabled = state;
    }

    public void SetQuestCompleted(bool state)
    {
        _completeImage.enabled = state;
    }
    
    public void SetNotificationQuest(bool state)
    {
        _notificationImage.enabled = state;
    }
    
    private void PlayGUISound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)", 1f, null, 0f, null, null);
    }
}
