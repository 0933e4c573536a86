/*
 * Locates the SharedLogicXP component on the object tagged Player, polling once per second.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using UnityEngine;

namespace Core.Stats
{
    public class XPReceiver : MonoBehaviour
    {
        [SerializeField]
        XPReason _experienceReason;

        SharedLogicXP _sharedLogicXP;

        /// <summary>
        /// Waits a second before each lookup, including the first, and keeps polling until a tagged
        /// player carrying that component exists.
        /// </summary>
        private IEnumerator Start()
        {
            while (_sharedLogicXP == null)
            {
                yield return new WaitForSeconds(1);

                var player = GameObject.FindGameObjectWithTag("Player");
                if (player != null)
                {
                    _sharedLogicXP = player.GetComponent<SharedLogicXP>();
                }
            }
        }
    }
}
