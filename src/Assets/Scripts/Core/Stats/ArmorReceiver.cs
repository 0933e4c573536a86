/*
 * Rounds incoming damage after applying a reduction factor; with damageToChar at 0 the factor is
 * 1, so 12.6 returns 13.
 */
using UnityEngine;

namespace Core.Stats
{
    public class ArmorReceiver : MonoBehaviour, IArmorable
    {
        [SerializeField] private float _damageReducer = 0.05f;
        public float GetDamage(float value)
        {
            var damageToChar = 0f;
            var hpSent = Mathf.Round(value * (1 - _damageReducer * damageToChar / (1 + _damageReducer * damageToChar)));
            return hpSent;
        }
    }
}
