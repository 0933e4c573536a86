// Engine stand-in: UnityEngine.AudioSource keeps the settings it is given; no sound is played.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        /// <summary>0 plays the clip in 2D, 1 fully in 3D.</summary>
        public float spatialBlend { get; set; }

        public void Play()
        {
        }
    }
}
