using UnityEngine;

namespace GALMEZA
{
    /// <summary>
    /// Проверка, попадает ли цель в поле зрения.
    /// </summary>
    public static class InFOV
    {
        /// <summary>
        /// Цель в конусе зрения шириной angleDeg градусов вокруг направления взгляда self.
        /// </summary>
        public static bool IsInFOVInAngles(this Transform self, Transform target, float angleDeg)
        {
            return Vector3.Angle(self.forward, target.position - self.position) <= angleDeg * 0.5f;
        }
    }
}
