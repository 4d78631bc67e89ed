/*
 * Singleton that holds the supported languages and locale lists read from a JSON config, and picks
 * locales from the device language. Initialize must run first. It loads and deserializes the
 * config, then unloads the asset. It then seeds the I2 language code and the translator locale in
 * PlayerPrefs only when they aren't set yet. On Chinese devices the locale comes from the SDK's
 * language string rather than from the config.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using Ixnelix;

public class Language {
    /// <summary>
    /// PlayerPrefs key for the translation target locale.
    /// </summary>
    public const string TRANSLATOR_LOCALE = "Translator Locale";

    public class Data {
        public string locale;
        public string display;
        public SystemLanguage language;
    }

    public class Configuration {
        public List<Data> languages = new List<Data>();
        public List<string> localization = new List<string>();
        public List<string> communication = new List<string>();
        public List<string> translator = new List<string>();
    }

    public const string LANGUAGE_CONFIG_PATH = "TextAsset/Language/Language";

    /// <summary>
    /// These read the loaded config and stay empty until Initialize succeeds.
    /// </summary>
    public List<string> Localization { get { return m_Configuration.localization; } }
    public List<string> Communication { get { return m_Configuration.communication; } }
    public List<string> Translator { get { return m_Configuration.translator; } }

    private static Language m_Instance;
    public static Language Instance {
        get {
            if (m_Instance == null) {
                m_Instance = new Language();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Starts empty, so lookups made before Initialize fall back to their defaults.
    /// </summary>
    private Configuration m_Configuration = new Configuration();

    private Language() {
    }

    public void Initialize()
    {
        TextAsset configFile = AssetManager.Instance.Load(LANGUAGE_CONFIG_PATH) as TextAsset;
        // If the load fails, the error is logged, the previous config stays and the unload still
        // runs.
        if (configFile)
            m_Configuration = JsonReader.Deserialize<Configuration>(configFile.text);
        else
            D.error("[Language]Initialize: Failed to load '{0}'", LANGUAGE_CONFIG_PATH);
        AssetManager.Instance.UnLoadAsset(LANGUAGE_CONFIG_PATH);

		// Only fills the language when none is saved, so a player's earlier choice is kept.
		if (!PlayerPrefs.HasKey("I2 Language")) {
			I2.Loc.LocalizationManager.CurrentLanguageCode = Instance.GetLocalizationLanguage();
		}

        if (!PlayerPrefs.HasKey(TRANSLATOR_LOCALE)) {
            string locale = Instance.GetSystemLanguage();
            // An empty system locale is stored as "en".
            PlayerPrefs.SetString(TRANSLATOR_LOCALE, string.IsNullOrEmpty(locale) ? "en" : locale);
        }
    }

    public static string TranslateTarget {
        get {
            string language = PlayerPrefs.GetString(TRANSLATOR_LOCALE, "en");
            // A missing key yields "en", and the value "all" is also mapped to "en".
            return language == "all" ? "en" : language;
        }
    }

    public string GetLanguageName(string locale) {
        // Linear search by locale; returns the localized display name, or empty if the locale
        // isn't listed.
        for (int i = 0; i < m_Configuration.languages.Count; i++) {
            if (m_Configuration.languages[i].locale == locale) {
                return I2.Loc.ScriptLocalization.Get(m_Configuration.languages[i].display);
            }
        }
        return string.Empty;
    }

    public string GetSystemLanguage() {
        // The Chinese check sits inside the loop, so with an empty language list even a Chinese
        // device gets an empty result.
        for (int i = 0; i < m_Configuration.languages.Count; i++) {
            // SDK string rules: empty gives zh-CN; zh-CN or anything starting with zh-Hans gives
            // zh-CN; zh-HK, zh-TW, zh-Hant and any other value give zh-TW. For example,
            // "zh-Hans-CN" gives zh-CN.
            if (Application.systemLanguage == SystemLanguage.Chinese) {
                string language = IxnelixSdkUtils.Instance.GetLanguage();
                if (string.IsNullOrEmpty(language)) {
                    return "zh-CN";
                } else if (language.Equals("zh-HK")) {
                    return "zh-TW";
                }
                else if (language.Equals("zh-TW")) {
                    return "zh-TW";
                }
                else if (language.Equals("zh-CN")) {
                    return "zh-CN";
                }
                else if (language.StartsWith("zh-Hans")) {
                    return "zh-CN";
                }
                else if (language.StartsWith("zh-Hant")) {
                    return "zh-TW";
                }
                else {
                    return "zh-TW";
                }
            } else if (m_Configuration.languages[i].language == Application.systemLanguage) {
                return m_Configuration.languages[i].locale;
            }
        }
        return string.Empty;
    }

    public string GetAllianceLanguage() {
        string locale = GetSystemLanguage();
        // An unknown system language maps to "all".
        return string.IsNullOrEmpty(locale) ? "all" : locale;
    }

    public string GetLocalizationLanguage() {
        string locale = GetSystemLanguage();
        // The locale is kept only if it is in the localization list; a device locale that isn't
        // listed yields "en".
        return this.Localization.Contains(locale) ? locale : "en";
    }
}
