/*
 * Shows the cells of one storage as InventoryElement copies of a template. It rebuilds them
 * whenever the storage raises OnUpdate. Init binds a storage and draws it. Clear unbinds and
 * destroys the cells, so Init can be called again safely. Tap handling works on a per-controller
 * record of the last tapped cell. A first tap selects a cell through the owning InventoryView, and
 * tapping the same cell again deselects it. Drag-and-drop hands the item to the target cell if the
 * target accepts it.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory {
    /// <summary>
    /// Ячейки одного хранилища: создаёт InventoryElement по образцу, перерисовывает их при изменении хранилища
    /// и обрабатывает нажатия и перетаскивание предметов.
    /// </summary>
    public class InventoryElementsController : MonoBehaviour {
        [SerializeField] private InventoryElement _elementSample;

        private readonly List<InventoryElement> _elements = new List<InventoryElement>();
        private IInventoryStorage _storage;
        private Transform _proxyParent;
        private InventoryView _inventoryView;
        private int _maxElements;
        /// <summary>
        /// The cell tapped last in this controller; it is compared on the next tap to toggle
        /// selection.
        /// </summary>
        private IGameItemReciever _sender;
        private bool _canSelect;

        /// <param name="maxElements">Сколько ячеек показать; -1 - все ячейки хранилища.</param>
        public void Init(IInventoryStorage storage, Transform proxyParent, InventoryView inventoryView, int maxElements) {
            // Unsubscribes from any previous storage first, so re-initialising never leaves two
            // Redraw subscriptions.
            Clear();
            _storage = storage;
            _proxyParent = proxyParent;
            _inventoryView = inventoryView;
            _maxElements = maxElements;
            _storage.OnUpdate += Redraw;
            Redraw();
        }

        public void Clear() {
            // Safe to call before Init, or twice in a row.
            if (_storage != null) {
                _storage.OnUpdate -= Redraw;
                _storage = null;
            }

            foreach (var element in _elements) {
                element.ClearEvents();
                Destroy(element.gameObject);
            }

            _elements.Clear();
            // Forgets the last tapped cell, so the next tap after a rebind always selects.
            _sender = null;
        }

        public void DeselectAllAtThis() {
            foreach (var element in _elements) {
                element.SetSelected(false);
            }
        }

        /// <summary>
        /// Matches the cell count to the storage and rebinds every cell. For example, 20 stacks
        /// with maxElements 8 gives 8 cells, and with -1 gives all 20.
        /// </summary>
        private void Redraw() {
            var stacks = _storage.GetAllStorageStacksItems();
            var count = _storage.GetStorageStacksCount();
            if (_maxElements >= 0 && _maxElements < count) {
                count = _maxElements;
            }

            // New cells are copies of the template, switched on and unselected.
            while (_elements.Count < count) {
                var element = Instantiate(_elementSample, transform, false);
                element.gameObject.SetActive(true);
                element.SetSelected(false);
                _elements.Add(element);
            }

            // Extra cells are removed from the end, and their events are cleared before
            // destruction.
            while (_elements.Count > count) {
                var last = _elements[_elements.Count - 1];
                last.ClearEvents();
                Destroy(last.gameObject);
                _elements.RemoveAt(_elements.Count - 1);
            }

            var scrollRect = GetComponentInParent<ScrollRect>();
            for (var i = 0; i < count; i++) {
                var element = _elements[i];
                // Clears the old handler subscriptions before adding new ones, so repeated redraws
                // do not stack duplicate callbacks.
                element.ClearEvents();
                // The cell's index in the storage is its position plus ElementsOffset. With an
                // offset of PocketSize, the first bag cell maps to slot PocketSize.
                element.SetStorage(stacks[i], _storage.ElementsOffset + i, _storage);

                var touchHandler = element.GetTouchHandler();
                // An empty cell passes no item to its touch handler.
                touchHandler.Configure(element, element.IsEmpty ? null : element.Item, scrollRect);
                touchHandler.CustomProxyTransfrom = _proxyParent;
                touchHandler.DragEndHitted += TrySend;
                touchHandler.OneClickEvent += ProceedOneClick;
                touchHandler.OneClickPointerUpEvent += ProceedOneClickPointerUp;
            }
        }

        private void ProceedOneClick(IGameItemReciever sender, GameItem item) {
            // Tapping a new cell sets _canSelect to true. Tapping the cell already recorded sets
            // it to false, and the pointer-up then clears the record, so a second tap deselects.
            _canSelect = !(_sender == sender);
            _sender = sender;
            // Every tap first clears selection across the whole window, including other panels.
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

        private void TrySend(GameItem item, IGameItemReciever sender, IGameItemReciever reciever) {
            // Dropping an item back onto its own cell does nothing.
            if (reciever == sender) {
                return;
            }

            // The target decides whether it can take the item; when it refuses, nothing moves.
            if (reciever.CanRecieve(sender)) {
                reciever.RecieveGameItem(sender);
            }
        }
    }
}
