/*
 * Adapts a storage kept in the shared StoragesModule to the IInventoryStorage interface. The
 * constructor fetches the module from the shared logic singleton and subscribes to change
 * notifications for StorageId, passing them on to OnUpdate. Reads can come from an optional
 * provider, but every mutation goes to the module by storage id.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SimpleUI.Inventory {
    public class InventoryStorage : IInventoryStorage {
        public Action OnUpdate { get; set; }
        private Func<List<GameItemsStack>> _getElements;
        public int ElementsOffset { get; }
        public int StorageId { get; }
        private StoragesModule _storageModule;
        private Action _onStorageChange;

        public InventoryStorage(int storageId, int elementsOffset = 0,
            Func<List<GameItemsStack>> getElements = null) {
            _storageModule =
                UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            StorageId = storageId;
            OnUpdate = delegate { };
            // The lambda reads OnUpdate at call time, so reassigning OnUpdate still takes effect,
            // and this one instance is kept for unsubscribing.
            _onStorageChange = () => { OnUpdate(); };
            _storageModule.SubscribeToChange(_onStorageChange, StorageId);
            ElementsOffset = elementsOffset;
            _getElements = getElements;
        }


        public int GetStorageStacksCount() {
            // A null list counts as zero stacks.
            return GetAllStorageStacksItems()?.Count ?? 0;
        }

        public List<GameItemsStack> GetAllStorageStacksItems() {
            // With a provider, listed elements come from it, while mutations still target
            // StorageId in the module.
            return _getElements == null ? _storageModule.GetAllElements(StorageId) : _getElements();
        }


        public void Swap(IInventoryStorage from, int fromIndex, IInventoryStorage to, int toIndex) {
            // Uses both arguments' storage ids, not this instance's.
            _storageModule.Swap(from.StorageId, to.StorageId, fromIndex, toIndex);
        }

        public void RemoveAt(int index) {
            _storageModule.RemoveAt(StorageId, index);
        }

        public int GetFreeStacksCount() {
            return _storageModule.GetFreeStacksCount(StorageId);
        }

        public void Separate(int index) {
            _storageModule.Separate(StorageId, index);
        }
        ~InventoryStorage() {
            // Unsubscribes only if the module still has this storage id.
            if (_storageModule.Contains(StorageId))
                _storageModule.UnsubscribeToChange(_onStorageChange, StorageId);
        }
    }
}
