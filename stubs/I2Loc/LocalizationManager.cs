// Stand-in for I2 Localization (I2.Loc): LocalizationManager, the registered sources and the current language.
// Sources are the terms files named in GlobalSources (see LanguageSource.cs); the first look-up loads them and
// picks the start language: the one kept in PlayerPrefs "I2 Language", else the device language, else the first
// language of the first source. Setting CurrentLanguage or CurrentLanguageCode to a language no source has
// changes nothing; a change is kept in PlayerPrefs "I2 Language". A term no source has answers string.Empty,
// as I2's GetTermTranslation does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static List<LanguageSource> Sources = new List<LanguageSource>();

        // The game's start source; GameEngine puts this value back when it restarts.
        public static string[] GlobalSources = { "I2Loading" };

        public static bool IsRight2Left;

        private static string mCurrentLanguage;
        private static string mLanguageCode;

        private static readonly string[] RightToLeftCodes = { "ar", "he", "fa", "ur", "ps", "sd", "ug", "yi", "dv", "ku" };

        public static string CurrentLanguage
        {
            get { InitializeIfNeeded(); return mCurrentLanguage; }
            set
            {
                InitializeIfNeeded();
                string name = GetSupportedLanguage(value);
                if (!string.IsNullOrEmpty(name) && name != mCurrentLanguage)
                    SetLanguageAndCode(name, GetLanguageCode(name), true);
            }
        }

        public static string CurrentLanguageCode
        {
            get { InitializeIfNeeded(); return mLanguageCode; }
            set
            {
                InitializeIfNeeded();
                if (mLanguageCode == value)
                    return;
                string name = GetLanguageFromCode(value);
                if (!string.IsNullOrEmpty(name))
                    SetLanguageAndCode(name, value, true);
            }
        }

        // Registers every source of GlobalSources that is not registered yet and has a terms file.
        public static void UpdateSources()
        {
            foreach (string name in GlobalSources)
            {
                if (string.IsNullOrEmpty(name) || Sources.Exists(s => s.Name == name))
                    continue;
                LanguageSource source = LanguageSource.Load(name);
                if (source != null)
                    Sources.Add(source);
            }
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true)
        {
            if (string.IsNullOrEmpty(Term))
                return string.Empty;
            InitializeIfNeeded();
            foreach (LanguageSource source in Sources)
            {
                if (source.TryGetTermTranslation(Term, mLanguageCode, out string translation))
                    return FixForRTL ? ApplyRTLfix(translation) : translation;
            }
            return string.Empty;
        }

        public static string ApplyRTLfix(string line)
        {
            return IsRight2Left && !string.IsNullOrEmpty(line) ? ArabicSupport.ArabicFixer.Fix(line, false, false) : line;
        }

        private static void InitializeIfNeeded()
        {
            if (Sources.Count == 0)
                UpdateSources();
            if (string.IsNullOrEmpty(mCurrentLanguage))
                SelectStartupLanguage();
        }

        private static void SelectStartupLanguage()
        {
            string saved = PlayerPrefs.GetString("I2 Language", string.Empty);
            if (!string.IsNullOrEmpty(saved) && !string.IsNullOrEmpty(GetLanguageCode(saved)))
            {
                SetLanguageAndCode(saved, GetLanguageCode(saved), false);
                return;
            }
            string system = Application.systemLanguage.ToString();
            if (system == "ChineseSimplified") system = "Chinese (Simplified)";
            if (system == "ChineseTraditional") system = "Chinese (Traditional)";
            string supported = GetSupportedLanguage(system);
            if (!string.IsNullOrEmpty(supported))
            {
                SetLanguageAndCode(supported, GetLanguageCode(supported), false);
                return;
            }
            foreach (LanguageSource source in Sources)
            {
                if (source.mLanguages.Count > 0)
                {
                    SetLanguageAndCode(source.mLanguages[0].Name, source.mLanguages[0].Code, false);
                    return;
                }
            }
        }

        private static void SetLanguageAndCode(string language, string code, bool remember)
        {
            mCurrentLanguage = language;
            mLanguageCode = code;
            IsRight2Left = code != null && Array.IndexOf(RightToLeftCodes, code.Split('-')[0]) >= 0;
            if (remember)
                PlayerPrefs.SetString("I2 Language", language);
        }

        // The name of a language some source has: the same name, else one that names it with a region
        // ("English" finds "English (United States)").
        private static string GetSupportedLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
                return null;
            foreach (LanguageSource source in Sources)
                foreach (LanguageData data in source.mLanguages)
                    if (data.Name == language)
                        return data.Name;
            foreach (LanguageSource source in Sources)
                foreach (LanguageData data in source.mLanguages)
                    if (data.Name.StartsWith(language + " (", StringComparison.Ordinal))
                        return data.Name;
            return null;
        }

        private static string GetLanguageCode(string language)
        {
            foreach (LanguageSource source in Sources)
            {
                int index = source.GetLanguageIndex(language);
                if (index >= 0)
                    return source.mLanguages[index].Code;
            }
            return null;
        }

        private static string GetLanguageFromCode(string code)
        {
            foreach (LanguageSource source in Sources)
            {
                int index = source.GetLanguageIndexFromCode(code);
                if (index >= 0)
                    return source.mLanguages[index].Name;
            }
            return null;
        }
    }
}
