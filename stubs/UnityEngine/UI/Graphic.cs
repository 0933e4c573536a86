// Engine stand-in: the uGUI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text keep their color,
// sprite, fill and text; nothing is drawn. A graphic with raycastTarget (true by default) is hit by the EventSystem's
// raycast where its rect is.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        [SerializeField]
        private bool _raycastTarget = true;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public bool raycastTarget
        {
            get { return _raycastTarget; }
            set { _raycastTarget = value; }
        }

        /// <summary>The RectTransform of the object (its transform when that is one).</summary>
        public RectTransform rectTransform => GetComponent<RectTransform>() ?? transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite _sprite;

        [SerializeField]
        private Material _material;

        [SerializeField]
        private float _fillAmount = 1f;

        [SerializeField]
        private bool _fillClockwise = true;

        [SerializeField]
        private bool _preserveAspect;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public Material material
        {
            get { return _material; }
            set { _material = value; }
        }

        /// <summary>Kept between 0 and 1, as in Unity.</summary>
        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public bool fillClockwise
        {
            get { return _fillClockwise; }
            set { _fillClockwise = value; }
        }

        public bool preserveAspect
        {
            get { return _preserveAspect; }
            set { _preserveAspect = value; }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = string.Empty;

        /// <summary>Null is kept as an empty string, as in Unity.</summary>
        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
