/*
 * Shows the item worn in one equipment category and moves items between inventory and equipment by
 * drag and drop. OnEnable fetches the modules and subscribes Redraw to the equipment storage, and
 * OnDisable undoes it. Each Redraw rebuilds the touch handler's events from the current item.
 * Dragging this slot's item ends in TrySend, which defers to the drop target. Items dropped here
 * pass through CanRecieve and RecieveGameItem, which ask EquipmentModule to equip from the
 * inventory element's storage and stack index.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    /// <summary>
    /// Слот экипировки на кукле игрока: показывает надетый предмет и надевает брошенный на него предмет из инвентаря.
    /// </summary>
    public class EquipmentSlot : MonoBehaviour, IGameItemReciever
    {
        /// <summary>
        /// Picks which equipment entry is shown and which item classes are accepted; every value
        /// other than weapon, fastslot and bag is treated as an armor slot.
        /// </summary>
        [SerializeField] private EquipType _equipType;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _selectedImage;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;

        private EquipmentModule _equipmentModule;
        private StoragesModule _storagesModule;
        private InventoryView _inventoryView;
        private IGameItemReciever _sender;
        private bool _canSelect;

        public GameItem Item { get; private set; }

        private void Awake()
        {
            _selectedImage.enabled = false;
        }

        private void OnEnable()
        {
            _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
            _storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            _inventoryView = SimpleUI.Instance.Get<InventoryView>();
            // Redraw then runs after every change of the equipment storage; OnDisable removes the
            // same delegate, so a disabled slot stops redrawing.
            _storagesModule.SubscribeToChange(Redraw, EquipmentModule.EquipModuleStorageIndex);
            Redraw();
        }

        private void OnDisable()
        {
            _storagesModule.UnsubscribeToChange(Redraw, EquipmentModule.EquipModuleStorageIndex);
            _touchHandler.ClearEvents();
            SetSelected(false);
        }

        public EquipType GetEquipTypeOfSlot()
        {
            return _equipType;
        }

        private void Redraw()
        {
            // Clearing first matters because Redraw runs on each storage change; otherwise the
            // handlers added below would pile up and fire several times per gesture.
            _touchHandler.ClearEvents();
            _touchHandler.Clear();

            var stack = _equipmentModule.GetInfo().GetEquip(_equipType);
            // With no item the events stay cleared, so an empty slot cannot be dragged or clicked.
            if (stack.IsEmpty())
            {
                Item = null;
                _icon.enabled = false;
                return;
            }

            Item = stack.Item;
            _icon.enabled = true;
            _icon.sprite = Item.LoadIcon();
            _touchHandler.Configure(this, Item);
            _touchHandler.CustomProxyTransfrom = SimpleUI.Instance.transform;
            _touchHandler.DragEndHitted += TrySend;
            _touchHandler.OneClickEvent += ProceedOneClick;
            _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
        }

        private void ProceedOneClick(IGameItemReciever sender, GameItem item)
        {
            // Trace: on the first click _sender is null, so _canSelect is true and pointer-up
            // selects. A second click on the same sender gives false, and pointer-up forgets that
            // sender. A third click selects again. Every click first deselects all inventory
            // entries.
            _canSelect = !(_sender == sender);
            _sender = sender;
            _inventoryView.DeselectAll();
        }

        private void ProceedOneClickPointerUp(IGameItemReciever sender, GameItem item)
        {
            if (_canSelect)
            {
                _inventoryView.SetSelected(sender);
            }
            else
            {
                _sender = null;
            }
        }

        private void TrySend(GameItem item, IGameItemReciever sender, IGameItemReciever reciever)
        {
            if (reciever == sender)
            {
                return;
            }

            // If the target is an EquipmentSlot, its CanRecieve refuses any sender that is not a
            // non-empty InventoryElement.
            if (reciever.CanRecieve(sender))
            {
                reciever.RecieveGameItem(sender);
            }
        }

        public bool CanRecieve(IGameItemReciever sender)
        {
            var asElement = sender as InventoryElement;
            if (asElement == null || asElement.IsEmpty)
            {
                return false;
            }

            // Example: in a fastslot both ToolsGameItem and Consumables fit; in an armor slot an
            // ArmorDef fits only if its Type equals this slot's _equipType.
            switch (_equipType)
            {
                case EquipType.weapon:
                    return asElement.Item is ToolsGameItem;
                case EquipType.fastslot:
                    return asElement.Item is ToolsGameItem || asElement.Item is Consumables;
                case EquipType.bag:
                    return asElement.Item is BagDef;
                default:
                    var armor = asElement.Item as ArmorDef;
                    return armor != null && armor.Type == _equipType;
            }
        }

        public void RecieveGameItem(IGameItemReciever sender)
        {
            // The item checks of CanRecieve are not repeated here; TrySend calls CanRecieve before
            // this.
            var asElement = sender as InventoryElement;
            if (asElement == null)
            {
                return;
            }

            switch (_equipType)
            {
                case EquipType.weapon:
                    _equipmentModule.EquipWeapon(asElement.StorageIndex, asElement.IndexOfStack);
                    break;
                case EquipType.fastslot:
                    _equipmentModule.EquipFastUsageSlot(asElement.StorageIndex, asElement.IndexOfStack);
                    break;
                case EquipType.bag:
                    _equipmentModule.EquipBug(asElement.StorageIndex, asElement.IndexOfStack);
                    break;
                default:
                    _equipmentModule.EquipArmor(asElement.StorageIndex, asElement.IndexOfStack, _equipType);
                    break;
            }
        }

        public void SetSelected(bool value)
        {
            _selectedImage.enabled = value;
        }

        public void HideForDrag(bool val)
        {
            _icon.enabled = !val;
        }
    }
}
