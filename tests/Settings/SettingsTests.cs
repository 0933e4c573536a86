/*
 * Tests SettingsController, which stores settings by SettingsType and applies them to
 * QualitySettings and MasterAudio, along with the SettingsUI screen that edits them. Numbers are
 * read through GetSettingsByType and toggles through GetSettingsByTypeAsBool. A stored
 * GlobalSettings preset reaches QualitySettings only after ApplySettings. The UI tests open the
 * screen, tap named child controls through Hud and advance frames with World.Frames, then check
 * both the shown texts and the stored settings. SettingsLimiter is filled by reflection with its
 * private nested entries, which tie components to quality levels.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Settings;
using DarkTonic.MasterAudio;
using Tests.Controls;
using Tests.Interface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = Core.Settings.SettingsController.SettingsType;

namespace Tests.Settings
{
    public class SettingsTests
    {
        /// <summary>
        /// Reads QualitySettings' static Level field, so the tests see the level actually applied
        /// rather than the stored preset.
        /// </summary>
        private static int QualityLevel => Fields.GetStatic<int>(typeof(QualitySettings), "Level");

        private static float Get(Type type) => SettingsController.GetSettingsByType(type);

        // The loader sets the defaults once: the preset the device's power picks, applied.
        [Fact]
        public void SetDeafultOptions_AppliesThePresetOfTheDevice_OnlyOnce()
        {
            using (new World())
            {
                // A volume set beforehand shows that the defaults overwrite it with full volume.
                MasterAudio.MasterVolumeLevel = 0.3f;
                SettingsController.SetDeafultOptions();

                // The stand-in device: no Android SDK, shader level 50, a full-HD screen: power 2, the middle preset.
                Assert.Equal(2f, Get(Type.GlobalSettings));
                // The chosen preset is applied as well as stored.
                Assert.Equal(2, QualityLevel);
                Assert.Equal(5f, Get(Type.Sensetivity));
                Assert.Equal(1f, Get(Type.SoundLevel));
                Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
                Assert.Equal((float)GameLocalization.LanguageType.en, Get(Type.LanguageNumber));

                // Once a preset is stored and applied, a second SetDeafultOptions leaves it alone,
                // so the defaults do not overwrite a player's choice.
                SettingsController.SetSettingsByType(Type.GlobalSettings, 5);
                SettingsController.ApplySettings();
                SettingsController.SetDeafultOptions();
                Assert.Equal(5f, Get(Type.GlobalSettings));
            }
        }

        [Fact]
        public void Getters_GiveTheDefaultsOfANewPlayer_AndRefuseATypeOfTheOtherKind()
        {
            using (new World())
            {
                // A new player without SetDeafultOptions reads preset 3, unlike the device preset
                // 2 of the previous test.
                Assert.Equal(3f, Get(Type.GlobalSettings));
                Assert.Equal(5f, Get(Type.Sensetivity));
                Assert.Equal(1f, Get(Type.SoundLevel));
                Assert.False(SettingsController.GetSettingsByTypeAsBool(Type.Postprocessing));
                Assert.False(SettingsController.GetSettingsByTypeAsBool(Type.FpsLock));
                // Each getter accepts only its own kind of type. A toggle asked for as a number,
                // or a number asked for as a bool, throws ArgumentOutOfRangeException.
                Assert.Throws<ArgumentOutOfRangeException>(() => Get(Type.FpsLock));
                Assert.Throws<ArgumentOutOfRangeException>(() => SettingsController.GetSettingsByTypeAsBool(Type.SoundLevel));
            }
        }

        /// <summary>
        /// Presets are clamped when applied: 9 becomes 5, -2 becomes 0 and 4 is kept. The clamped
        /// value is both applied and written back to the stored setting.
        /// </summary>
        [Theory]
        [InlineData(9f, 5)]
        [InlineData(-2f, 0)]
        [InlineData(4f, 4)]
        public void ApplySettings_KeepsTheQualityBetweenZeroAndFive(float preset, int applied)
        {
            using (new World())
            {
                SettingsController.SetSettingsByType(Type.GlobalSettings, preset);
                SettingsController.ApplySettings();

                Assert.Equal(applied, QualityLevel);
                Assert.Equal(applied, Get(Type.GlobalSettings));
            }
        }

        /// <summary>A tap on the settings screen's control of that name.</summary>
        private static void Tap(Component ui, string name) => Hud.Tap(Fields.Child<Transform>(ui, name).gameObject);

        // The settings button opens the screen; its choices are applied when the player leaves it.
        [Fact]
        public void SettingsScreen_ChangesGraphicsSoundSensitivityAndLanguage_AndExitAppliesAndCloses()
        {
            using (new World())
            {
                try
                {
                    // The defaults give preset 2, hence the Medium title, and a sensitivity of 5.
                    SettingsController.SetDeafultOptions();
                    // Builds the game rig and its HUD, whose Settings button opens the screen.
                    var hud = Interactions.GameRig.Hud();
                    World.Frames(1);

                    Tap(hud, "Settings");
                    World.Frames(1);
                    var ui = SimpleUI.SimpleUI.Instance.Get<SettingsUI>();
                    Assert.True(ui.gameObject.activeInHierarchy);
                    var title = Fields.Child<TextMeshProUGUI>(ui, "GraphicsTitle");
                    Assert.Equal("Medium", title.text);

                    // One step up from preset 2 shows High. It is only the shown choice until Exit
                    // applies it.
                    Tap(ui, "GraphicBetter");
                    Assert.Equal("High", title.text);
                    Tap(ui, "Sound");
                    // The sound toggle takes effect on MasterAudio at once.
                    Assert.Equal(0f, MasterAudio.MasterVolumeLevel);

                    // The slider shows the sensitivity, 1 at its left end and 10 at its right; a finger sets and drags it.
                    var slider = Fields.Child<Slider>(ui, "Sensitivity");
                    Assert.Equal(5f, slider.value);
                    // The slider's centre stands for 5.5. Going 300 pixels left lowers it by 3 to
                    // 2.5, so the full range of 9 spans 900 pixels.
                    var middle = Hud.Centre(slider);
                    Hud.Finger(middle - new Vector2(300, 0));
                    Assert.Equal(2.5f, slider.value, 3);
                    // 600 pixels left of the centre would be -0.5, so the value clamps at 1.
                    Hud.Finger(middle - new Vector2(600, 0), TouchPhase.Moved);
                    Assert.Equal(1f, slider.value);
                    // 600 pixels right would be 11.5 and clamps at 10. Lifting the finger keeps
                    // that value, and the saved sensitivity of 10 confirms it.
                    Hud.Finger(middle + new Vector2(600, 0), TouchPhase.Moved);
                    Hud.Finger(middle + new Vector2(600, 0), TouchPhase.Ended);
                    // Tapping the dropdown opens its list. Its entries are named Item plus their
                    // index, so the Russian entry is found by the enum value of ru.
                    Hud.Tap(Fields.Child<Dropdown>(ui, "Language").gameObject);
                    Hud.Tap(UnityEngine.Object.FindObjectsOfType<Image>().Single(i => i.name == "Item " + (int)GameLocalization.LanguageType.ru).gameObject);
                    // Choosing Russian relocalizes the title at once, still showing the pending
                    // High preset.
                    Assert.Equal("Высокое", title.text);

                    // Exit applies every pending choice (preset 3, sensitivity 10, muted sound and
                    // Russian) and hides the screen.
                    Tap(ui, "Exit");
                    Assert.False(ui.gameObject.activeSelf);
                    Assert.Equal(3, QualityLevel);
                    Assert.Equal(3f, Get(Type.GlobalSettings));
                    Assert.Equal(10f, Get(Type.Sensetivity));
                    Assert.Equal(0f, Get(Type.SoundLevel));
                    Assert.Equal((float)GameLocalization.LanguageType.ru, Get(Type.LanguageNumber));
                }
                finally
                {
                    GameLocalization.ChangeLanguage(GameLocalization.LanguageType.en);
                }
            }
        }

        [Fact]
        public void GraphicsButtons_StopAtTheLowestAndHighestLevel()
        {
            using (new World())
            {
                // GetOrCreate builds the screen without showing it, so the test activates it by
                // hand and gives it a frame to set up.
                var ui = SimpleUI.SimpleUI.Instance.GetOrCreate<SettingsUI>();
                ui.gameObject.SetActive(true);
                World.Frames(1);
                var title = Fields.Child<TextMeshProUGUI>(ui, "GraphicsTitle");

                // Eight steps up are more than the levels allow, so the title stops at the highest
                // level's text.
                for (var i = 0; i < 8; i++)
                {
                    Tap(ui, "GraphicBetter");
                }

                Assert.Equal(GameLocalization.Localize("unbelivable_key"), title.text);
                // Eight steps down likewise stop at the lowest level, Ultra low.
                for (var i = 0; i < 8; i++)
                {
                    Tap(ui, "GraphicLower");
                }

                Assert.Equal("Ultra low", title.text);
                // Apply writes the lowest choice through to QualitySettings as level 0.
                Tap(ui, "Apply");
                Assert.Equal(0, QualityLevel);
            }
        }

        [Fact]
        public void TheOtherToggles_AreSet_AndTheLinksOpen()
        {
            using (new World())
            {
                // Collects the log lines written afterwards, where each opened link shows up as a
                // line starting with Application.OpenURL.
                var log = Shop.Shop.Log();
                SimpleUI.SimpleUI.Instance.Show<SettingsUI>();
                var ui = SimpleUI.SimpleUI.Instance.Get<SettingsUI>();
                World.Frames(1);

                // Taps each toggle and link once, in this order. The link order fixes the order of
                // the expected URLs.
                foreach (var name in new[] { "Music", "PostProcess", "FpsLock", "Rules", "Support", "Agreement", "Blog" })
                {
                    Tap(ui, name);
                }

                Assert.False(Fields.Child<Toggle>(ui, "Music").isOn);
                // Toggles are kept in PlayerPrefs under the type's name plus _preset, with 1
                // meaning on. The 0 is only the fallback when nothing was written.
                Assert.Equal(1, PlayerPrefs.GetInt(Type.Postprocessing + "_preset", 0));
                Assert.Equal(1, PlayerPrefs.GetInt(Type.FpsLock + "_preset", 0));
                // Only the telling part of each opened URL is compared: Rules and Agreement both
                // open the privacy policy, Support opens a mail link and Blog opens Facebook.
                Assert.Equal(new[] { "privacy-policy", "mailto:", "privacy-policy", "facebook" },
                    log.Where(line => line.StartsWith("Application.OpenURL")).Select(line => Regex.Match(line, "privacy-policy|mailto:|facebook").Value));
            }
        }

        [Fact]
        public void ResetProgress_DeletesTheSave_AndRestartsFromTheLoader()
        {
            using (new World())
            {
                var sharedLogic = ConcreteSharedLogic.src.UnitySharedLogic.Instance;
                // Adds stone and saves, so the reset has a real save to delete.
                sharedLogic.SharedLogic.Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Add("res_stone", 5);
                sharedLogic.Save();
                SimpleUI.SimpleUI.Instance.Show<SettingsUI>();
                World.Frames(1);

                // One tap and one frame are enough to reload, with no confirmation step.
                Tap(SimpleUI.SimpleUI.Instance.Get<SettingsUI>(), "ResetProgress");
                World.Frames(1);

                // The game is back in the loading scene, and the rebuilt shared logic holds no
                // stone, so the saved progress is gone.
                Assert.Equal(SceneNames.LoadingScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(0, ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic
                    .Get<ConcreteSharedLogic.src.Modules.PlayerInventoryModule>().Count("res_stone"));
            }
        }

        // Components switched on and off by the applied quality level.
        [Fact]
        public void SettingsLimiter_EnablesOnlyTheComponentsTheQualityAllows()
        {
            using (new World())
            {
                // Level 2 is applied first, so the entries for levels 1 and 4 split: the cheaper
                // one on, the costlier one off.
                SettingsController.SetSettingsByType(Type.GlobalSettings, 2);
                SettingsController.ApplySettings();
                var cheap = new GameObject("cheap", typeof(Image)).GetComponent<Image>();
                var costly = new GameObject("costly", typeof(Image)).GetComponent<Image>();
                // SettingObj is a private nested type, so the array and its entries are built by
                // reflection and placed in a SettingsLimiter's counter field.
                var entries = Array.CreateInstance(typeof(SettingsLimiter).GetNestedType("SettingObj", System.Reflection.BindingFlags.NonPublic), 2);
                entries.SetValue(Entry(cheap, 1), 0);
                entries.SetValue(Entry(costly, 4), 1);
                Fields.Add<SettingsLimiter>("limiter", "counter", entries);

                // The limiter has already set the components, with no frame waited.
                Assert.True(cheap.enabled);
                Assert.False(costly.enabled);

                // Raising the applied level to 5 enables the level-4 component, so the limiter
                // follows later applies too.
                SettingsController.SetSettingsByType(Type.GlobalSettings, 5);
                SettingsController.ApplySettings();
                Assert.True(costly.enabled);
            }
        }

        /// <summary>
        /// Builds one SettingObj tying a component to the lowest quality level at which it is
        /// enabled.
        /// </summary>
        private static object Entry(Behaviour component, int level)
        {
            var entry = Activator.CreateInstance(typeof(SettingsLimiter).GetNestedType("SettingObj", System.Reflection.BindingFlags.NonPublic));
            Fields.Set(entry, "Component", component);
            Fields.Set(entry, "SettingsLevel", level);
            return entry;
        }
    }
}
