/*
 * Puts a humanoid into its dead state: it fires the Death animator trigger and switches off its AI
 * input, navigation agent and colliders. DieWithDestroy does the same and then removes the object
 * after a delay. The object is expected to carry an Animator and a NavMeshAgent. Either AI input
 * component may be absent.
 */
using Core.Character.AI;
using UnityEngine;
using UnityEngine.AI;

namespace Core.Character
{
    /// <summary>
    /// Смерть человекоподобного моба: триггер "Death" аниматора, ИИ (HumanoidInput или HumanoidTutorInput),
    /// агент и коллайдеры выключаются.
    /// </summary>
    public class DieController : MonoBehaviour, IDieController
    {
        public void Die()
        {
            GetComponent<Animator>().SetTrigger("Death");
            // The object may have either AI input component or neither, so each goes through the
            // null-tolerant Disable.
            Disable(GetComponent<HumanoidInput>());
            Disable(GetComponent<HumanoidTutorInput>());
            GetComponent<NavMeshAgent>().enabled = false;

            // Includes colliders on this object and on active children; colliders on inactive
            // children are not touched.
            foreach (var collider in GetComponentsInChildren<Collider>())
            {
                collider.enabled = false;
            }
        }

        public void DieWithDestroy(float delaySeconds)
        {
            Die();
            // For example, 3 removes the object three seconds after death, leaving time for the
            // death animation.
            Destroy(gameObject, delaySeconds);
        }

        private static void Disable(Behaviour behaviour)
        {
            if (behaviour != null)
            {
                behaviour.enabled = false;
            }
        }
    }
}
