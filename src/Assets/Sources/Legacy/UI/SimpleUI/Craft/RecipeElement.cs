/*
 * Fills one ingredient cell from a RecipeElementModel, showing owned against needed counts; a null
 * model deactivates the cell and returns before touching the icon.
 */
using SimpleUI.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Craft
{
    /// <summary>
    /// Ячейка ингредиента в RecipeView: иконка и "есть/нужно"; без модели ячейка скрыта.
    /// </summary>
    public class RecipeElement : MonoBehaviour
    {
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _countLabel;

        public void SetModel(RecipeElementModel model)
        {
            gameObject.SetActive(model != null);
            if (model == null)
                return;

            _icon.sprite = model.Item.LoadIcon();
            _countLabel.text = $"{model.OwnedCount}/{model.NeededCount}";
            // Example: 3 owned of 5 needed shows 3/5 in red; 5 or more owned shows white.
            _countLabel.color = model.OwnedCount >= model.NeededCount ? RaftColors.White : RaftColors.Red;
        }
    }
}
