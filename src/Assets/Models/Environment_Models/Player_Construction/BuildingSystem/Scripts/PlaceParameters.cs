/*
 * Describes the footprint a building piece needs and tests whether it is free: CheckVolume places
 * each configured box at the target transform and asks physics for overlaps, and GetOffsetPos
 * supplies the shift added to the aim point when placing.
 */
using UnityEngine;

namespace Core.Building
{
    [System.Serializable]
    public class PlaceParameters
    {
        [SerializeField] private LayerMask _checkLayers;
        [SerializeField] private Vector3 _offsetPos;
        [SerializeField] private BoxCollider[] _colliders;

        /// <summary>
        /// Returns true when no box overlaps a non-trigger collider in _checkLayers; an empty box
        /// array also returns true.
        /// </summary>
        public bool CheckVolume(Transform placeTrans)
        {
            bool isBuild = true;

            for (int i = 0; i < _colliders.Length; i++)
            {
                // The box center is rotated into world space but not scaled; for example, center
                // (0, 1, 0) under a 90° yaw still sits 1 unit above the position.
                Vector3 worldPos = placeTrans.position + placeTrans.TransformDirection(_colliders[i].center);
                Vector3 halfSize = _colliders[i].size * 0.5f;
                Quaternion rotation = placeTrans.rotation;

                if (Physics.CheckBox(worldPos, halfSize, rotation, _checkLayers, QueryTriggerInteraction.Ignore))
                {
                    isBuild = false;
                    break;
                }
            }

            return isBuild;
        }

        public Vector3 GetOffsetPos()
        {
            return _offsetPos;
        }
    }
}
