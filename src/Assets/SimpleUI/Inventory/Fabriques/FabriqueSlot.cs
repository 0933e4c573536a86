/*
 * Shows and edits one of the three stacks of a fabrique's storage: the input item, the fuel or the
 * result, chosen by SlotType. Configure reads the stack from StoragesModule, draws its icon and
 * count, and hooks the touch handler's drag and click events. Update then re-reads the same stack
 * every frame, redraws or clears it, and for the fuel slot fills the fire bar from the fuel
 * timestamps. A drag that ends on another receiver goes through TrySend to that receiver's
 * CanRecieve and RecieveGameItem, which swap stacks through StoragesModule. StorageStack stays
 * null, and Update does nothing, until Configure has run.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Fabriques {
    public class FabriqueSlot : MonoBehaviour, IGameItemReciever, IStoragableSlot {
        /// <summary>
        /// Picks which storage stack this slot shows: Item is stack 0, Fire is stack 1 and Result
        /// is stack 2. IndexOfStack, Configure and Update each repeat this mapping, so they must be
        /// changed together.
        /// </summary>
        [SerializeField] public FabriqueSlotType SlotType;

        [SerializeField] private Image _image;
        [SerializeField] private Text _countText;
        [SerializeField] private Image _fireImage;
        [SerializeField] private Image _selectedImage;
        [SerializeField] private UIGameItemTouchHandler _touchHandler;
        private ConcreteFabriqueState _fabriqueState;

        public GameItemsStack StorageStack { get; private set; }
        public int StorageIndex { get; private set; }
        public GameItem Item { get; private set; }
        private StoragesModule _storagesModule;
        private Sprite _defaultIcon;
        private InventoryView _inventoryView;
        /// <summary>
        /// Public so that InventoryElement.CanRecieve can accept a drop from this slot onto a stack
        /// holding the same item id.
        /// </summary>
        public string ItemId = null;
        /// <summary>
        /// _sender remembers the last clicked sender and _canSelect whether the current click
        /// should select it, so clicking the same slot again toggles its selection off.
        /// </summary>
        private IGameItemReciever _sender;
        private bool _canSelect = false;
        private bool _dragged;
        /// <summary>
        /// Holds the item id while Update sees a filled stack, so that Clear runs only once when
        /// the stack becomes empty.
        /// </summary>
        private string _currItem;

        private void Awake() {
            // Keeps the editor-assigned sprite so that Clear can restore it on the fuel slot.
            _defaultIcon = _image.sprite;
            _selectedImage.enabled = false;
        }

        private void Start() {
            _inventoryView = SimpleUI.Instance.Get<InventoryView>();
        }

        /// <summary>
        /// Stack index of this slot inside the fabrique's storage, passed to StoragesModule.Swap;
        /// an unknown SlotType throws.
        /// </summary>
        public int IndexOfStack {
            get {
                switch (SlotType) {
                    case FabriqueSlotType.Fire:
                        return 1;
                    case FabriqueSlotType.Item:
                        return 0;
                    case FabriqueSlotType.Result:
                        return 2;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Clear runs first and drops all touch-handler events, so the subscriptions below do not
        /// pile up when Configure is called on every module change. The argument is a fabrique
        /// state, not an id.
        /// </summary>
        public void Configure(ConcreteFabriqueState fabriqueId) {
            Clear();
            Item = null;
            _storagesModule =
                UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            _fabriqueState = fabriqueId;
            StorageIndex = fabriqueId.InventoryId;
            switch (SlotType) {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[1];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[0];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[2];
                    break;
            }

            // An empty result slot with a recipe in progress shows the product icon at 0.3 alpha
            // and ignores raycasts. The early return leaves Item null and binds no touch events,
            // so an empty slot cannot be dragged or clicked.
            if (StorageStack.IsEmpty()) {
                if (SlotType == FabriqueSlotType.Result &&
                    _fabriqueState.CurrentReciepeInProgress != null) {
                    _image.enabled = true;
                    _image.raycastTarget = false;
                    _image.color = new Color(1, 1, 1, 0.3f);
                    var recepie = Definitions.Get<FabriqueReciepes>(x =>
                        x.RecipeId == _fabriqueState.CurrentReciepeInProgress);
                    var productId = recepie.ProductId;
                    _image.sprite = Definitions.Get<GameItem>(productId).LoadIcon();
                }

                return;
            }


            Item = Definitions.Get<GameItem>(StorageStack.ItemId);
            ItemId = StorageStack.ItemId;
            _touchHandler.Configure(this, Item);
            _touchHandler.CustomProxyTransfrom = SimpleUI.Instance.transform;
            SetCount(StorageStack.Count);
            // Keeps the icon hidden if HideForDrag reported that a drag is still in progress.
            _image.enabled = !_dragged;
            _image.sprite = Item.LoadIcon();
            _image.raycastTarget = true;
            _image.color = new Color(1, 1, 1, 1f);
            _touchHandler.DragEndHitted += TrySend;
            // The fuel slot can be dragged but takes no click selection.
            if (SlotType != FabriqueSlotType.Fire) {
                _touchHandler.OneClickEvent += ProceedOneClick;
                _touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }
        }

        /// <summary>
        /// _canSelect is false only when the same sender is clicked twice in a row. Click A: select
        /// on pointer-up. Click A again: everything is deselected and _sender is reset. A third
        /// click selects A again.
        /// </summary>
        private void ProceedOneClick(IGameItemReciever sender, GameItem item) {
            _canSelect = !(_sender == sender);
            _sender = sender;
            _inventoryView.DeselectAll();
        }

        private void ProceedOneClickPointerUp(IGameItemReciever sender, GameItem item) {
            if (_canSelect) {
                _inventoryView.SetSelected(sender);
            }
            else {
                _sender = null;
            }
        }

        /// <summary>
        /// Dropping a slot on itself does nothing; otherwise the receiver decides whether to take
        /// the item.
        /// </summary>
        private void TrySend(GameItem item, IGameItemReciever sender, IGameItemReciever reciever) {
            if (reciever == sender) {
                return;
            }

            if (reciever.CanRecieve(sender)) {
                reciever.RecieveGameItem(sender);
            }
        }

        /// <summary>
        /// The result slot takes no drops. Any inventory cell, or any other fabrique slot, is
        /// accepted without checking the item type; stack contents are simply swapped.
        /// </summary>
        public bool CanRecieve(IGameItemReciever sender) {
            if (SlotType == FabriqueSlotType.Result) {
                return false;
            }

            var asElement = sender as InventoryElement;
            var asFabricque = sender as FabriqueSlot;
            var canSwapInventoryElement = asElement != null;
            var canSwapInventoryFabrique =
                asFabricque != null && asFabricque != this;
            return canSwapInventoryElement || canSwapInventoryFabrique;
        }

        public void RecieveGameItem(IGameItemReciever sender) {
            var asElement = sender as InventoryElement;

            if (asElement != null) {
                _storagesModule.Swap(asElement.StorageIndex, StorageIndex, asElement.IndexOfStack, IndexOfStack);
            }

            var asFabriqueSlot = sender as FabriqueSlot;
            // A stack dragged out of the result slot is not swapped into another fabrique slot.
            if (asFabriqueSlot != null && asFabriqueSlot.SlotType != FabriqueSlotType.Result) {
                _storagesModule.Swap(asFabriqueSlot.StorageIndex, StorageIndex, asFabriqueSlot.IndexOfStack,
                    IndexOfStack);
            }
        }


        public UIGameItemTouchHandler GetTouchHandler() {
            return _touchHandler;
        }

        public GameItem GetCurrentItem() {
            return _touchHandler.Item;
        }

        public void SetSelected(bool value) {
            _selectedImage.enabled = value;
        }

        /// <summary>
        /// The flag is remembered so that Configure and Update keep the icon hidden until the drag
        /// ends.
        /// </summary>
        public void HideForDrag(bool val) {
            _dragged = val;
            _image.enabled = !val;
        }

        /// <summary>
        /// The fuel slot keeps a visible default icon when empty, while the other slots hide their
        /// image. Item and StorageStack are left as they are.
        /// </summary>
        public void Clear() {
            ItemId = null;
            if (SlotType == FabriqueSlotType.Fire) {
                _image.sprite = _defaultIcon;
            }
            else {
                _image.enabled = false;
            }

            _touchHandler.Clear();
            _touchHandler.ClearEvents();
            SetCount(0);
        }


        public void SetCount(int count) {
            // Counts of zero or less show as blank text.
            _countText.text = count > 0 ? IntToStringCacher.GetString(count) : string.Empty;
        }

        /// <summary>
        /// Storage can change outside this UI, so the stack is fetched again and redrawn every
        /// frame.
        /// </summary>
        private void Update() {
            if (StorageStack == null) {
                return;
            }

            switch (SlotType) {
                case FabriqueSlotType.Fire:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[1];
                    break;
                case FabriqueSlotType.Item:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[0];
                    break;
                case FabriqueSlotType.Result:
                    StorageStack = _storagesModule.GetAllElements(_fabriqueState.InventoryId)[2];
                    break;
            }

            // The slot is cleared only on the change from filled to empty; _currItem starts null,
            // so a slot that Configure already found empty is not cleared again.
            if (StorageStack.IsEmpty()) {
                if (!string.IsNullOrEmpty(_currItem)) {
                    _currItem = string.Empty;
                    Clear();
                }
            }
            else {
                SetCount(StorageStack.Count);
                _currItem = StorageStack.ItemId;
                _image.enabled = !_dragged;
                _image.sprite = StorageStack.Item.LoadIcon();
            }

            // With fuel set, the burn length is BaseFuelTime × 1000 × BurningSpeed; otherwise it
            // is taken from the stored timestamps. The start is EndFuelTime minus that length. For
            // example, 30 × 1000 × 1 = 30000; if EndFuelTime is now + 7500, then elapsed = 22500
            // and the fill is 1 − 0.75 = 0.25.
            if (_fabriqueState != null && SlotType == FabriqueSlotType.Fire) {
                long fuelDuration;
                if (!string.IsNullOrEmpty(_fabriqueState.CurrentFuel)) {
                    fuelDuration = (long) (Definitions.Get<ResourceGameItem>(_fabriqueState.CurrentFuel).BaseFuelTime *
                                           1000 * _fabriqueState.FurnitureItem.BurningSpeed);
                }
                else {
                    fuelDuration = _fabriqueState.EndFuelTime - _fabriqueState.StartFuelTime;
                }

                var elapsed = SharedTime.GetTimestamp(true) - (_fabriqueState.EndFuelTime - fuelDuration);
                var fuelLeft = 1f - Mathf.Clamp01((float) elapsed / fuelDuration);
                // Comparing with the previous fill makes the state update fire once, on the frame
                // the bar reaches zero, not on every frame after that.
                if (_fireImage.fillAmount != 0f && fuelLeft == 0f) {
                    UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().UpdateState();
                }

                _fireImage.fillAmount = fuelLeft;
            }
        }
    }
}
