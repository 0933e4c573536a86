/*
 * Handles hits on an object. Unless the shared player stats report death, it brings up the damage
 * display from the SimpleUI singleton and passes the amount and sender on to the object's
 * IStatsable component.
 */
using SimpleUI;
using UnityEngine;

namespace Core.Stats
{
    [RequireComponent(typeof(IStatsable))]
    public class DamageReceiver : MonoBehaviour, IDamageable
    {
        IStatsable _playerStats;
        SharedLogicPlayerStats _sharedLogicStats;
        ShowDamageUI _showDamage;

        private void Start()
        {
            _playerStats = GetComponent<IStatsable>();
            // This may stay null, in which case Damage skips the death check.
            _sharedLogicStats = GetComponent<SharedLogicPlayerStats>();
        }

        public virtual void Damage(float value, GameObject sender)
        {
            if (_sharedLogicStats != null && _sharedLogicStats.IsDied())
                return;

            _showDamage = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Get<ShowDamageUI>();
            // If Get finds no panel, the singleton is asked to Show one; otherwise the found
            // panel's own Show runs.
            if (_showDamage == null)
            {
                SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<ShowDamageUI>();
            }
            else
            {
                _showDamage.Show();
            }
            
            _playerStats.ProceedDamage(value,sender);
        }

        public bool CanBeDamaged() {
            return true;
        }

        public bool CanBeCritical() {
            return false;
        }
    }
}
