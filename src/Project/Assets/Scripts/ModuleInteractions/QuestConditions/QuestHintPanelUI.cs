/*
 * Shows a copy of a quest condition object, with its localized help text, in a panel placed just
 * above the original and matched to its width. Each call destroys the previous copy and
 * re-registers a single hide listener, so copies and handlers do not pile up; null inputs
 * deactivate the panel and throw.
 */
using System;
using static ConcreteSharedLogic.Modules.QuestModule;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestHintPanelUI : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private Button _hideButton;
    private GameObject _conditionObject;
    
    public void SetQuestNotification(QuestConditionObj config, GameObject conditionObject)
    {
        if (_text == null || config == null || conditionObject == null)
        {
            gameObject.SetActive(false);
            throw new Exception("Notification Text, info text or gameObject is null");
        }

        if (_conditionObject != null)
        {
            Destroy(_conditionObject);
        }
        
        _hideButton.onClick.RemoveAllListeners();
        
        _hideButton.onClick.AddListener(() => gameObject.SetActive(false));
        
        var rectTransform = conditionObject.GetComponent<RectTransform>();
        
        var selfRectTransform = gameObject.GetComponent<RectTransform>();

        var canvas = GetComponentInParent<Canvas>();

        // Sizes are multiplied by the canvas scale factor to get screen units: at scale 2, a
        // 100-high original and a 50-high panel put the panel's centre 150 above the original's
        // centre.
        selfRectTransform.position = new Vector2(rectTransform.position.x , rectTransform.position.y + rectTransform.sizeDelta.y * canvas.scaleFactor /2 +
                                                 selfRectTransform.sizeDelta.y * canvas.scaleFactor /2);

        selfRectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, selfRectTransform.sizeDelta.y);

        _conditionObject = Instantiate(conditionObject, gameObject.transform,true);

        _text.text = GameLocalization.Localize(config.ConditionHelpInfo);
    }
}
