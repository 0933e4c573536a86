/*
 * Looks up display strings in a key-to-text map parsed from a JSON TextAsset at Resources
 * "Localization/<language>". The first Localize call loads the language stored in the settings,
 * and ChangeLanguage reloads a chosen language at any time. After each load, OnLocalizationChanged
 * subscribers are notified. Keys that are missing or mapped to empty text come back unchanged.
 */
using System;
using System.Collections.Generic;
using Core.Settings;
using UnityEngine;

public static class GameLocalization
{
    public const string RESOURCE_PATH = "Localization";
    private const LanguageType DEFAULT_LANGUAGE = LanguageType.ru;
    private static IDictionary<string, string> _localizationMap;

    public static event Action OnLocalizationChanged;

    private static void Initialize(LanguageType language)
    {
        // The asset name is the enum member's name, such as "Localization/en", so resource files
        // must be named exactly after the LanguageType members.
        var languageFile =
            Resources.Load<TextAsset>(RESOURCE_PATH + "/" + language.ToString());

        if (languageFile == null)
        {
            throw new NullReferenceException(string.Format("Localization at path {0}/{1} not founded", RESOURCE_PATH, language.ToString()));
        }

        if (_localizationMap == null)
        {
            _localizationMap = new Dictionary<string, string>();
        }
        else
        {
            _localizationMap.Clear();
        }

        // Whatever map existed is replaced by a new dictionary deserialized from the file's text.
        _localizationMap = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(languageFile.text);
        RaiseOnLocalizationChanged();
    }

    public static string Localize(string key)
    {
        if (!IsInitialized())
        {
            // The settings value is cast through int to LanguageType, so stored numbers 0 to 3
            // mean en, es, pt and ru in declaration order.
            Initialize((LanguageType)(int)SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber));
        }

        // A key with no entry, or with empty text, is returned as is, so untranslated UI shows the
        // raw key instead of failing.
        if (!_localizationMap.ContainsKey(key) || string.IsNullOrEmpty(_localizationMap[key]))
        {
            return key;
        }
        return _localizationMap[key];
    }

    private static bool IsInitialized()
    {
        return _localizationMap != null;
    }

    public static void ChangeLanguage(LanguageType language)
    {
        Initialize(language);
    }

    private static void RaiseOnLocalizationChanged()
    {
        if (OnLocalizationChanged != null)
        {
            OnLocalizationChanged();
        }
    }

    /// <summary>
    /// Maps the device language to a supported one; any language other than Spanish, Portuguese or
    /// Russian falls back to en.
    /// </summary>
    public static LanguageType GetDefaultLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
                return LanguageType.es;
            case SystemLanguage.Portuguese:
                return LanguageType.pt;
            case SystemLanguage.Russian:
                return LanguageType.ru;
            default:
                return LanguageType.en;
        }
    }

    /// <summary>
    /// The member order is significant: settings store languages as their integer position.
    /// </summary>
    public enum LanguageType
    {
        en,
        es,
        pt,
        ru,
    }
}
