/*
 * SetAngle, when called, copies a serialized Euler angle onto the object's world rotation.
 */
using UnityEngine;

namespace Core.Building
{
    public class PermanentRotation : MonoBehaviour
    {
        [SerializeField] private Vector3 _permanentAngle;

        public void SetAngle() {
            transform.eulerAngles = _permanentAngle;
        }
    }
}
