/*
 * Plays the MasterAudio group set for a hit or for an extraction at this object's transform,
 * unless the component is disabled or that group name is empty.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// Звуки объекта острова (группы MasterAudio). Выключенный контроллер молчит.
    /// </summary>
    public class IslandObjectSoundController : MonoBehaviour, IImpactSound
    {
        [SerializeField] private string _hitedSound;
        [SerializeField] private string _extractSound;

        public void PlaySingle(SoundType type)
        {
            if (!enabled)
            {
                return;
            }

            // Any type other than Hited picks the extract sound.
            var sound = type == SoundType.Hited ? _hitedSound : _extractSound;
            if (string.IsNullOrEmpty(sound))
            {
                return;
            }

            MasterAudio.PlaySound3DAtTransform(sound, transform);
        }
    }
}
