/*
 * Plays a one-off build-in effect: Start runs as a coroutine that ramps the material's
 * _preBuildBlend from 0 to 1 over about one second, then deactivates the object.
 */
using System.Collections;
using UnityEngine;

namespace Core.Building
{
    public class PretyBuilder : MonoBehaviour
    {
        private IEnumerator Start()
        {
            MeshRenderer tempMeshRenderer = GetComponent<MeshRenderer>();
            float blend = 0;

            while (blend <= 1)
            {
                blend += Time.deltaTime;
                tempMeshRenderer.material.SetFloat("_preBuildBlend", Mathf.Lerp(0, 1, blend));
                yield return null;
            }

            gameObject.SetActive(false);
        }
    }
}
