/*
 * Runs the inventory window. While the window is active, the player's pockets and bag are always
 * shown, and up to one side panel is added by context. That panel is the equipment doll, another
 * storage, a fabrique or trading. Each ShowWith method hides all side panels, shows the window and
 * records CurrentContext. It then enables its own panel. OnEnable binds the pocket and bag cells
 * to the player inventory. OnDisable clears selection, unbinds those cells and resets the context
 * to None. Selection is coordinated here across all panels.
 */
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using SimpleUI.Inventory.Fabriques;
using SimpleUI.Inventory.Trading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory {
    /// <summary>
    /// Окно инвентаря: карманы и рюкзак игрока и рядом, по контексту, кукла с экипировкой, чужое хранилище,
    /// фабрика или обмен.
    /// </summary>
    public class InventoryView : MonoBehaviour {
        [SerializeField] private Button _closeButton;
        [SerializeField] private InventoryElementsController _pocketElements;
        [SerializeField] private InventoryElementsController _bagElements;
        [SerializeField] private PlayerSlotsView _playerSlotsView;
        [SerializeField] private OtherInventory _otherInventory;
        [SerializeField] private TextMeshProUGUI _otherStorageName;
        [SerializeField] private FabriqueView _fabriqueView;
        [SerializeField] private TradingView _tradingView;
        [SerializeField] private GameObject _equipingAnim;

        public InventoryViewContext CurrentContext { get; private set; }

        private void Awake() {
            // Closing through the button hides the window via SimpleUI and plays a UI sound.
            _closeButton.onClick.AddListener(() => {
                SimpleUI.Instance.Hide<InventoryView>();
                MasterAudio.PlaySound("GUI (1)");
            });
        }

        private void OnEnable() {
            var inventoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
            // Pockets start at slot 0 of the player inventory, and the bag starts at PocketSize,
            // so bag cell i is slot PocketSize + i. The -1 shows every cell.
            _pocketElements.Init(new InventoryStorage(PlayerInventoryModule.PlayerInventoryId, 0,
                inventoryModule.GetPocketElements), SimpleUI.Instance.transform, this, -1);
            _bagElements.Init(new InventoryStorage(PlayerInventoryModule.PlayerInventoryId,
                PlayerInventoryModule.PocketSize, inventoryModule.GetBagElements), SimpleUI.Instance.transform, this, -1);
        }

        private void OnDisable() {
            DeselectAll();
            StopPlayingEquipingAnim();
            // Unbinding here stops the cells from redrawing off-screen when the inventory changes.
            _pocketElements.Clear();
            _bagElements.Clear();
            // While the window is closed, CurrentContext reads as None.
            CurrentContext = InventoryViewContext.None;
        }

        public void ShowWtihPlayerDoll() {
            ShowWithContext(InventoryViewContext.PlayerDoll);
            // The panel is enabled after ShowWithContext, because that call switches every side
            // panel off.
            _playerSlotsView.gameObject.SetActive(true);
        }

        public void ShowWithOtherStorage(int storageId, string nameKey) {
            ShowWithContext(InventoryViewContext.OtherStorage);
            _otherInventory.gameObject.SetActive(true);
            // The panel is activated before it is configured with the storage id.
            _otherInventory.ConfigureByStorage(storageId, this);
            _otherStorageName.text = GameLocalization.Localize(nameKey);
        }

        public void ShowWithFabrique(int fabriqueId) {
            ShowWithContext(InventoryViewContext.Fabrique);
            _fabriqueView.gameObject.SetActive(true);
            _fabriqueView.ConfigureByFabrique(fabriqueId, this);
        }

        public void ShowWithTrade() {
            ShowWithContext(InventoryViewContext.TradingView);
            _tradingView.gameObject.SetActive(true);
        }

        /// <summary>
        /// Switches off all four side panels, so at most one of them is visible after the caller
        /// enables its own.
        /// </summary>
        private void ShowWithContext(InventoryViewContext context) {
            DeselectAll();
            _playerSlotsView.gameObject.SetActive(false);
            _otherInventory.gameObject.SetActive(false);
            _fabriqueView.gameObject.SetActive(false);
            _tradingView.gameObject.SetActive(false);
            SimpleUI.Instance.Show<InventoryView>();
            CurrentContext = context;
        }

        public void PlayEquipingAnim() {
            _equipingAnim.SetActive(true);
        }

        public void StopPlayingEquipingAnim() {
            _equipingAnim.SetActive(false);
        }

        public RectTransform GetTakeAllBtnRect() {
            return _otherInventory.TakeAllBtnRect;
        }

        public int GetOtherInventoryIndex() {
            return _otherInventory.StorageId;
        }

        public RectTransform GetCloseBtnRect() {
            return _closeButton.GetComponent<RectTransform>();
        }

        public void DeselectAll() {
            // The true flag also reaches slots on inactive objects, so hidden equipment slots are
            // unselected too.
            foreach (var slot in _playerSlotsView.GetComponentsInChildren<EquipmentSlot>(true)) {
                slot.SetSelected(false);
            }

            _pocketElements.DeselectAllAtThis();
            _bagElements.DeselectAllAtThis();
            _otherInventory.DeselectAll();
            _fabriqueView.DeselectAll();
            _tradingView.DeselectAll();
        }

        public void SetSelected(IGameItemReciever sender) {
            sender.SetSelected(true);
            // Only in trading does selecting also colour the receivers relative to the chosen
            // sender.
            if (CurrentContext == InventoryViewContext.TradingView) {
                _tradingView.ColoriseRecievers(sender);
            }
        }
    }
}
