/*
 * Shows one quest condition as localized text plus a have/needed counter; once the goal is
 * reached, the counter is clamped, both texts dim to 0.3 alpha and the cross image appears.
 */
using ConcreteSharedLogic.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestConditionHUD : MonoBehaviour
{
    public int ConditionId;

    [SerializeField]
    private TextMeshProUGUI _condText;
    [SerializeField]
    private TextMeshProUGUI _counterText;
    [SerializeField]
    private Image _crossImage;
    
    public void SetCondition(int counterHave, int counterTo, QuestModule.QuestConditionObj condition)
    {
        _crossImage.enabled = counterHave >= counterTo;

        if (counterHave >= counterTo)
        {
            // Clamp so that 7 of 5 displays as 5/5.
            counterHave = counterTo;
            _condText.alpha = 0.3f;
            _counterText.alpha = 0.3f;
        }
        _condText.text = string.Format("{0}", GameLocalization.Localize(condition.ConditionInfo));
        _counterText.text = string.Format("{0}/{1}", counterHave, counterTo);
    }
}
