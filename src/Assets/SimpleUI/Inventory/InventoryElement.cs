/*
 * Inventory grid cell that shows one stack of an IInventoryStorage and handles items dropped onto
 * it. SetStorage binds the stack, its index and its storage, then draws the icon, the count and a
 * colored durability bar, or switches to the empty look. As an IGameItemReciever, CanRecieve
 * decides whether to accept a drop from another cell, an equipment slot or a fabrique slot.
 * RecieveGameItem then carries out the move: a storage swap between cells, an EquipmentModule call
 * chosen by equipment type, or a StoragesModule swap for fabrique slots.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory {
    public class InventoryElement : MonoBehaviour, IGameItemReciever, IStoragableSlot {
        [SerializeField] public Image _icon;
        [SerializeField] Text _count;
        [SerializeField] private Image _durabilityImage;
        [SerializeField] private Image _setSelectedImage;
        [SerializeField] private GameObject _durabilityGo;
        [SerializeField] private GameObject _activeState;
        [SerializeField] private GameObject _inActiveState;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;

        /// <summary>
        /// Image of the active-state object; null whenever the cell shows as empty.
        /// </summary>
        private Image _stateImage;

        public GameItemsStack StorageStack { get; private set; }

        /// <summary>
        /// Comes from Storage, so it is usable only after SetStorage.
        /// </summary>
        public int StorageIndex => Storage.StorageId;

        public int IndexOfStack { get; private set; }

        public IInventoryStorage Storage { get; private set; }


        public GameItem Item { get; private set; }


        /// <summary>
        /// _isDurable decides whether HideForDrag touches the durability bar; _countOfItem is the
        /// last value given to SetCount and is returned by GetCount.
        /// </summary>
        private bool _isDurable;
        private int _countOfItem;


        /// <summary>
        /// A null ItemId marks an empty stack. The empty branch only swaps the shown state objects,
        /// so Item, the icon and the count keep their old values.
        /// </summary>
        public void SetStorage(GameItemsStack stack, int index, IInventoryStorage storage) {
            StorageStack = stack;
            Storage = storage;
            IndexOfStack = index;
            if (stack.ItemId != null) {
                _inActiveState.gameObject.SetActive(false);
                _activeState.gameObject.SetActive(true);
                _stateImage = _activeState.GetComponent<Image>();
                Item = Definitions.Get<GameItem>(stack.ItemId);
                _icon.sprite = Item.LoadIcon();
                SetCount(stack.Count);
                _isDurable = Item is IDurabityble;
                if (_isDurable) {
                    _durabilityGo.SetActive(true);
                    // The cast to float prevents integer division. Above 0.5 the bar is green,
                    // from 0.25 to 0.5 it is yellow, and below 0.25 it is red; for example, 30 of
                    // 100 gives 0.3, which is yellow, and exactly 0.5 is also yellow.
                    var fillAmount = stack.Durability / (float) (Item as IDurabityble).GetDurability();
                    Color color;
                    if (fillAmount > 0.5f) {
                        color = RaftColors.Green;
                    }
                    else if (fillAmount >= 0.25f) {
                        color = RaftColors.Yellow;
                    }
                    else {
                        color = RaftColors.Red;
                    }

                    _durabilityImage.color = color;
                    _durabilityImage.fillAmount = fillAmount;
                }
                else {
                    _durabilityGo.SetActive(false);
                }

                IsEmpty = false;
            }
            else {
                _inActiveState.gameObject.SetActive(true);
                _activeState.gameObject.SetActive(false);
                _stateImage = null;
                IsEmpty = true;
            }
        }

        public bool IsEmpty { private set; get; }

        /// <summary>
        /// Unlike the empty branch of SetStorage, this also drops the touch-handler events;
        /// StorageStack is left unchanged.
        /// </summary>
        public void SetEmpty() {
            _inActiveState.gameObject.SetActive(true);
            _activeState.gameObject.SetActive(false);
            _stateImage = null;
            ClearEvents();
            IsEmpty = true;
        }

        private GameItemsStack GetStack() {
            return StorageStack;
        }

        public GameItemsStack GetStorageStack() {
            return StorageStack;
        }

        public void SetCount(int count) {
            _countOfItem = count;
            // A lone non-stackable item shows no number; every other count is shown, including 0.
            if (count == 1 && Item != null && Item.StackSize == 1) {
                _count.text = string.Empty;
                return;
            }

            _count.text = IntToStringCacher.GetString(count);
        }


        public void SetImage(Sprite sprite) {
            _icon.sprite = sprite;
        }

        /// <summary>
        /// Another inventory cell is always accepted, including this cell itself, which
        /// RecieveGameItem then ignores. A fabrique slot is accepted only into an empty cell or one
        /// holding the same item id; otherwise the method falls through to false.
        /// </summary>
        public bool CanRecieve(IGameItemReciever sender) {
            var asElement = sender as InventoryElement;
            var canSWapInventoryElement = asElement != null;

            var asEquipSlot = sender as EquipmentSlot;
            if (asEquipSlot != null) {
                if (StorageStack.IsEmpty()) {
                    return true;
                }

                // A non-empty cell asks the equipment slot whether it would accept this cell's
                // item, so the exchange must be valid in both directions.
                return sender.CanRecieve(this);
            }

            var asFabriqueSlot = sender as Fabriques.FabriqueSlot;

            if (asFabriqueSlot != null) {
                if (StorageStack.IsEmpty()) {
                    return true;
                }

                if (StorageStack.ItemId == asFabriqueSlot.ItemId) {
                    return true;
                }
            }


            return
                canSWapInventoryElement;
        }

        public void RecieveGameItem(IGameItemReciever sender) {
            var asElement = sender as InventoryElement;
            if (asElement != null) {
                if (asElement == this) {
                    return;
                }

                // Swaps the two stacks even when they belong to different storages.
                Storage.Swap(asElement.Storage, asElement.IndexOfStack, Storage, IndexOfStack);
                return;
            }


            var asEquipSlot = sender as EquipmentSlot;

            if (asEquipSlot != null) {
                var type = asEquipSlot.GetEquipTypeOfSlot();
                switch (type) {
                    case EquipType.weapon:
                        UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>()
                            .EquipWeapon(Storage.StorageId, IndexOfStack);
                        break;
                    case EquipType.fastslot:
                        UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>()
                            .SwapFastUsageSlot(Storage.StorageId, IndexOfStack);
                        break;
                    // A bag is equipped only while every current bag element is empty; otherwise
                    // the drop does nothing.
                    case EquipType.bag: {
                        var equipmentModule =
                            UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
                        var elements = equipmentModule.GetBagElements();
                        var canEquip = true;
                        for (var index = 0; index < elements.Count; index++) {
                            var el = elements[index];
                            if (!el.IsEmpty()) {
                                canEquip = false;
                                break;
                            }
                        }

                        if (!canEquip) {
                            break;
                        }

                        UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>()
                            .EquipBug(Storage.StorageId, IndexOfStack);
                        break;
                    }
                    // Every other equipment type is equipped as armor under the slot's own type.
                    default:
                        UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>()
                            .EquipArmor(Storage.StorageId, IndexOfStack,
                                asEquipSlot.GetEquipTypeOfSlot());
                        break;
                }
            }

            var asFabricque = sender as Fabriques.FabriqueSlot;
            // Stacks from the result slot are swapped here too, unlike in
            // FabriqueSlot.RecieveGameItem.
            if (asFabricque != null) {
                UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().Swap(asFabricque.StorageIndex, StorageIndex,
                    asFabricque.IndexOfStack, IndexOfStack);
            }
        }

        public void SetSelected(bool value) {
            _setSelectedImage.enabled = value;
        }

        /// <summary>
        /// Only the durability bar is hidden during a drag; non-durable cells have nothing to hide.
        /// </summary>
        public void HideForDrag(bool val) {
            if (!_isDurable) {
                return;
            }

            _durabilityGo.SetActive(!val);
        }

        public UIGameItemTouchHandler GetTouchHandler() {
            return _touchHandler;
        }

        public GameItem GetCurrentItem() {
            return GetTouchHandler().Item;
        }

        public void ClearEvents() {
            _touchHandler.ClearEvents();
        }

        public int GetCount() {
            return _countOfItem;
        }


        /// <summary>
        /// Plays the named GUI sound through MasterAudio.
        /// </summary>
        void PlayGUISound()
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }

       
    }
}
