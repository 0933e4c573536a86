/*
 * Gives an object a slight random tilt once at start, adding up to ±0.1 degrees per axis to its
 * local rotation.
 */
using UnityEngine;

namespace Core.Building
{
    public class SimpleRotator : MonoBehaviour
    {
        private void Start()
        {
            //Simple hack implementation
            var rot = Vector3.zero;
            rot.x = Random.Range(-0.1f, 0.1f);
            rot.y = Random.Range(-0.1f, 0.1f);
            rot.z = Random.Range(-0.1f, 0.1f);
            transform.localEulerAngles += rot;
        }
    }
}
