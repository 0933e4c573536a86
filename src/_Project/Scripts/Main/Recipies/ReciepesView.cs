/*
 * A popup listing the recipes of one factory. The first ShowWithFabriques call runs Init, which
 * groups every recipe definition by FactoryID and remembers the background's original size and
 * position. Each call then rebuilds the rows, resizes the background starting from that original,
 * and asks SimpleUI to show the view.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Recipies
{
    public class ReciepesView : MonoBehaviour
    {
        [SerializeField] private Button _modalBlocker;
        [SerializeField] private Button _closeButton;
        [SerializeField] private OneReciepeView _reciepeView;
        [SerializeField] private RectTransform _backgroundRectTransform;
        [SerializeField] private Transform _contentParent;
        private readonly int _expandBackgroundCounter = 4;
        private Dictionary<string, List<FabriqueReciepes>> _reciepesByFabrique;
        private Vector2 _startPos;
        private Vector2 _startSize;
        /// <summary>
        /// Set by Init, so the close listeners and the grouping are added only once.
        /// </summary>
        private bool _inited;

        private void Init()
        {
            _modalBlocker.onClick.AddListener(() => { gameObject.SetActive(false); });
            _closeButton.onClick.AddListener(() => { gameObject.SetActive(false); });
            var reciepes = Definitions.GetAll<FabriqueReciepes>();
            _reciepesByFabrique = new Dictionary<string, List<FabriqueReciepes>>();
            foreach (var reciepe in reciepes)
            {
                if (!_reciepesByFabrique.ContainsKey(reciepe.FactoryID))
                    _reciepesByFabrique.Add(reciepe.FactoryID, new List<FabriqueReciepes>());
                _reciepesByFabrique[reciepe.FactoryID].Add(reciepe);
            }

            _startSize = _backgroundRectTransform.sizeDelta;
            _startPos = _backgroundRectTransform.anchoredPosition;
            _inited = true;
        }

        public void ShowWithFabriques(string fabriqueId)
        {
            if (!_inited) Init();

            // Destroys old rows from the last child backwards. Unity removes them at the end of
            // the frame, so they still count as children during this call.
            for (var i = _contentParent.childCount - 1; i >= 0; i--)
                Destroy(_contentParent.GetChild(i).gameObject);

            // Throws KeyNotFoundException for a factory id that has no recipes.
            var reciepes = _reciepesByFabrique[fabriqueId];
            var rootScale = GetComponentInParent<Canvas>().scaleFactor;
            // The row height in world units; dividing by the canvas scale factor below converts it
            // to canvas units.
            var y = _contentParent.GetComponent<GridLayoutGroup>().cellSize.y * _contentParent.transform.lossyScale.y;
            _backgroundRectTransform.sizeDelta = _startSize;
            _backgroundRectTransform.anchoredPosition = _startPos;
            var counter = 0;

            foreach (var reciepe in reciepes)
            {
                var viewInstance = Instantiate(_reciepeView, _contentParent, false);
                // Only the first four rows grow the background. Example: a row height of 200 world
                // units at scale factor 2 adds 100 height and shifts the background down 25 per
                // recipe, so four or more recipes add 400 and shift it 100.
                if (counter < _expandBackgroundCounter)
                {
                    _backgroundRectTransform.sizeDelta += new Vector2(0, y / rootScale);
                    _backgroundRectTransform.anchoredPosition -= new Vector2(0, y / 4f / rootScale);
                    counter++;
                }

                viewInstance.Setup(reciepe);
            }

            SingletonMonoBehaviour<SimpleUI>.Instance.Show<ReciepesView>();
        }
    }
}
