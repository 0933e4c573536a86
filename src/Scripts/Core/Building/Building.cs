using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Корень постройки (плота): пересчитывает прочность всех её частей.
    /// </summary>
    public class Building : MonoBehaviour
    {
        /// <summary>
        /// Сначала пересчитывает прочность всех частей, затем разрушает слишком слабые.
        /// </summary>
        public void CalcStability()
        {
            var stabilities = GetComponentsInChildren<Stability>();

            foreach (var stability in stabilities)
            {
                stability.CalculateStability(false);
            }

            foreach (var stability in stabilities)
            {
                stability.DestroyIfLowStability();
            }
        }
    }
}
