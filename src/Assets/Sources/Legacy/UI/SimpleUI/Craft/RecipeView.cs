/*
 * Shows one craft recipe: the product's icon, name and description, one row per ingredient with
 * owned and needed counts, and an action area that switches between a craft button, a pay-to-open
 * button, a level-restriction panel and a progress slider. The recipe shown is the one passed to
 * SetModel, except while the craft module has an active process; then the recipe for that
 * process's product is shown. Awake fetches the shared-logic modules and subscribes to inventory
 * and craft events, and each handler ends in Draw. Draw does nothing while the object is inactive,
 * so OnEnable redraws to catch up. While a craft runs, a tween moves the slider to 1 and completes
 * the craft when it ends.
 */
using System;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using DarkTonic.MasterAudio;
using DG.Tweening;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI.Craft.CraftNotifications;
using UI.PlayerControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SimpleUI.Craft
{
    public class RecipeView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private Image _productImage;
        /// <summary>
        /// Fixed set of ingredient slots; slots beyond the recipe's requirement count get a null
        /// model, and requirements beyond the slot count are not shown.
        /// </summary>
        [SerializeField] private RecipeElement[] _recipeElements;
        [SerializeField] private Button _craftButton;

        [SerializeField] private Sprite _buttonEnabledSprite;
        [SerializeField] private Sprite _buttonDisabledSprite;

        [SerializeField] private GameObject _restrictedByLevelPanel;
        [SerializeField] private TextMeshProUGUI _restrictedLabel;

        [SerializeField] private Button _openButton;
        [SerializeField] private TextMeshProUGUI _openButtonLabel;

        [SerializeField] private NotificationViewData _inventoryFullNotifData;
        [SerializeField] private NotificationView _notif;


        /// <summary>
        /// Shows the active craft's progress from 0 to 1.
        /// </summary>
        [SerializeField] private Slider _craftSlider;
        /// <summary>
        /// Recipe given by SetModel; it is only displayed while no craft process is active.
        /// </summary>
        private CraftRecipe _model;


        private PlayerInventoryModule _inventoryModule;
        private CraftModule _craftModule; 
        private ExperienceModule _experienceModule;
        private SkillpointsModule _skillpointsModule;
        /// <summary>
        /// The running progress tween. While it is non-null, RunCraftDelay returns at once, so
        /// repeated Draw calls never stack tweens; its OnComplete sets it back to null.
        /// </summary>
        private Tween _craftDelay;

        private enum ViewState
        {
            CraftAvailable,
            NotEnoughResources,
            RecipeClosed,
            RestrictedByLevel,
            CraftLaunched
        }

        /// <summary>
        /// Recomputed on every access. When a process is active it searches all recipe definitions
        /// for the one whose ProductId equals the process's ResultId. If no recipe matches, Find
        /// returns null, so this can be null even when _model is set.
        /// </summary>
        private CraftRecipe _actualModel
        {
            get
            {
                var active = _craftModule.GetStateUnsafe().ActiveProcess;
                if (active != null)
                {
                    return Definitions.GetAll<CraftRecipe>().Find(r => r.ProductId == active.ResultId);
                }

                return _model;
            }
        }
        
        public RectTransform GetCraftButtonRect()
        {
            return _craftButton.GetComponent<RectTransform>();
        }

        private bool _hasActualModel => _actualModel != null;

        /// <summary>
        /// The modules must be fetched before BindEvents, because subscribing dereferences them.
        /// Both click listeners run their action first and then play the UI sound.
        /// </summary>
        private void Awake()
        {
            _inventoryModule =  SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<PlayerInventoryModule>();
            _craftModule =  SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<CraftModule>();
            _experienceModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>();
            _skillpointsModule = SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<SkillpointsModule>();
            
            BindEvents();

            _craftButton.onClick.AddListener(() =>
            {
                Craft();
                MasterAudio.PlaySound("GUI (1)");
            });
            _openButton.onClick.AddListener(() =>
            {
                Open();
                MasterAudio.PlaySound("GUI (1)");
            });
        }

        /// <summary>
        /// Unity calls OnEnable after Awake, so the modules are set here. Events that arrive while
        /// the view is inactive are dropped by Draw, and this redraw brings the view up to date.
        /// </summary>
        private void OnEnable()
        {
            if (_hasActualModel)
                Draw();
        }

        private void BindEvents()
        {
            _inventoryModule.OnStorageChange += OnStorageChanged;
            _craftModule.OnOpenRecipe += OnOpenRecipe;
            _craftModule.OnCompleteCraft+= OnCompleteCraft;
            _craftModule.OnReset += OnResetCraft;
        }

        /// <summary>
        /// Removes the same four handlers BindEvents added, so the long-lived modules stop calling
        /// into a destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            _inventoryModule.OnStorageChange -= OnStorageChanged;
            _craftModule.OnOpenRecipe -= OnOpenRecipe;
            _craftModule.OnCompleteCraft -= OnCompleteCraft;
            _craftModule.OnReset -= OnResetCraft;
        }

        private void OnStorageChanged()
        {
            Draw();
        }

        /// <summary>
        /// Open events for any recipe other than the displayed one are ignored.
        /// </summary>
        private void OnOpenRecipe(string recipeId)
        {
            if (_actualModel == null || _actualModel.ProductId != recipeId)
                return;

            Draw();
        }

        private void OnResetCraft()
        {
            Draw();
        }
        private void OnCompleteCraft()
        {
            MasterAudio.PlaySound("Craft_Stuk_stuk");
            // Reports a single crafted unit with the product id, which may be null through the ?.
            // operator, the player's current level and the current scene.
            AnalManager.OnCraft(_actualModel?.ProductId,1,SingletonMonoBehaviour<ConcreteSharedLogic.src.UnitySharedLogic>.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
            Draw();
        }

        /// <summary>
        /// Inventory space is checked before crafting; if the product would not fit, only the
        /// notification is shown and nothing is crafted. The Draw afterwards rebuilds the view from
        /// the module's new state.
        /// </summary>
        private void Craft()
        {
            if (_craftModule.CanPlaceInInventory(_actualModel))
            {
                _craftModule.Craft(_actualModel.ProductId);
                Draw();
            }
            else
            {
                SetInventoryFullNotification();
            }
        }

        /// <summary>
        /// Reached from the CraftLaunched branch of DrawState. Timestamps are in milliseconds.
        /// Example: start 1000, end 11000, now 4000 gives 7 seconds remaining and progress
        /// 3000/10000 = 0.3, so the slider is tweened linearly from 0.3 to 1 over 7 seconds.
        /// </summary>
        private void RunCraftDelay()
        {
            if (_craftDelay != null)
                return;

            var state = _craftModule.GetState();
            var active = state.ActiveProcess;
            var time = SharedTime.GetTimestamp();
            double secondsDelta = TimeSpan.FromMilliseconds(active.EndTimestamp - time).TotalSeconds;

            // The end time has already passed, so the craft is completed right away and no tween
            // is started.
            if (secondsDelta < 0)
            {
                _craftModule.CompleteCraft();
            }
            else
            {
                var progress = (float) (time - active.StartTimestamp) / (active.EndTimestamp - active.StartTimestamp);
                _craftSlider.value = progress;

                _craftDelay = DOTween.To(() => _craftSlider.value, x => _craftSlider.value = x, 1, (float) secondsDelta)
                    .SetEase(Ease.Linear).OnComplete(() =>
                    {
                        _craftModule.CompleteCraft();
                        // Cleared before Draw so that a later CraftLaunched state can start a
                        // fresh tween.
                        _craftDelay = null;
                        Draw();
                    });
            }
        }

        /// <summary>
        /// Points equal to OpenCost are enough. This method does not call Draw; the redraw comes
        /// from the OnOpenRecipe handler when the module raises that event.
        /// </summary>
        private void Open()
        {
            if (_actualModel.OpenCost <= _skillpointsModule.GetPoints())
            {
                _craftModule.OpenRecipe(_actualModel.ProductId);
            }
            else
            {
                SetNotEnoughtPointsNotification();
            }
        }

        /// <summary>
        /// Throws on null. The new recipe is drawn only if no active craft process overrides it.
        /// </summary>
        public void SetModel(CraftRecipe recipe)
        {
            if (recipe == null)
                throw new NullReferenceException("recipe cannot be null");
            
            _model = recipe;
            Draw();
        }

        private void SetInventoryFullNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("inventory_is_full"));
        }

        private void SetNotEnoughtPointsNotification()
        {
            _notif.Show(_inventoryFullNotifData, GameLocalization.Localize("not_enough_points_to_study"));
        }

        /// <summary>
        /// The order is product, then ingredients, then the action area.
        /// </summary>
        private void Draw()
        {
            if (!gameObject.activeInHierarchy)
                return;

            if (_actualModel == null)
                return;

            DrawProduct();
            DrawRecipe();
            DrawState();
        }

        private void DrawProduct()
        {
            var product = GetItem(_actualModel.ProductId);
            _productImage.sprite = product.LoadIcon();
            _titleLabel.text = GameLocalization.Localize(product.GetNameKey());
            _descriptionLabel.text = GameLocalization.Localize(product.GetDescriptionKey());
        }

        private void DrawRecipe()
        {
            var elements = GetRecipeElementModelsModels();

            for (int i = 0; i < _recipeElements.Length; i++)
            {
                // Example: with 4 slots and 2 requirements, slots 0 and 1 get models and slots 2
                // and 3 get null.
                _recipeElements[i].SetModel(i >= elements.Count ? null : elements[i]);
            }
        }

        /// <summary>
        /// Builds one model per requirement entry: the key is the item id and the value is the
        /// needed count, and the owned count is read from the inventory at call time.
        /// </summary>
        private IList<RecipeElementModel> GetRecipeElementModelsModels()
        {
            var list = new List<RecipeElementModel>();

            foreach (var a in _actualModel.Requirements)
            {
                var model = new RecipeElementModel
                {
                    Item = GetItem(a.Key),
                    NeededCount = a.Value,
                    OwnedCount = _inventoryModule.Count(a.Key)
                };
                
                list.Add(model);
            }

            return list;
        }

        /// <summary>
        /// The cast button image is changed only in the CraftAvailable and NotEnoughResources
        /// branches. Every branch sets the visibility of the craft button, the open button, the
        /// restriction panel and the slider, so whatever an earlier state showed is hidden again.
        /// </summary>
        private void DrawState()
        {
            var craftButtonImage = _craftButton.targetGraphic as Image;

            switch (GetViewState())
            {
                case ViewState.CraftAvailable:
                    craftButtonImage.sprite = _buttonEnabledSprite;
                    _craftButton.interactable = true;
                    _craftButton.gameObject.SetActive(true);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _craftSlider.gameObject.SetActive(false);
                    break;
                
                case ViewState.NotEnoughResources:
                    craftButtonImage.sprite = _buttonDisabledSprite;
                    _craftButton.interactable = false;
                    _craftButton.gameObject.SetActive(true);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _craftSlider.gameObject.SetActive(false);
                    break;
                
                case ViewState.RecipeClosed:
                    _craftButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(false);
                    _openButton.gameObject.SetActive(true);
                    _craftSlider.gameObject.SetActive(false);
                    _openButtonLabel.text = _actualModel.OpenCost.ToString();
                    break;
                
                case ViewState.RestrictedByLevel:
                    _craftButton.gameObject.SetActive(false);
                    _openButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(true);
                    _craftSlider.gameObject.SetActive(false);
                    // The localized prefix is followed directly by the level number; with a
                    // required level of 5 the text is the prefix followed by "5".
                    _restrictedLabel.text = GameLocalization.Localize("required_level_key") + _actualModel.RequiredLevel;
                    break;
                
                // The craft button stays visible but cannot be clicked while the slider shows
                // progress.
                case ViewState.CraftLaunched:
                    _craftButton.gameObject.SetActive(true);
                    _craftButton.interactable = false;
                    _openButton.gameObject.SetActive(false);
                    _restrictedByLevelPanel.SetActive(false);
                    _craftSlider.gameObject.SetActive(true);
                    RunCraftDelay();
                    break;
            }
        }

        /// <summary>
        /// Checks run in priority order. An active process wins over all else, then level, then
        /// whether the recipe is opened, then resources. Example: a level 3 player viewing an
        /// unopened recipe that needs level 5 gets RestrictedByLevel, not RecipeClosed.
        /// </summary>
        private ViewState GetViewState()
        {
            var state = _craftModule.GetState();
            
            if (state.ActiveProcess != null)
                return ViewState.CraftLaunched;
            
            if (_actualModel.RequiredLevel > _experienceModule.GetLvl())
                return ViewState.RestrictedByLevel;
            
            var reciepState = state.GetState(_actualModel.ProductId);

            if (!reciepState.IsOpened)
                return ViewState.RecipeClosed;

            if (!_craftModule.ResourcesAvailable(_actualModel))
                return ViewState.NotEnoughResources;

            return ViewState.CraftAvailable;
        }

        private GameItem GetItem(string id)
        {
            return Definitions.Get<GameItem>(id);
        }
    }
}
