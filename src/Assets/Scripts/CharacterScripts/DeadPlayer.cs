/*
 * Turns a dead player's body into a lootable box bound to a storage id, and removes it once
 * looted. Setup stores the id and attaches a BoxInteraction so the storage opens like furniture.
 * Each frame, Update waits until the storage is empty and the inventory window is not showing. It
 * then unregisters the storage, clears the island's death info and destroys the body.
 */
using ConcreteSharedLogic.src;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Character
{
    /// <summary>
    /// Труп игрока: открывается как сундук с вещами, потерянными при смерти.
    /// Когда всё забрано и инвентарь закрыт, хранилище освобождается и труп исчезает.
    /// </summary>
    public class DeadPlayer : MonoBehaviour
    {
        [SerializeField] private string _nameKey;

        /// <summary>
        /// -1 means no storage is bound, so Update does nothing until Setup receives a non-negative
        /// id.
        /// </summary>
        private int _inventoryId = -1;

        public void Setup(int inventoryId)
        {
            _inventoryId = inventoryId;

            var interaction = gameObject.AddComponent<BoxInteraction>();
            interaction.FurnitureType = FurnitureType.box;
            interaction.Id = inventoryId;
            interaction._boxNameKey = _nameKey;
        }

        private void Update()
        {
            // Before Setup, or after cleanup, there is no storage to check.
            if (_inventoryId < 0)
            {
                return;
            }

            var storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            if (!storagesModule.IsEmpty(_inventoryId))
            {
                return;
            }

            var inventoryView = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
            // Waits while the inventory window is open, so the body stays until the player closes
            // it even when already empty.
            if (inventoryView != null && inventoryView.gameObject.activeInHierarchy)
            {
                return;
            }

            // Unregisters the storage before dropping the id, because the id is needed for the
            // call.
            storagesModule.UnRegisterStorage(_inventoryId);
            UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().SetDieInfoNull();
            // Marks the body as done, so the early return covers any call that comes before
            // destruction.
            _inventoryId = -1;
            Destroy(gameObject);
        }
    }
}
