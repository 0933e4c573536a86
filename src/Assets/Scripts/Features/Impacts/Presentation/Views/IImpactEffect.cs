using UnityEngine;

namespace Effects
{
    /// <summary>
    /// Эффект попадания.
    /// </summary>
    public interface IImpactEffect
    {
        void Impact(Vector3 point, Vector3 normal);
    }
}
