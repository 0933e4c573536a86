/*
 * Each press toggles the shared quest hint panel: a hidden panel is first filled with this
 * handler's condition and object and then shown, while a visible one is hidden. The panel is moved
 * last among its siblings so it draws above them.
 */
using static ConcreteSharedLogic.Modules.QuestModule;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    public class QuestHintTouchHandler : MonoBehaviour, IPointerDownHandler
    {
        private QuestConditionObj _questConditionsConfig;
        private GameObject _conditionObj;
        private Vector2 _positionDown;
        private QuestHintPanelUI _hintPanel;

        public void Setup(QuestConditionObj config, GameObject conditionObject)
        {
            _questConditionsConfig = config;
            _conditionObj = conditionObject;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _positionDown = eventData.position;
            
            _hintPanel = SimpleUI.Instance.GetOrCreate<QuestHintPanelUI>();
            
            if (!_hintPanel.isActiveAndEnabled)
            {
                _hintPanel.SetQuestNotification(_questConditionsConfig,
                    _conditionObj);
            }
            
            // isActiveAndEnabled is read before the change, which makes this line a toggle.
            _hintPanel.gameObject.SetActive(!_hintPanel.isActiveAndEnabled);

            _hintPanel.transform.SetAsLastSibling();
        }
    }
}
