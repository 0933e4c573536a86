// Stands in for MasterAudio (DarkTonic.MasterAudio, a paid asset): plays nothing; keeps the volumes it is given and
// the instance in the scene. LoadSingletone is the project's own addition to the asset.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        private static MasterAudio _instance;

        /// <summary>The MasterAudio in the scene (set when it wakes), else null.</summary>
        public static MasterAudio Instance => _instance;

        public static float MasterVolumeLevel { get; set; } = 1f;

        public static float PlaylistMasterVolume { get; set; } = 1f;

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
        }

        /// <summary>Creates a GameObject "MasterAudio" with the component, kept when another scene loads.</summary>
        public static void LoadSingletone()
        {
            var go = new GameObject("MasterAudio");
            go.AddComponent<MasterAudio>();
            DontDestroyOnLoad(go);
        }

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, double? timeToSchedule = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
        }

        public static void PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedule = null, bool isChaining = false,
            bool isSingleSubscribedPlay = false)
        {
        }

        public static void PlaySound3DFollowTransform(string sType, Transform sourceTrans)
        {
        }
    }
}
