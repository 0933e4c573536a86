/*
 * Shows the item's hint, anchored at this object's position, while a pointer is held down on it,
 * and hides it on release; until Setup gives an item, presses show nothing but releases still call
 * Hide.
 */
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI.HintShower
{
    public class ImmediateHintTouch : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        private GameItem _item;
        private float _backgroundAlpha = 0.6f;

        public void Setup(GameItem item, float backgroundAlpha = 0.6f)
        {
            _item = item;
            this._backgroundAlpha = backgroundAlpha;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (_item != null)
                HintView.ShowFor(_item, transform.position, _backgroundAlpha);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }
    }
}
