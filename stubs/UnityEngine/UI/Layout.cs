// Engine stand-in: ScrollRect, LayoutGroup and GridLayoutGroup (UnityEngine.UI) keep their settings; nothing is laid
// out or scrolled, and drags handed to a ScrollRect are ignored.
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
        [SerializeField]
        private Vector2 _cellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }
    }
}
