/*
 * Stores game settings in PlayerPrefs in two tiers: setters write staged values under the setting
 * name plus "_preset", and ApplySettings copies each staged value to the key named by the setting
 * alone, which the getters read. On first run a device score picks one of three presets, which is
 * staged once and guarded by a stored flag. Applying also saves shared game state and sets the
 * engine quality level. It then pushes the sound level into MasterAudio and raises
 * onSettingsUpdated for subscribers.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Settings
{
    public class SettingsController
    {
        /// <summary>
        /// Member names double as PlayerPrefs keys through ToString(), so renaming a member orphans
        /// values already stored under the old name.
        /// </summary>
        public enum SettingsType
        {
            GlobalSettings,
            Sensetivity,
            SoundLevel,
            LanguageNumber,
            Postprocessing,
            FpsLock
        }

        /// <summary>
        /// One bundle of defaults; Quality is an engine quality index in the 0..5 range that
        /// ApplySettings clamps to.
        /// </summary>
        private class SettingsPreset
        {
            public int Quality;
            public int Sensetivity;
            public float SoundLevel;
        }
        /// <summary>
        /// Indexed 0..2 by SetDeafultOptions, weakest device first.
        /// </summary>
        private static List<SettingsPreset> _presets = new List<SettingsPreset>()
        {
            new SettingsPreset
            {
                Quality = 0,
                Sensetivity = 5,
                SoundLevel = 1f
            },
            new SettingsPreset
            {
                Quality = 2,
                Sensetivity = 5,
                SoundLevel = 1f
            },
            new SettingsPreset
            {
                Quality = 5,
                Sensetivity = 5,
                SoundLevel = 1f
            },
        };

        /// <summary>
        /// Pixel count of a 1920x1080 screen, compared against the current resolution in
        /// CheckAndroidDevicePower.
        /// </summary>
        private static double _counterOfFullHDPixels = 1920 * 1080 * 1;

        /// <summary>
        /// Starts as an empty delegate so it can be invoked with no subscribers attached.
        /// </summary>
        public static Action onSettingsUpdated = () => { };

        public static void SetDeafultOptions()
        {
            // The flag is written at the end, so defaults are staged only once; later calls return
            // without touching the player's choices.
            if (PlayerPrefs.GetInt("IsQualityOverrided", 0) == 1)
            {
                return;
            }

            int level = 2;

            // The score of 0..3 minus one, clamped: score 3 selects preset 2 (Quality 5), score 2
            // selects preset 1 (Quality 2), and score 1 or 0 selects preset 0 (Quality 0).
            level = Mathf.Clamp(CheckAndroidDevicePower() - 1, 0, 2);

            SettingsPreset currentPreset = _presets[level];
            SetSettingsByType(SettingsType.GlobalSettings, currentPreset.Quality);
            SetSettingsByType(SettingsType.Sensetivity, currentPreset.Sensetivity);
            SetSettingsByType(SettingsType.SoundLevel, currentPreset.SoundLevel);
            // The earlier calls only stage values; LanguageNumber also runs ApplySettings, so
            // putting it last commits the whole staged preset.
            SetSettingsByType(SettingsType.LanguageNumber, (int) GameLocalization.GetDefaultLanguage());

            PlayerPrefs.SetInt("IsQualityOverrided", 1);
        }

        /// <summary>
        /// Adds one point for each check passed: SDK_INT of at least 6, a shader level of at least
        /// 35, and a screen of at most full-HD pixel count, giving a score of 0..3.
        /// </summary>
        private static int CheckAndroidDevicePower()
        {
            int counter = 0;

            AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION");
            counter = (version.GetStatic<int>("SDK_INT") < 6) ? counter : counter + 1;
            counter = (SystemInfo.graphicsShaderLevel < 35) ? counter : counter + 1;
            var resolution = Screen.currentResolution;
            counter = (resolution.height * Screen.currentResolution.width > _counterOfFullHDPixels) ? counter : counter + 1;
            return counter;
        }


        /// <summary>
        /// Writes only the staged "_preset" key, and getters see the value after ApplySettings. For
        /// LanguageNumber the apply happens right here, so subscribers are notified once inside
        /// ApplySettings and again on the line below.
        /// </summary>
        public static void SetSettingsByType(SettingsType type, float level)
        {
            PlayerPrefs.SetFloat(type + "_preset", level);
            if (type == SettingsType.LanguageNumber)
                ApplySettings();
            onSettingsUpdated();
        }

        /// <summary>
        /// Reads applied keys, not staged ones, falling back to 3, 5, 1 or the default language
        /// when nothing has been applied. Postprocessing and FpsLock are stored as ints and hit the
        /// throwing default, so they must be read through GetSettingsByTypeAsBool.
        /// </summary>
        public static float GetSettingsByType(SettingsType type)
        {
            switch (type)
            {
                case SettingsType.GlobalSettings:
                    Debug.Log(string.Format("global settings {0}", PlayerPrefs.GetFloat(type.ToString(), 3)));
                    return PlayerPrefs.GetFloat(type.ToString(), 3);
                case SettingsType.Sensetivity:
                    return PlayerPrefs.GetFloat(type.ToString(), 5);
                case SettingsType.SoundLevel:
                    return PlayerPrefs.GetFloat(type.ToString(), 1);
                case SettingsType.LanguageNumber:
                    return PlayerPrefs.GetFloat(type.ToString(), (int) GameLocalization.GetDefaultLanguage());
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Stores the bool as 1 or 0 under the staged key; the analytics calls below report values
        /// read from the applied float keys.
        /// </summary>
        public static void SetSettingsByTypeAsBool(SettingsType type, bool level)
        {
            PlayerPrefs.SetInt(type + "_preset", level ? 1 : 0);

            onSettingsUpdated();

            if (type == SettingsType.LanguageNumber)
                Anal.AnalManager.OnLanguageChange((int) PlayerPrefs.GetFloat(type.ToString(),
                    (int) GameLocalization.GetDefaultLanguage()));
            if (type == SettingsType.GlobalSettings)
                Anal.AnalManager.OnGraphChange((int) PlayerPrefs.GetFloat(type.ToString(), 3));
            if (type == SettingsType.Sensetivity)
                Anal.AnalManager.OnSensChange((int) PlayerPrefs.GetFloat(type.ToString(), 5));
        }

        /// <summary>
        /// Any nonzero applied int counts as true, and a missing key reads as false.
        /// </summary>
        public static bool GetSettingsByTypeAsBool(SettingsType type)
        {
            switch (type)
            {
                case SettingsType.Postprocessing:
                    return (PlayerPrefs.GetInt(type.ToString(), 0) == 0) ? false : true;
                case SettingsType.FpsLock:
                    return (PlayerPrefs.GetInt(type.ToString(), 0) == 0) ? false : true;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Order matters here. Shared state is saved first, then each staged value is copied to its
        /// applied key. Quality is clamped to 0..5 before it reaches QualitySettings, so a staged 7
        /// becomes 5. Sound goes last so MasterAudio reads the level that was just applied.
        /// </summary>
        public static void ApplySettings()
        {
            ConcreteSharedLogic.src.UnitySharedLogic.Instance.Save();
            int quality = Mathf.Clamp((int) PlayerPrefs.GetFloat(SettingsType.GlobalSettings + "_preset", 3), 0, 5);
            Debug.Log(string.Format(" level in settings = {0}", quality));
            PlayerPrefs.SetFloat(SettingsType.GlobalSettings.ToString(), quality);
            QualitySettings.SetQualityLevel(quality);
            float sensLevel = PlayerPrefs.GetFloat(SettingsType.Sensetivity + "_preset", 5);
            PlayerPrefs.SetFloat(SettingsType.Sensetivity.ToString(), sensLevel);
            // Unlike GetSettingsByType, an unset staged language falls back to 0 here, not to the
            // default language.
            float languageNumber = PlayerPrefs.GetFloat(SettingsType.LanguageNumber + "_preset", 0);
            PlayerPrefs.SetFloat(SettingsType.LanguageNumber.ToString(), languageNumber);
            var ppAdapt = PlayerPrefs.GetInt(SettingsType.Postprocessing + "_preset", 0);
            PlayerPrefs.SetInt(SettingsType.Postprocessing.ToString(), ppAdapt);
            var fpsLock = PlayerPrefs.GetInt(SettingsType.FpsLock + "_preset", 0);
            PlayerPrefs.SetInt(SettingsType.FpsLock.ToString(), fpsLock);
            ApplySoundSettings();
            OnSettingsUpdated();
        }


        public static void ApplySoundSettings()
        {
            // GetFloat without a default returns 0 when no staged level exists, so applying then
            // sets the volume to 0.
            PlayerPrefs.SetFloat(SettingsType.SoundLevel.ToString(),
                PlayerPrefs.GetFloat(SettingsType.SoundLevel + "_preset"));
            UpdateVolumeLevel();
        }

        public static void UpdateVolumeLevel()
        {
            // Reads the applied key, so it reflects the last ApplySoundSettings and not a change
            // that is only staged.
            float level = GetSettingsByType(SettingsType.SoundLevel);
            UpdateVolumeLevel(level);
        }

        public static void UpdateVolumeLevel(float level)
        {
            // One value drives both the master volume and the playlist volume.
            MasterAudio.MasterVolumeLevel = level;
            MasterAudio.PlaylistMasterVolume = level;
            Debug.Log("level = " + level);
        }
        
        /// <summary>
        /// Checks for a null delegate before invoking it.
        /// </summary>
        public static void OnSettingsUpdated()
        {
            if (onSettingsUpdated == null)
            {
                return;
            }
            onSettingsUpdated();
        }
    }
}
