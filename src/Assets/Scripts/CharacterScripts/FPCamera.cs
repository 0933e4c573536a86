/*
 * Places a camera for a first-person view. Init caches the origin transform, the camera transform,
 * Camera.main and the Animator found on the origin or its parents. PosChange needs those cached
 * values. PosChange sets the culling mask, copies the origin's rotation without roll and applies
 * the Animator's deltaRotation. It then places the camera at the origin plus an offset along the
 * origin's own axes.
 */
using UnityEngine;

namespace Core.Character
{
    [System.Serializable]
    public class FPCamera
    {
        [SerializeField] private Vector3 _camOffset;
        [SerializeField] private LayerMask _camLayers;

        private Transform _originTrans;
        private Transform _camTrans;
        private Camera _mainCam;
        private Animator _anim;

        public void Init(Transform originTrans, Transform camTrans)
        {
            _originTrans = originTrans;
            _camTrans = camTrans;
            _mainCam = Camera.main;
            _anim = _originTrans.GetComponentInParent<Animator>();
        }

        public void PosChange()
        {
            _mainCam.cullingMask = _camLayers;
            _camTrans.rotation = _originTrans.rotation;
            Vector3 t = _camTrans.eulerAngles;
            // Zeroing z removes roll, so the view stays level when the origin tilts sideways.
            t.z = 0;
            _camTrans.rotation = Quaternion.Euler(t) * _anim.deltaRotation;
            // The offset is in the origin's local axes. For example, (0, 0, 0.1) moves the camera
            // 0.1 units along the origin's forward.
            _camTrans.position = _originTrans.position +
                _originTrans.TransformDirection(_camOffset);
        }
    }
}
