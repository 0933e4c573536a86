/*
 * Starts a dissolve-and-destroy on this object when DestroyThis is called, lasting TerminateSpeed
 * seconds.
 */
using UnityEngine;

namespace Core.Environments
{
    public class TreeBreaker : MonoBehaviour, IDestoryable
    {
        public float TerminateSpeed = 0.75f;

        public void DestroyThis()
        {
            gameObject.AddComponent<Terminator>().Setup(TerminateSpeed);
        }
    }
}
