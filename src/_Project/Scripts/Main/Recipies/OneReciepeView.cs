/*
 * Fills one recipe row: the first requirement's item icon and amount, the product's icon and
 * count, and the product's localized name.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Recipies
{
    public class OneReciepeView : MonoBehaviour
    {
        [SerializeField] private Image _fromImage;
        [SerializeField] private Text _fromCount;
        [SerializeField] private Image _toImage;
        [SerializeField] private Text _toCount;
        [SerializeField] private Text _resultName;

        public void Setup(FabriqueReciepes reciepe)
        {
            // Only the first requirement pair is shown. First throws if Requirements is empty.
            var ingredients = reciepe.Requirements.First();
            var item = Definitions.Get<GameItem>(ingredients.Key);
            _fromImage.sprite = item.LoadIcon();
            _fromCount.text = IntToStringCacher.GetString(ingredients.Value);

            // The product is looked up by ProductId, and its amount comes from the recipe's Count.
            var result = Definitions.Get<GameItem>(reciepe.ProductId);
            _toImage.sprite = result.LoadIcon();
            _toCount.text = IntToStringCacher.GetString(reciepe.Count);

            _resultName.text = GameLocalization.Localize(result.GetNameKey());
        }
    }
}
