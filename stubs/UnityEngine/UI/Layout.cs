// Engine stand-in: ScrollRect, LayoutGroup and GridLayoutGroup (UnityEngine.UI). At the end of each frame, once the
// destroyed objects are gone (where Unity lays out, before drawing), an active and enabled GridLayoutGroup places its
// active children: cells of cellSize, spacing apart, row by row from the upper left corner, as many to a row as fit its
// rect's width (Unity's defaults: upper left start corner and alignment, horizontal start axis, flexible constraint, no
// padding). Nothing is scrolled: drags handed to a ScrollRect are ignored.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private RectTransform _content;

        [SerializeField]
        private float _verticalNormalizedPosition;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = value; }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>Every grid made so far; the destroyed ones are dropped at each layout.</summary>
        private static readonly List<GridLayoutGroup> _grids = new List<GridLayoutGroup>();

        [SerializeField]
        private Vector2 _cellSize = new Vector2(100f, 100f);

        [SerializeField]
        private Vector2 _spacing;

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }

        public Vector2 spacing
        {
            get { return _spacing; }
            set { _spacing = value; }
        }

        static GridLayoutGroup()
        {
            Engine.FrameEnding += () =>
            {
                _grids.RemoveAll(g => g.IsDestroyed);
                foreach (var grid in _grids.ToArray())
                {
                    if (grid.isActiveAndEnabled)
                    {
                        grid.SetLayout();
                    }
                }
            };
        }

        public GridLayoutGroup()
        {
            _grids.Add(this);
        }

        /// <summary>Each child is anchored to the upper left corner and sized to a cell, as Unity's layout drives it.</summary>
        private void SetLayout()
        {
            var width = ((RectTransform)transform).rect.width;
            var columns = Mathf.Max(1, Mathf.FloorToInt((width + _spacing.x + 0.001f) / (_cellSize.x + _spacing.x)));
            var index = 0;
            foreach (var child in transform.Children)
            {
                if (!(child is RectTransform cell) || !child.gameObject.activeSelf)
                {
                    continue;
                }

                var x = (_cellSize.x + _spacing.x) * (index % columns);
                var y = (_cellSize.y + _spacing.y) * (index / columns);
                cell.anchorMin = Vector2.up;
                cell.anchorMax = Vector2.up;
                cell.sizeDelta = _cellSize;
                cell.anchoredPosition = new Vector2(x + _cellSize.x * cell.pivot.x, -y - _cellSize.y * (1f - cell.pivot.y));
                index++;
            }
        }
    }
}
