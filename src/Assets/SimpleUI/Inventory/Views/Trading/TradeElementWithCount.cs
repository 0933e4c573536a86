/*
 * Trade requirement slot that shows one configured item's icon and accepts drops of that same item
 * from the player's own storage. On a drop it checks that the sender is an InventoryElement at
 * storage index 0 whose item Id matches the item given to SetItem. It then asks TradeIslandModule
 * to add the stack at the sender's index. Pressing the slot shows a hint for the configured item,
 * and releasing it hides the hint. Colorise and UnColorise tint the background.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
    public class TradeElementWithCount : MonoBehaviour, IGameItemReciever, IPointerDownHandler, IPointerUpHandler
    {
        public Image Icon;
        public Image BackGround;
        public TextMeshProUGUI Counter;
        private GameItem _currentItem;
        private GameItem _item;

        public bool CanRecieve(IGameItemReciever sender)
        {
            InventoryElement element = sender as InventoryElement;

            // SetItem must have run before this, because _item.Id is read directly; any sender
            // that is not an InventoryElement is rejected before its item is looked at.
            return element != null && element.StorageIndex == 0 && sender.Item.Id == this._item.Id;
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            if (!CanRecieve(sender))
            {
                return;
            }
            // The module is given the stack's index inside the player storage, not the item, so it
            // reads the amount from that stack itself.
            UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>().AddItemsFromPlayerStorage((sender as InventoryElement).IndexOfStack);
        }

        public UIGameItemTouchHandler GetTouchHandler()
        {
            return null;
        }

        public GameItem GetCurrentItem()
        {
            return _currentItem;
        }

        public void SetSelected(bool value)
        {

        }

        public void HideForDrag(bool val)
        {
            
        }

        public GameItem Item => GetCurrentItem();

        public void OnPointerDown(PointerEventData eventData)
        {
            // The hint is for _item, the item set by SetItem, rather than the value returned by
            // Item or GetCurrentItem.
            HintView.ShowFor(_item, (Vector2)this.transform.position, 0.6f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            HintView.Hide();
        }

        public void SetItem(GameItem get)
        {
            _item = get;
            Icon.sprite = get.LoadIcon();
        }

        public void Colorise(Color col)
        {
            BackGround.color = col;
        }

        public void UnColorise()
        {
            BackGround.color = Color.white;
        }
    }
}
