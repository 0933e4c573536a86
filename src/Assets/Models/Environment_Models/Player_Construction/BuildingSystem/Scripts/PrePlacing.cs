/*
 * Drives the placement ghost for a building piece. Each frame it aims from the main camera and
 * moves itself to the hit point, or to a point in the air at full range. It then checks the
 * footprint through PlaceParameters and, on a left click, spawns the real piece at its own pose.
 * GetStability reports 100 while the spot is placeable and 0 otherwise, recomputed every frame.
 * _selfTrans is cached in OnEnable, and every later step depends on it.
 */
using UnityEngine;

namespace Core.Building
{
    public class PrePlacing : MonoBehaviour
    {
        [SerializeField] private GameObject _nextPlacingLevel;
        [SerializeField] private PlaceParameters _place;
        [SerializeField] private LayerMask _placingLayers;
        [SerializeField] private float _placeDistance = 30;

        private float _stability;
        private Transform _selfTrans;
        private RaycastHit _hit;

        private void OnEnable()
        {
            _selfTrans = transform;
        }

        private void OnDisable()
        {
            _selfTrans = null;
        }

        public float GetStability()
        {
            return _stability;
        }

        private void Update()
        {
            _stability = 0;
            Transform camTrans = Camera.main.transform;
            // Only the camera's yaw is kept, so the ghost stays upright: a camera pitched 30° down
            // at yaw 90 gives rotation (0, 90, 0).
            Quaternion newRotation = Quaternion.Euler(Vector3.up * camTrans.eulerAngles.y);
            Ray ray = new Ray(camTrans.position, camTrans.forward);

            if (Physics.Raycast(ray, out _hit, _placeDistance, _placingLayers, QueryTriggerInteraction.Ignore))
            {
                MoveToNewPos(_hit.point + _place.GetOffsetPos(), newRotation);
            }
            else
            {
                Vector3 newPos = camTrans.position + camTrans.forward * _placeDistance;
                MoveToNewPos(newPos, newRotation);
                // A miss leaves stability at 0, so nothing can be built in mid-air.
                return;
            }

            // The volume test runs after the move, so it checks the new pose.
            if (!_place.CheckVolume(_selfTrans))
            {
                return;
            }

            _stability = 100;

            if (Input.GetMouseButtonDown(0))
            {
                Build();
            }
        }

        private void MoveToNewPos(Vector3 newPos, Quaternion newRot)
        {
            _selfTrans.position = newPos;
            _selfTrans.rotation = newRot;
        }

        public void Build()
        {
            var tempRealBuild = Instantiate(_nextPlacingLevel);
            tempRealBuild.transform.position = _selfTrans.position;
            tempRealBuild.transform.rotation = _selfTrans.rotation;
            // Finished pieces are parented under the object tagged MainRaft; without one they stay
            // at the scene root.
            var mainRaft = GameObject.FindGameObjectWithTag("MainRaft");
            var parent = mainRaft == null ? null : mainRaft.transform;
            tempRealBuild.transform.SetParent(parent);
        }
    }
}
