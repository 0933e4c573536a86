/*
 * Drives the settings popup. Start clears and rewires each control, shows the stored values and
 * routes changes into SettingsController. Graphics arrows and toggles only stage values, and the
 * exit button calls ApplySettings to commit them. The sound toggle is an exception because it
 * applies sound at once, and so is the language dropdown, because staging a language applies
 * everything. The graphics title is redrawn from the staged quality on enable and after each arrow
 * press. While the tutorial is unfinished, LateUpdate keeps the popup above its siblings.
 */
using System;
using System.Collections.Generic;
using Anal;
using ConcreteSharedLogic.src;
using Core.Settings;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using SimpleUI.YesNoDialog;
using SocialManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class SettingsUI : MonoBehaviour
{
    [SerializeField]
    private Button _graphicBetter;

    [SerializeField]
    private Button _graphicLower;

    [SerializeField]
    private TextMeshProUGUI _graphicsTitle;

    [SerializeField]
    private Button _rulesButton;
    [SerializeField]
    private Button _supportButton;
    [SerializeField]
    private Button _agreementButton;
    [SerializeField]
    private Button _blogButton;

    [SerializeField]
    private Toggle _soundToggle;
    [SerializeField]
    private Toggle _musicToggle;

    [SerializeField]
    private Button _exitButton;

    [SerializeField]
    private Toggle _postProcessToggle;

    [SerializeField]
    private Toggle _60FpsLockToggle;

    [SerializeField]
    private Button _resetProgress;

    [SerializeField]
    private Dropdown _languageDropDown;

    [SerializeField]
    private List<Dropdown.OptionData> _languages;

    /// <summary>
    /// Localization keys for quality levels 0..5; the quality number is used as the index, so the
    /// array needs six entries in this order.
    /// </summary>
    private string[] _localizeLabels = new[]
    {
        "ultra_low_key",
        "low_key",
        "medium_key",
        "high_key",
        "ultra_high_key",
        "unbelivable_key"
    };

    private static string FACEBOOK_URL = "https://www.facebook.com/ExampleGamePage/";
    private static string PRIVACYPOLICY_URL = "http://www.studio.example/privacy-policy/";

    
    /// <summary>
    /// Refreshes the title each time the popup is shown again, picking up staged quality changes
    /// made since.
    /// </summary>
    private void OnEnable()
    {
        UpdateGraphicsTitle();
    }

    void Start()
    {
        // Listeners added from script are cleared first, so these handlers are not stacked on
        // earlier ones.
        _graphicBetter.onClick.RemoveAllListeners();
        _graphicBetter.onClick.AddListener(() => { GraphicsLevel(1); });
        _graphicBetter.onClick.AddListener(PlayGUISound);


        _graphicLower.onClick.RemoveAllListeners();
        _graphicLower.onClick.AddListener(() => { GraphicsLevel(-1); });
        _graphicLower.onClick.AddListener(PlayGUISound);

        // The toggle's state is set before its listeners are attached, so assigning isOn at start
        // does not run SetSound or play the click sound.
        SetSoundToggleStartView();
        _soundToggle.onValueChanged.RemoveAllListeners();
        _soundToggle.onValueChanged.AddListener(SetSound);
        _soundToggle.onValueChanged.AddListener(value => { PlayGUISound(); });

        _musicToggle.onValueChanged.RemoveAllListeners();
        _musicToggle.onValueChanged.AddListener(SetMusic);
        _musicToggle.onValueChanged.AddListener(value => { PlayGUISound(); });

        // The same order keeps the restart warning dialog from opening when the popup starts.
        SetPostProcessStartView();
        _postProcessToggle.onValueChanged.RemoveAllListeners();
        _postProcessToggle.onValueChanged.AddListener(SetPostProcess);
        _postProcessToggle.onValueChanged.AddListener(value => { PlayGUISound(); });

        SetFpsLockView();
        _60FpsLockToggle.onValueChanged.RemoveAllListeners();
        _60FpsLockToggle.onValueChanged.AddListener(SetFpsLock);
        _60FpsLockToggle.onValueChanged.AddListener(value => { PlayGUISound(); });

        _resetProgress.onClick.RemoveAllListeners();
        _resetProgress.onClick.AddListener(ResetProgress);

        _exitButton.onClick.AddListener(PlayGUISound);
        _exitButton.onClick.RemoveAllListeners();
        // Leaving the popup commits every staged value through ApplySettings.
        _exitButton.onClick.AddListener(SettingsController.ApplySettings);
        _exitButton.onClick.AddListener(PlayGUISound);

        // Options and the initial value are set before the change listeners are added, so filling
        // the dropdown does not write a language back.
        SetDropDown();
   
        _languageDropDown.onValueChanged.AddListener(DropDownHandler);
        _languageDropDown.onValueChanged.AddListener(value => { PlayGUISound(); });
        // Relocalizes the quality title in the newly chosen language.
        _languageDropDown.onValueChanged.AddListener(s => { UpdateGraphicsTitle(); });

        SetGraphics();

        _rulesButton.onClick.AddListener(() =>
        {
            Application.OpenURL(PRIVACYPOLICY_URL);
            PlayGUISound();
        });
        _supportButton.onClick.AddListener(PlayGUISound);
        _supportButton.onClick.AddListener(SendEmail);
        _agreementButton.onClick.AddListener(() =>
        {
            Application.OpenURL(PRIVACYPOLICY_URL);
            PlayGUISound();
        });
        _blogButton.onClick.AddListener(() =>
        {
            AnalManager.OnFBClick();
            Application.OpenURL(FACEBOOK_URL);
            PlayGUISound();
        });
    }

    /// <summary>
    /// Builds a diagnostic dialog; the social id is blank unless the social layer reports an
    /// authenticated user.
    /// </summary>
    private void ShowPlayerInfo()
    {
        YesNoDialog.Show("INFO", $"deviceGUID:{SystemInfo.deviceUniqueIdentifier}{Environment.NewLine} " +
                                 $"SocialID: {(!ISocial.IsAuthenticated() ? string.Empty : ISocial.GetId())}{Environment.NewLine} " +
                                 $"Token: {Networking.TokenManager.Token}{Environment.NewLine}", "OK");
    }

    /// <summary>
    /// Reads the applied quality and rounds it to index the labels; the value must stay within 0..5
    /// because it is not clamped here.
    /// </summary>
    void SetGraphics()
    {
        int currentLevel = Mathf.RoundToInt(SettingsController.GetSettingsByType(SettingsController.SettingsType.GlobalSettings));
        _graphicsTitle.text = GameLocalization.Localize(_localizeLabels[currentLevel]);
        Debug.Log(GameLocalization.Localize(_localizeLabels[currentLevel]));
    }

    /// <summary>
    /// Steps the staged quality by +1 or -1. A staged 2 with -1 stores 1 and shows "low_key", while
    /// a staged 5 with +1 reaches 6 and returns without storing anything.
    /// </summary>
    void GraphicsLevel(int counter)
    {
        int quality = Mathf.Clamp(Mathf.RoundToInt(
                PlayerPrefs.GetFloat(SettingsController.SettingsType.GlobalSettings + "_preset", 3)), 0, 5);

        quality += counter;
        if (quality < 0 || quality > 5) return;
        SettingsController.SetSettingsByType(SettingsController.SettingsType.GlobalSettings, quality);
        UpdateGraphicsTitle(quality);
    }

    private void ResetProgress()
    {
        ConcreteSharedLogic.src.UnitySharedLogic.Instance.DeleteSave();
    }

    /// <summary>
    /// Uses the staged key clamped to 0..5, so the label matches what exit will commit rather than
    /// the level applied now.
    /// </summary>
    private void UpdateGraphicsTitle()
    {
        int quality = Mathf.Clamp( Mathf.RoundToInt(
            PlayerPrefs.GetFloat(SettingsController.SettingsType.GlobalSettings + "_preset", 3)), 0, 5);

        UpdateGraphicsTitle(quality);
    }

    private void UpdateGraphicsTitle(int currentLevel)
    {
        Debug.Log(string.Format("current graphics level {0}", currentLevel));
        _graphicsTitle.text = GameLocalization.Localize(_localizeLabels[currentLevel]);
    }

    /// <summary>
    /// The toggle means muted: on stages level 0 and off stages 1. ApplySoundSettings then commits
    /// the level and updates MasterAudio right away, unlike the other settings.
    /// </summary>
    private void SetSound(bool value)
    {
        SettingsController.SetSettingsByType(SettingsController.SettingsType.SoundLevel, value ? 0 : 1);
        SettingsController.ApplySoundSettings();
    }

    private void SetSoundToggleStartView()
    {
        // Shown as on, meaning muted, when the applied level is below 1.
        _soundToggle.isOn = SettingsController.GetSettingsByType(SettingsController.SettingsType.SoundLevel) < 1f;
    }

    /// <summary>
    /// Only stages the bool; the applied key changes on exit, and the dialog tells the player the
    /// effect needs a restart.
    /// </summary>
    private void SetPostProcess(bool value)
    {
        SettingsController.SetSettingsByTypeAsBool(SettingsController.SettingsType.Postprocessing, value);
        YesNoDialog.Show(GameLocalization.Localize("warning_key"),
            GameLocalization.Localize("changes_apply_after_game_restart"), GameLocalization.Localize("ok_key"));
    }

    private void SetFpsLock(bool value)
    {
        SettingsController.SetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock, value);
        YesNoDialog.Show(GameLocalization.Localize("warning_key"),
            GameLocalization.Localize("changes_apply_after_game_restart"), GameLocalization.Localize("ok_key"));
    }

    private void SetPostProcessStartView()
    {
        _postProcessToggle.isOn =
            SettingsController.GetSettingsByTypeAsBool(SettingsController.SettingsType.Postprocessing) ? true : false;
    }

    private void SetFpsLockView()
    {
        _60FpsLockToggle.isOn =
            SettingsController.GetSettingsByTypeAsBool(SettingsController.SettingsType.FpsLock) ? true : false;
    }

    /// <summary>
    /// Each frame until the tutorial is completed, this moves the popup to the last sibling so it
    /// draws above the others, unless a WaitingPopUp already holds that place.
    /// </summary>
    void LateUpdate()
    {
        if (!ConcreteSharedLogic.src.UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted()
            && !SimpleUI.SimpleUI.Instance.IsLastActiveSibling<WaitingPopUp>())
            transform.SetAsLastSibling();
    }

    private void SetMusic(bool value)
    {
        return;
    }

    void SetDropDown()
    {
        // The order of _languages must match the numbering of GameLocalization.LanguageType,
        // because the dropdown index is cast straight to that enum here and in DropDownHandler.
        _languageDropDown.AddOptions(_languages);

        // Read from the applied key, which falls back to the default language.
        _languageDropDown.value =
            (int) SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber);
        _languageDropDown.RefreshShownValue();
        GameLocalization.ChangeLanguage((GameLocalization.LanguageType) _languageDropDown.value);
    }

    /// <summary>
    /// Staging LanguageNumber makes SettingsController apply all staged settings, so a language
    /// change also commits any pending graphics or toggle changes.
    /// </summary>
    void DropDownHandler(Int32 value)
    {
        GameLocalization.LanguageType language = (GameLocalization.LanguageType) value;

        SettingsController.SetSettingsByType(SettingsController.SettingsType.LanguageNumber, value);

        GameLocalization.ChangeLanguage(language);
    }

    private void SendEmail()
    {
        // your email address.
        string email = "help@studio.example";

        // the support/bug email subject line. Its recommended that you let the player know what this is for.
        string subject = MyEscapeURL("Survival Island: EVO help request " + Networking.TokenManager.Token);

        // This is a bit of a string builder. We want the player to be able to write their issue here.
        string body = MyEscapeURL("Describe your problem here.");

        // builds the url Application.OpenURL will use to send the email
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    private static string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
    
    /// <summary>
    /// Plays the MasterAudio sound registered under this name.
    /// </summary>
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

}
