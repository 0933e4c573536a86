/*
 * Drives a screen-dimming overlay with a hole over a chosen RectTransform. Awake caches the
 * overlay material, the canvas scale factor and the hole's base size. ActivateHole moves and
 * scales the hole object and sends the radius and centre to the material's shader. DeactivateHole
 * only hides the hole object.
 */
using UnityEngine;

namespace SimpleUI
{


    public class ModalBlockerUI : MonoBehaviour
    {
        [SerializeField] private GameObject _hole;

        private Rect _holeRect;

        private RectTransform _holeRectTransform;
        private float _defaultRadius;

        [SerializeField] private Material _mat;

	    private float _scaleFactor;

        void Awake()
        {
            // The material is taken from this object's Image, replacing any value set in the
            // inspector.
            _mat = GetComponent<UnityEngine.UI.Image>().material;
	        _scaleFactor = GetComponentInParent<Canvas>().scaleFactor;
            _holeRectTransform = _hole.GetComponent<RectTransform>();
            _holeRect = _hole.GetComponent<RectTransform>().rect;
            // For example, a 100x80 hole gives 100. A 200x50 target then gives a radius of 50 and
            // a scale of 0.5.
            _defaultRadius = Mathf.Max(_holeRect.width, _holeRect.height);
        }

        public void ActivateHole(RectTransform rectTransform, float modalblockKoeff = 1f)
        {
            ActivateHole(rectTransform, GetRectCenterWorldSpace(rectTransform),
	            Mathf.Min(rectTransform.rect.width, rectTransform.rect.height),modalblockKoeff);
        }

        void ActivateHole(RectTransform rectTr, Vector3 pos, float radius, float modalBlockKoeff)
        {
            _hole.SetActive(true);
            _hole.transform.position = pos;
			_hole.transform.localScale = Vector3.one * radius / _defaultRadius;
            // The shader radius uses the target's larger side times the factor, while the hole
            // object's scale uses the smaller side.
            _mat.SetFloat("_Radius", Mathf.Max(rectTr.rect.width, rectTr.rect.height)*modalBlockKoeff);
	        _mat.SetFloat("_ToAlphaLength", Mathf.Max(rectTr.rect.width, rectTr.rect.height)*modalBlockKoeff);
            _mat.SetVector("_CenterPos", RectTransformToScreenSpace(_holeRectTransform));
             
            
        }

        public void DeactivateHole()
        {
            _hole.SetActive(false);
        }
        
        public Vector3 GetRectCenterWorldSpace(RectTransform rectTransform)
		{
			// rect.center is the offset from the pivot in local units, so it is multiplied by the
			// canvas scale factor before being added.
			return rectTransform.transform.position + (Vector3)rectTransform.rect.center * _scaleFactor;
		}
		
		public Vector2 RectTransformToScreenSpace(RectTransform transform)
	    {
		    Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
		    Vector2 pivot = transform.position;
		    // The result is measured from the screen centre in canvas units. On a 1920x1080 screen
		    // with scale 2, a position of (1160,540) gives (100,0).
		    pivot.x +=- Screen.width / 2f;
		    pivot.y +=- Screen.height / 2f;
		    pivot /= _scaleFactor;
		    return pivot;
	    }
		
		public Vector2 GetRectCenterWorldSpace2(RectTransform rectTransform)
	    {
		    Vector2 size = Vector2.Scale(rectTransform.rect.size, transform.lossyScale);
		    Vector2 pivot = rectTransform.transform.position;
		    pivot.x +=- Screen.width / 2f;
		    pivot.y +=- Screen.height / 2f;
		    pivot /= _scaleFactor;
		    return pivot;
	    }
    }
}
