using UnityEngine;

namespace Core.Stats
{
    /// <summary>
    /// Характеристики, принимающие урон.
    /// </summary>
    public interface IStatsable
    {
        void ProceedDamage(float value, GameObject sender);
    }
}
