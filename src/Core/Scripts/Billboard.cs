/*
 * Copies the main camera's orientation every frame, so the object stays parallel to the screen.
 */
using UnityEngine;

namespace GALMEZA
{
    public class Billboard : MonoBehaviour
    {
        void Update () {
            transform.LookAt(transform.position + Camera.main.transform.rotation * Vector3.forward, Camera.main.transform.rotation * Vector3.up);
        }
    }
}
