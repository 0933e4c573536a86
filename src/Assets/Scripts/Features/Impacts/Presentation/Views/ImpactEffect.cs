/*
 * Asks the shared EffectsManager to generate the inspector-chosen effect type at an impact's
 * position and rotation.
 */
using UnityEngine;

namespace Effects
{
    public class ImpactEffect : MonoBehaviour, IImpactEffect
    {
        [SerializeField] private EffectType _type;

        public void Impact(Vector3 pos, Vector3 rot)
        {
            EffectsManager.Instance.Generate(_type, pos, rot);
        }
    }
}
