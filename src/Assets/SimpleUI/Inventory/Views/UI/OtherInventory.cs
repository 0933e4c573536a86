/*
 * Shows a non-player storage next to the player's inventory. ConfigureByStorage records the
 * storage id and wires Take All to move everything into the player inventory. It then fills the
 * elements controller from that storage. OnDisable removes the listener and clears the elements,
 * so ConfigureByStorage has to be called again each time the panel is shown.
 */
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory
{
    public class OtherInventory : MonoBehaviour
    {
        [SerializeField] private Button _takeAllButton;
        [SerializeField] private TextMeshProUGUI _storgaeName;
        [SerializeField] private InventoryElementsController _inventoryElementsController;

        public int StorageId;

        public void ConfigureByStorage(int storageId, InventoryView inventoryView)
        {
            StorageId = storageId;
            // The lambda captures the storageId parameter, not the public StorageId field, so
            // changing the field later does not redirect the button.
            _takeAllButton.onClick.AddListener(() =>
            {
                UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModule>().TakeAllFromToPlayerInventory(storageId);
                // The inventory closes only when the storage is left empty and the tutorial is
                // finished; otherwise it stays open.
                if (UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.StoragesModule>().IsEmpty(storageId) &&
                    UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.TutorialModule>().IsTutorialCompleted())
                {
                    SimpleUI.Instance.Hide<InventoryView>();
                }
            });
            _inventoryElementsController.Init(new InventoryStorage(storageId, 0, null), SimpleUI.Instance.transform, inventoryView, -1);
        }

        public RectTransform TakeAllBtnRect => _takeAllButton.GetComponent<RectTransform>();

        private void OnDisable()
        {
            // Without this, the next ConfigureByStorage would add a second Take All listener.
            _takeAllButton.onClick.RemoveAllListeners();
            _inventoryElementsController.Clear();
        }

        public void DeselectAll()
        {
            _inventoryElementsController.DeselectAllAtThis();
        }
    }
}
