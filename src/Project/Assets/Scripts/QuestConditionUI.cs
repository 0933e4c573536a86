/*
 * Fills one quest condition row with a localized description, a have/needed counter and a hint
 * button. Counts at or above the target are capped at the target and shown white, and counts below
 * it are red, so 12 of 10 reads 10/10 in white. Rows on the HUD keep their own image and skip the
 * icon.
 */
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using SimpleUI;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class QuestConditionUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _condText;
    [SerializeField]
    private TextMeshProUGUI _counterText;
    [SerializeField]
    private QuestHintTouchHandler _tipButton;
    [SerializeField]
    private Image _condImage;
    [SerializeField]
    private bool _isOnHud;
    
    public void SetCondition(int counterHave, QuestModule.QuestConditionObj condition)
    {
        var colorString = "<color=#FF0000>";
        if (counterHave >= condition.Counter)
        {
            colorString = "<color=#FFFFFF>";
            counterHave = condition.Counter;
        }

        var sprite = GameItem.LoadIcon(condition.IconName);
        if (!_isOnHud)
        {
            _condImage.sprite = sprite;
        }
        _condText.text = string.Format("{0} ", GameLocalization.Localize(condition.ConditionInfo));
        _counterText.text = string.Format("{0}{1}<color=#E2DBC8>/{2}", colorString, counterHave, condition.Counter);
        _tipButton.Setup(condition, gameObject);
    }
}
