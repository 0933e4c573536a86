using UnityEngine;

namespace Core
{
    /// <summary>
    /// Объект, которому можно нанести урон.
    /// </summary>
    public interface IDamageable
    {
        void Damage(float value, GameObject sender);
        bool CanBeDamaged();
        bool CanBeCritical();
    }
}
