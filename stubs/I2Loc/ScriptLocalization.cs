// Stand-in for I2 Localization (I2.Loc): ScriptLocalization, the game's script access to terms: Get, and the
// game's own GetWithPara (parameters by name) and GetWithMultyContents (parameters by position), which fill the
// {[name]} / {[0]} parameters of the text before the right-to-left fix. A term no source has answers string.Empty.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        public static string Get(string Term, bool FixForRTL = false)
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL);
        }

        public static string GetWithPara(string Term, Dictionary<string, string> para, bool FixForRTL = false)
        {
            string text = LocalizationManager.GetTermTranslation(Term, false);
            if (para != null)
            {
                foreach (var pair in para)
                    text = text.Replace("{[" + pair.Key + "]}", pair.Value);
            }
            return FixForRTL ? LocalizationManager.ApplyRTLfix(text) : text;
        }

        public static string GetWithMultyContents(string Term, bool FixForRTL, params string[] contents)
        {
            string text = LocalizationManager.GetTermTranslation(Term, false);
            if (contents != null)
            {
                for (int i = 0; i < contents.Length; i++)
                    text = text.Replace("{[" + i + "]}", contents[i]);
            }
            return FixForRTL ? LocalizationManager.ApplyRTLfix(text) : text;
        }
    }
}
