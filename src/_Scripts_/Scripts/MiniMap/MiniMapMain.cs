/*
 * Places UI markers on a minimap around an origin marker, rotated by the origin's yaw. MiniMapMain
 * sets itself as the static Instance in Awake, measures its RectTransform and keeps a list of
 * registered MiniMapUnit entries. Each frame it asks every unit to reposition itself relative to
 * the origin. Each unit builds its own Image under a parent and hides it beyond a show distance;
 * it can also show an edge pointer toward targets that are out of range. When enabled, MiniMapMain
 * waits for a main camera and gives it a MiniMapReceiver flagged as origin if it lacks one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MiniMap
{
    /// <summary>
    /// Serialized marker settings plus runtime UI state. SetRectTrans does nothing until SetTrans
    /// has supplied a world transform and CreateRectTrans has built the UI object, and
    /// CreateRectTrans reads MiniMapMain.Instance, so the map's Awake must have run first.
    /// </summary>
    [System.Serializable]
    public class MiniMapUnit
    {
        [SerializeField]public bool _isLockRotation;
        [SerializeField]private bool _drawPointer;
        [SerializeField]public Sprite _sprite;
        [SerializeField]private Sprite _pointerSprite;

        [SerializeField] private Vector2 _size = Vector2.one * 50;
        [SerializeField] private Vector2 _pointerSize = Vector2.one * 50;
        private Transform _unitTrans;
        private Vector2 _newPos;
        private Vector2 _deltaPos;
        private Vector3 _oldPos;
        private RectTransform _rectTrans;
        private float _showSqrtRadius;
        private float _showRadius;
        private UnityEngine.UI.Image _image;
        private UnityEngine.UI.Image _pointerImage;
        private RectTransform _pointerTrans;
        private Color _pointerColor;
        private float _pointerColorAlpha;
        private Vector2 _oldPointerPos;
        private float _pointerSqrtRadius;
        private float _pointerRadius;

        public float SqrMagnitude;

        public void CreateRectTrans(Transform parent, Material mat, Vector2 center, float size)
        {
            // With no sprite assigned, the icon of the first ToolsGameItem definition is used.
            if (_sprite == null)
            {
                _sprite = ConcreteSharedLogic.src.Items.Definitions.GetAll<ConcreteSharedLogic.src.Items.ToolsGameItem>()[0].LoadIcon();
            }

            var newGO = new GameObject(string.Empty);
            _rectTrans = newGO.AddComponent<RectTransform>();

            _rectTrans.SetParent(parent);
            // Sizes are multiplied by the canvas scale factor captured in MiniMapMain.Awake.
            _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _size.x * MiniMapMain.Instance.ScaleFactor);
            _rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _size.y * MiniMapMain.Instance.ScaleFactor);
            _image = _rectTrans.gameObject.AddComponent<UnityEngine.UI.Image>();
            _image.sprite = _sprite;
            _image.material = mat;
            _image.raycastTarget = false;
            // These values are written to the passed material itself, so every image sharing that
            // material sees the latest radius, fade band and center.
            mat.SetFloat("_Radius", size * 0.7f);
            mat.SetFloat("_ToAlphaLength", size * 0.3f);
            mat.SetVector("_CenterPos", center);
            _image.preserveAspect = true;

            // The threshold is compared against squared world distance, yet it adds the marker's
            // unsquared sizeDelta diagonal: with SqrRadiusToShow 400 and a 50x50 marker at scale
            // factor 1 it is about 470.7, and _showRadius about 21.7.
            _showSqrtRadius = MiniMapMain.Instance.SqrRadiusToShow + Mathf.Sqrt((_rectTrans.sizeDelta.x * _rectTrans.sizeDelta.x) + (_rectTrans.sizeDelta.y * _rectTrans.sizeDelta.y));
            _showRadius = Mathf.Sqrt(_showSqrtRadius);

            // The pointer is a child of the marker, starting hidden and fully transparent white.
            if (_drawPointer)
            {
                var newGO1 = new GameObject("pointer");
                var rectTransPointer = newGO1.AddComponent<RectTransform>();
                rectTransPointer.SetParent(_rectTrans);
                var image = rectTransPointer.gameObject.AddComponent<UnityEngine.UI.Image>();
                image.raycastTarget = false;
                image.sprite = _pointerSprite;
                _pointerImage = image;
                _pointerTrans = rectTransPointer;
                _pointerTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _pointerSize.x * MiniMapMain.Instance.ScaleFactor);
                _pointerTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _pointerSize.y * MiniMapMain.Instance.ScaleFactor);
                _pointerColor = Color.white;
                _pointerColor.a = 0;
                _pointerImage.enabled = false;
                _pointerImage.preserveAspect = true;
                _pointerSqrtRadius = MiniMapMain.Instance.SqrRadiusToShow + Mathf.Sqrt((_pointerTrans.sizeDelta.x * _pointerTrans.sizeDelta.x) + (_pointerTrans.sizeDelta.y * _pointerTrans.sizeDelta.y));
                _pointerRadius = Mathf.Sqrt(_pointerSqrtRadius);
            }
        }

        public void SetTrans(Transform trans)
        {
            _unitTrans = trans;
        }

        public void DeleteRectTrans()
        {
            if (_rectTrans != null)
            {
                UnityEngine.Object.Destroy(_rectTrans.gameObject);
            }
        }

        public void SetRectTrans(MiniMapUnit originUnit, Vector2 offsetPos, float scale)
        {
            if (originUnit == null || originUnit._unitTrans == null || _unitTrans == null || _rectTrans == null)
            {
                return;
            }

            // The show test uses the full 3D squared distance, height included, while the
            // placement below uses only x and z.
            SqrMagnitude = (originUnit._unitTrans.position - _unitTrans.position).sqrMagnitude;
            var show = SqrMagnitude <= _showSqrtRadius;
            if (_image != null)
            {
                _image.enabled = show;
            }
            // Hidden markers without a pointer need no position update.
            if (!show && !_drawPointer)
            {
                return;
            }

            float rotationToRad = originUnit._unitTrans.eulerAngles.y * Mathf.Deg2Rad;

            Vector2 pos = new Vector2(_unitTrans.position.x, _unitTrans.position.z);
            Vector2 origPos = new Vector2(originUnit._unitTrans.position.x, originUnit._unitTrans.position.z);
            _deltaPos = pos - (origPos);

            if (_drawPointer)
            {
                // In pointer mode, targets beyond the show radius are pinned to its edge so the
                // marker stays inside the map.
                _deltaPos = Vector3.ClampMagnitude(_deltaPos, _showRadius);
            }

            // Rotates the world offset by the origin's yaw so the map turns with the origin: at
            // yaw 90 a target straight along +z, offset (0, 1), maps to (-1, 0), to the left.
            _newPos.x = _deltaPos.x * Mathf.Cos(rotationToRad) - _deltaPos.y * Mathf.Sin(rotationToRad);
            _newPos.y = _deltaPos.y * Mathf.Cos(rotationToRad) + _deltaPos.x * Mathf.Sin(rotationToRad);
            // The scale converts world units to map units; Update passes _scale and the negative
            // half of the map's size as the offset.
            _newPos *= scale;

            _rectTrans.localPosition = (_newPos + offsetPos);
            if (_isLockRotation)
            {
                _rectTrans.localEulerAngles = Vector3.zero;
            }
            else
            {
                // Unlocked markers turn by the signed yaw difference between this unit and the
                // origin, kept within -180 to 180 degrees.
                _rectTrans.localEulerAngles = Mathf.DeltaAngle(_unitTrans.transform.eulerAngles.y, originUnit._unitTrans.eulerAngles.y) * Vector3.forward;
            }

            if (_drawPointer)
            {
                if (_pointerImage.enabled)
                {

                    // The pointer is shifted outward along the marker's direction by (scale *
                    // _pointerRadius - magn): with scale 5, _pointerRadius 21.7 and the marker 60
                    // units from center, the shift is 48.5.
                    var xz = _rectTrans.anchoredPosition.normalized;
                    var magn = _rectTrans.anchoredPosition.magnitude;
                    _pointerTrans.anchoredPosition = ((xz) * (scale * _pointerRadius - magn));
                }

                // Alpha ramps from 0 at the pointer threshold up to 1 at one and a half times it;
                // Lerp clamps outside that range. With a threshold of 400 and a squared distance
                // of 500, alpha is 0.5.
                _pointerColor.a = Mathf.Lerp(0, 1, ((SqrMagnitude - _pointerSqrtRadius) / (_pointerSqrtRadius * 0.5f)));
                // Only enabled here, never disabled in this method; once shown, the pointer stays
                // on until UnenablePointer.
                if (!show)
                {
                    _pointerImage.enabled = true;
                }
                _pointerImage.color = _pointerColor;

                if (_pointerImage.enabled)
                {
                    // The angle from straight up to the marker's position, less the marker's own
                    // rotation inherited by the child pointer, aims the pointer at the target.
                    var enumerator = Vector2.SignedAngle(Vector2.up, _rectTrans.anchoredPosition);
                    _pointerTrans.localEulerAngles = (Vector3.forward * enumerator) - _rectTrans.localEulerAngles;
                }
            }

        }

        /// <summary>
        /// Turns pointer mode off permanently, but only when a pointer image was created.
        /// </summary>
        public void UnenablePointer()
        {
            if (_pointerImage)
            {
                _pointerImage.enabled = false;
                _drawPointer = false;
            }
        }
    }
    public class MiniMapMain : MonoBehaviour
    {
        [SerializeField]
        private float _scale = 5.0f;

        [SerializeField]
        public Material _materialForMiniMapUnit;

        /// <summary>
        /// Entries may be null; Update skips them.
        /// </summary>
        private List<MiniMapUnit> _units = new List<MiniMapUnit>();

        public Vector2 Center;
        public float Radius;
        public float ScaleFactor;

        [System.NonSerialized]
        public float SqrRadiusToShow;

        private MiniMapUnit _originUnit;
        private RectTransform _rectTrans;
        private Vector2 _offsetPos;

        /// <summary>
        /// Last MiniMapMain to wake overwrites this; units read it while building their UI.
        /// </summary>
        public static MiniMapMain Instance;
        private void Awake()
        {
            Instance = this;

            _rectTrans = GetComponent<RectTransform>();
            // Requires a Canvas among the parents; its scale factor must be stored before
            // RectTransformToScreenSpace runs, which divides by it through Instance.
            ScaleFactor = transform.GetComponentInParent<Canvas>().scaleFactor;
            Center = RectTransformToScreenSpace(_rectTrans);
            Radius = _rectTrans.rect.width * 0.5f;
            _offsetPos.x = _rectTrans.rect.width * 0.5f;
            _offsetPos.y = _rectTrans.rect.height * 0.5f;

            // SqrRadiusToShow is the square of the world distance whose scaled position reaches
            // the map's edge: width 200 gives Radius 100, divided by _scale 5 gives 20, squared
            // gives 400.
            SqrRadiusToShow = Radius / _scale;
            SqrRadiusToShow *= SqrRadiusToShow;
        }

        private void OnEnable()
        {
            StartCoroutine(CheckCamera());
        }

        /// <summary>
        /// Polls once per frame until Camera.main exists, makes sure it has one receiver, then
        /// stops; it runs again on every OnEnable.
        /// </summary>
        IEnumerator CheckCamera()
        {
            while (true)
            {
                if (Camera.main != null)
                {
                    var receiver = Camera.main.gameObject.GetComponent<MiniMapReceiver>();
                    if (receiver == null)
                    {
                        var res = Camera.main.gameObject.AddComponent<MiniMapReceiver>();
                        res._isOrigin = true;
                        res._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("pers");
                    }
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Returns the rect's lower-left corner relative to screen center, divided into canvas
        /// units.
        /// </summary>
        private static Vector2 RectTransformToScreenSpace(RectTransform transform)
        {
            Vector2 size;
            Rect rect = transform.rect;
            size = Vector2.Scale(rect.size, transform.lossyScale);
            Vector2 pos = ((Vector2)transform.position - (size * 0.5f));
            pos.x += -Screen.width * 0.5f;
            pos.y += -Screen.height * 0.5f;
            pos /= Instance.ScaleFactor;
            return pos;
        }

        void Update()
        {
            // Nothing moves until SetNewOrigin has supplied an origin.
            if (_originUnit == null)
            {
                return;
            }
            for (int i = 0; i < _units.Count; i++)
            {
                var unit = _units[i];
                if (unit == null)
                {
                    continue;
                }
                unit.SetRectTrans(_originUnit, -_offsetPos, _scale);
            }
        }

        public void AddToMarkersList(MiniMapUnit unit)
        {
            _units.Add(unit);
        }

        public void RemoveFromMarkersList(MiniMapUnit unit)
        {
            _units.Remove(unit);
        }

        public void SetNewOrigin(MiniMapUnit unit)
        {
            _originUnit = unit;
        }
    }
}
