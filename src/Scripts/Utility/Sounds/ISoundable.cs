using UnityEngine;

namespace Core.Pooling
{
    /// <summary>
    /// Источник звука.
    /// </summary>
    public interface ISoundable
    {
        void PlaySound();
        void PlaySound(Vector3 position);
    }
}
