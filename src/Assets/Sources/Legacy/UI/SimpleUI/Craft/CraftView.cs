/*
 * Builds the craft window once in Awake: every CraftRecipe definition gets a clone of a template
 * button showing the product's icon, stored by product id. Selecting a recipe stores
 * CurrentSelected, passes the recipe to RecipeView and marks it watched in CraftModule. Start
 * selects the first recipe if nothing is chosen yet. The rect getters give other code the screen
 * areas of these buttons.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    /// <summary>
    /// Окно крафта: список рецептов и RecipeView выбранного рецепта.
    /// </summary>
    public class CraftView : MonoBehaviour
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private RecipeView _recipeView;
        [SerializeField] private Button _recipeSample;

        /// <summary>
        /// Keyed by ProductId; Add throws if two recipes share a product id.
        /// </summary>
        private readonly Dictionary<string, Button> _recipeButtons = new Dictionary<string, Button>();
        private List<CraftRecipe> _recipes;
        private CraftModule _craftModule;

        public string CurrentSelected { get; private set; }

        private void Awake()
        {
            _craftModule = UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
            _closeButton.onClick.AddListener(() =>
            {
                SimpleUI.Instance.Hide<CraftView>();
                MasterAudio.PlaySound("GUI (1)");
            });

            _recipes = Definitions.GetAll<CraftRecipe>();
            foreach (var recipe in _recipes)
            {
                var recipeButton = Instantiate(_recipeSample, _recipeSample.transform.parent, false);
                // Clones start active even though the template is hidden at the end of Awake.
                recipeButton.gameObject.SetActive(true);
                ((Image) recipeButton.targetGraphic).sprite = Definitions.Get<GameItem>(recipe.ProductId).LoadIcon();
                var productId = recipe.ProductId;
                recipeButton.onClick.AddListener(() =>
                {
                    Select(productId);
                    MasterAudio.PlaySound("GUI (1)");
                });
                _recipeButtons.Add(productId, recipeButton);
            }

            _recipeSample.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Start follows Awake, so _recipes is filled here; an empty recipe list leaves nothing
            // selected.
            if (CurrentSelected == null && _recipes.Count > 0)
                Select(_recipes[0].ProductId);
        }

        private void Select(string productId)
        {
            CurrentSelected = productId;
            // Find returns null when no recipe has this id, and that null goes to SetModel.
            _recipeView.SetModel(_recipes.Find(r => r.ProductId == productId));
            _craftModule.MarkAsWatched(productId);
        }

        public RectTransform GetRectOf(string productId)
        {
            // Throws KeyNotFoundException for an id without a button.
            return _recipeButtons[productId].GetComponent<RectTransform>();
        }

        public RectTransform GetRectOfCraftButton()
        {
            return _recipeView.GetCraftButtonRect();
        }

        public RectTransform GetCloseButtonRect()
        {
            return _closeButton.GetComponent<RectTransform>();
        }
    }
}
