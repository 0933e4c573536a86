/*
 * Draws a filled sphere of the serialized radius at this object's position as a Scene view gizmo.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GizmosOnObject : MonoBehaviour
{
    [SerializeField] private float radius = 3f;

    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(transform.position, radius);
    }
}
