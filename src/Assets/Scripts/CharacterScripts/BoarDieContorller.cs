/*
 * Puts a boar into its dead state. It fires the IsDeath trigger and disables the SafetyInput AI,
 * the NavMeshAgent, the colliders and the island sound controller. It also swaps the minimap icon
 * to the death sprite with its rotation locked. DieWithDestroy does all this, then also disables
 * the minimap receiver and destroys the object after the given number of seconds.
 */
using MiniMap;
using UnityEngine;
using UnityEngine.AI;
using Core.Audio;
using Core.Character;

namespace Core.Character
{
    public class BoarDieContorller : MonoBehaviour, IDieController
    {
        public void Die()
        {
            GetComponent<Animator>().SetTrigger("IsDeath");
            GetComponent<AI.SafetyInput>().enabled = false;
            GetComponent<NavMeshAgent>().enabled = false;
            MiniMapReceiver miniMapReceiver = gameObject.GetComponent<MiniMapReceiver>();
            miniMapReceiver._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("neutral-death");
            miniMapReceiver._mapUnit._isLockRotation = true;
            miniMapReceiver.Reset();
            SetColliders(false);
            GetComponent<IslandObjectSoundController>().enabled = false;
        }

        public void DieWithDestroy(float destroyOfffset)
        {
            Die();
            gameObject.GetComponent<MiniMapReceiver>().enabled = false;
            Destroy(gameObject, destroyOfffset);
        }

        private void SetColliders(bool isEnabled)
        {
            // The includeInactive argument is the flag itself, so when disabling only colliders on
            // active objects are collected.
            Collider[] colliders = GetComponentsInChildren<Collider>(isEnabled);

            if (colliders == null)
                return;

            foreach (Collider c in colliders)
            {
                c.enabled = isEnabled;
            }
        }
    }
}
