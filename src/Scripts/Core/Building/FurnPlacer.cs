/*
 * Two frames after start, casts a ray straight down from _rayOriginPoint and parents this object
 * to the first hit carrying a BuildUnit, so the furniture then moves with that piece.
 */
using UnityEngine;

namespace Core.Building
{
    public class FurnPlacer : MonoBehaviour
    {
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private Transform _rayOriginPoint;
        [SerializeField] private float _rayDistance = 0.5f;

        private System.Collections.IEnumerator Start()
        {
            yield return null;
            yield return null;
            BuildUnit build = null;
            // RaycastAll does not sort hits by distance, so first means array order.
            RaycastHit[] hits = Physics.RaycastAll(_rayOriginPoint.position, Vector3.down, _rayDistance, _layerMask, QueryTriggerInteraction.Collide);
            for (int i = 0; i < hits.Length; i++)
            {
                build = hits[i].transform.GetComponent<BuildUnit>();
                if (build == null) { continue; }
                transform.SetParent(hits[i].transform);
                break;
            }
        }
    }
}
