/*
 * Panel for one fabrique: it binds the fabrique's state, lays out its item, fuel and result slots,
 * and draws the crafting progress and speed-up offer. ConfigureByFabrique picks the state by
 * index, shows the localized name, and calls Configure, which enables and configures slots
 * according to the furniture type. While the panel is enabled, FabriquesModule.OnChange re-runs
 * Configure, and OnDisable removes that hook. Update calls UpdateState every frame, then draws the
 * progress bar, the remaining time as minutes and two-digit seconds, and the speed-up button with
 * its price. Awake caches recipes by id and looks up the modules that OnEnable needs.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI.Recipies;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Fabriques {
    public class FabriqueView : MonoBehaviour {
        [SerializeField] private Button _speedUpButton;
        [SerializeField] private Button _reciepeButton;
        [SerializeField] private Text _speedUpText;
        [SerializeField] private TextMeshProUGUI _fabriqueName;
        [SerializeField] private FabriqueSlot _fabriqueSlotOne;
        [SerializeField] private FabriqueSlot _fireSlot;
        [SerializeField] private FabriqueSlot _resultSlot;
        [SerializeField] private Text _remainingTimeText;
        [SerializeField] private Image _progressBackground;
        [SerializeField] private Image _progressImage;
        private FabriquesModule _fabriqueModule;
        private StoragesModule _storagesModule;
        public int Fabriqueindex;
        private InventoryView _inventoryView;
        private ConcreteFabriqueState _fabriqueState;

        /// <summary>
        /// Localization keys whose formats receive minutes and zero-padded seconds, or the speed-up
        /// price.
        /// </summary>
        private const string TimeFormatText = "time_format_key";
        private const string SpeedUpFormatKey = "speed_up_format_key";

        /// <summary>
        /// Recipes keyed by RecipeId; Dictionary.Add throws if two definitions share an id.
        /// </summary>
        private Dictionary<string, FabriqueReciepes> _cachedReciepes;

        /// <summary>
        /// Remaining time of the oven recipe, last written by Update.
        /// </summary>
        public long remaim;


        private void Awake() {
            var recipies = Definitions.GetAll<FabriqueReciepes>();
            _cachedReciepes = new Dictionary<string, FabriqueReciepes>();
            foreach (var item in recipies) {
                _cachedReciepes.Add(item.RecipeId, item);
            }

            // The lambda reads _fabriqueModule when it runs, not when it is registered, so
            // assigning the module on the next line still works for later calls.
            DelayedActionManager.Instance.SetRepeatedActionByName("FabriqueUpdate",
                () => { _fabriqueModule.UpdateState(); }, 10);
            _fabriqueModule =
                UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>();
            _storagesModule =
                UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
            _reciepeButton.onClick.AddListener(ShowWithCurrentFabrique);
            _speedUpButton.onClick.AddListener(SpeedUp);
        }

        private void ShowWithCurrentFabrique() {
            // Needs _fabriqueState, which only ConfigureByFabrique sets.
            SimpleUI.Instance.GetOrCreate<ReciepesView>().ShowWithFabriques(_fabriqueState.FactoryId);
        }

        public void DeselectAll() {
            _fabriqueSlotOne.SetSelected(false);
            _fireSlot.SetSelected(false);
            _resultSlot.SetSelected(false);
        }

        /// <summary>
        /// The recipe id is read before the speed-up call, so the analytics event names the recipe
        /// that was sped up. A negative return sends no event.
        /// </summary>
        private void SpeedUp() {
            var recepie = _fabriqueState.CurrentReciepeInProgress;
            var newRemainingTime = _fabriqueModule.SpeedUpCurReciepe(Fabriqueindex);
            if (newRemainingTime >= 0) {
                Anal.AnalManager.InAppPurchase("RecipeSpeedUp", recepie, 1, newRemainingTime,"coin");
            }
        }


        /// <summary>
        /// Awake has already set _fabriqueModule by this point. Configure returns at once while no
        /// fabrique is bound.
        /// </summary>
        private void OnEnable() {
            _fabriqueModule.OnChange += Configure;
            _fabriqueModule.UpdateState();
            Configure();
        }


        /// <summary>
        /// The index is kept in Fabriqueindex for the speed-up and price calls.
        /// </summary>
        public void ConfigureByFabrique(int fabriqueId, InventoryView inventoryView) {
            _fabriqueState = _fabriqueModule.GetConcreteFabriqueinfo(fabriqueId);
            Fabriqueindex = fabriqueId;
            _fabriqueName.text = GameLocalization.Localize(Definitions.Get<FurnituresItems>(_fabriqueState.FactoryId)
                .GetNameKey());
            _inventoryView = inventoryView;
            Configure();
        }

        private void OnDisable() {
            // Pairs with OnEnable so that module changes stop reconfiguring a hidden panel.
            _fabriqueModule.OnChange -= Configure;
        }

        /// <summary>
        /// A factory hides the fuel slot and clears it, which drops its events; an oven shows all
        /// three slots. Other furniture types leave the slots as they were.
        /// </summary>
        private void Configure() {
            if (_fabriqueState == null) {
                return;
            }

            if (_fabriqueState.FurnitureItem.Type == FurnitureType.factory) {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);
                _fireSlot.gameObject.SetActive(false);
                _fireSlot.Clear();
                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);
                return;
            }

            if (_fabriqueState.FurnitureItem.Type == FurnitureType.oven) {
                _fabriqueSlotOne.gameObject.SetActive(true);
                _fabriqueSlotOne.Configure(_fabriqueState);
                _fireSlot.gameObject.SetActive(true);
                _fireSlot.Configure(_fabriqueState);
                _resultSlot.gameObject.SetActive(true);
                _resultSlot.Configure(_fabriqueState);
                return;
            }
        }

        private void Update() {
            _fabriqueModule.UpdateState();
            // With no recipe running, the progress and speed-up are hidden and the frame ends
            // early.
            if (_fabriqueState == null || string.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress)) {
                _remainingTimeText.text = string.Empty;
                _progressImage.enabled = false;
                _progressBackground.enabled = false;
                _speedUpButton.gameObject.SetActive(false);
                return;
            }
            else {
                _progressImage.enabled = true;
                _progressBackground.enabled = true;
            }

            switch (_fabriqueState.FurnitureItem.Type) {
                case FurnitureType.factory: {
                    // Factory progress uses the recipe's timestamps. Example: start 0, end 120000,
                    // remaining 95000 gives fill 1 − 95000/120000 ≈ 0.21; then 95 s is shown as 1
                    // minute and "35".
                    var remainingTime = _fabriqueModule.GetMsToEnd(_fabriqueState);
                    if (remainingTime == 0) {
                        _fabriqueModule.UpdateState();
                    }

                    var val = 1 - (float) remainingTime /
                              (_fabriqueState.EndTimeStamp - _fabriqueState.StartTimeStamp);
                    _progressImage.fillAmount = val;
                    var totalSeconds = remainingTime / 1000;
                    var minutes = totalSeconds / 60;
                    var seconds = totalSeconds % 60;
                    _remainingTimeText.text = string.Format(GameLocalization.Localize(TimeFormatText),
                        IntToStringCacher.GetString(minutes),
                        seconds.ToString("00"));
                    break;
                }
                // Oven progress uses the recipe's craft time instead of timestamps. When remaining
                // reaches 0, the text and button are hidden, but the bar keeps its last fill.
                case FurnitureType.oven: {
                    var remainingTime = _fabriqueModule.GetMsToEnd(_fabriqueState);

                    if (string.IsNullOrEmpty(_fabriqueState.CurrentReciepeInProgress) || remainingTime == 0) {
                        _remainingTimeText.text = string.Empty;
                        _speedUpButton.gameObject.SetActive(false);
                        return;
                    }

                    remaim = remainingTime;
                    // Example: CraftTimeInSeconds 120 and remaining 30000 give 1 − 30000/120000 =
                    // 0.75. A recipe id missing from the Awake cache throws here.
                    var val = 1 - (float) remainingTime /
                              ((_cachedReciepes[_fabriqueState.CurrentReciepeInProgress].CraftTimeInSeconds * 1000));
                    _progressImage.fillAmount = val;
                    var totalSeconds = remainingTime / 1000;
                    var minutes = totalSeconds / 60;
                    var seconds = totalSeconds % 60;
                    _remainingTimeText.text = string.Format(GameLocalization.Localize(TimeFormatText),
                        IntToStringCacher.GetString(minutes),
                        seconds.ToString("00"));
                    break;
                }
            }

            // Reached whenever a recipe is running and the oven branch did not return early,
            // including furniture types that the switch does not handle.
            _speedUpButton.gameObject.SetActive(true);
            _speedUpText.text = string.Format(GameLocalization.Localize(SpeedUpFormatKey),
                IntToStringCacher.GetString(_fabriqueModule.GetSpeedUpPrice(Fabriqueindex)));
        }
    }
}
