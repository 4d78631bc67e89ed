// Stand-in for I2 Localization (I2.Loc): LanguageSource, one source of terms, read from a terms file.
//
// Terms file: Assets/Resources/<source name>.json, under Application.dataPath (the Assets folder), where I2 would
// load the source's prefab from Resources: "I2Loading" reads Assets/Resources/I2Loading.json and "I2Languages_en"
// reads Assets/Resources/I2Languages_en.json.
// Plain JSON: the languages of the source in order (code -> name as I2 names them), and each term with its text
// by language code. A text may hold parameters as I2 writes them, {[name]}, filled by ScriptLocalization.GetWithPara
// (by name) and GetWithMultyContents (by position: {[0]}, {[1]}, ...).
//   {
//     "languages": { "en": "English", "zh-CN": "Chinese (Simplified)" },
//     "terms": {
//       "id_uppercase_confirm": { "en": "CONFIRM", "zh-CN": "确认" },
//       "alliance_knowledge_level_num": { "en": "Level {[num]}" }
//     }
//   }
// A language a term has no text for (or an empty text) counts as not there in that source.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class LanguageSource
    {
        public string Name;
        public List<LanguageData> mLanguages = new List<LanguageData>();
        private readonly Dictionary<string, Dictionary<string, string>> mTerms = new Dictionary<string, Dictionary<string, string>>();

        // The source kept in the terms file of that name, or null when there is none.
        public static LanguageSource Load(string name)
        {
            string path = Path.Combine(Application.dataPath, "Resources", name + ".json");
            if (!File.Exists(path))
                return null;
            var source = new LanguageSource { Name = name };
            JObject root = JObject.Parse(File.ReadAllText(path));
            if (root["languages"] is JObject languages)
            {
                foreach (var language in languages.Properties())
                    source.mLanguages.Add(new LanguageData { Code = language.Name, Name = (string)language.Value });
            }
            if (root["terms"] is JObject terms)
            {
                foreach (var term in terms.Properties())
                {
                    var texts = new Dictionary<string, string>();
                    if (term.Value is JObject byCode)
                    {
                        foreach (var text in byCode.Properties())
                            texts[text.Name] = (string)text.Value;
                    }
                    source.mTerms[term.Name] = texts;
                }
            }
            return source;
        }

        public int GetLanguageIndex(string languageName)
        {
            return mLanguages.FindIndex(l => l.Name == languageName);
        }

        public int GetLanguageIndexFromCode(string code)
        {
            return mLanguages.FindIndex(l => l.Code == code);
        }

        public bool TryGetTermTranslation(string term, string languageCode, out string translation)
        {
            translation = null;
            return term != null && languageCode != null && mTerms.TryGetValue(term, out var texts) &&
                   texts.TryGetValue(languageCode, out translation) && !string.IsNullOrEmpty(translation);
        }
    }
}
