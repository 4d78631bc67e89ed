/*
 * Masks banned words in user text with "*", loading a per-language word list on first use. Init
 * loads a text asset named after the current language code, splits it on "|" and hands the words
 * to IllegalWordDetection. Filter runs Init once, until Dispose resets the flag. Simplified
 * Chinese matches words anywhere in the text; other languages match whole words only. Any
 * exception returns the input unchanged.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class IllegalWordsUtils
{
    enum FilterType
    {
        MATCH_ALL = 0,
        MATCH_PART
    }

    private const string FILTER_SOURCE_PATH = "TextAsset/WordFilter/FilterSource_";

    private const string PUNCTUATION_MARKER = "`";

    private static string[] lineArray;

    private static bool inited = false;

    public static void Init()
    {
        TextAsset asset = AssetManager.Instance.HandyLoad(FILTER_SOURCE_PATH + LocalizationManager.CurrentLanguageCode) as TextAsset;

        // If the asset is missing, lineArray keeps its earlier value, or null, and is still passed
        // on.
        if (asset != null)
        {
            lineArray = asset.text.Split("|"[0]);
        }
        
        IllegalWordDetection.Init(lineArray);
    }   

    public static string Filter(string content)
    {
        string oriContent = string.Copy(content);
        if (!inited)
        {
            Init();
            inited = true;
        }
        try
        {
            if (CurrentFilterType() == FilterType.MATCH_ALL)
            {
                // Spaces become markers and the text is wrapped in markers, so words are bounded
                // on both sides. For example, "ab c" (4 chars) becomes "`ab`c`" (6). Substring(1,
                // 4) strips the outer markers, giving "ab`c" and then "ab c". This assumes the
                // filtered text keeps its length.
                content = PUNCTUATION_MARKER + content.Replace(" ", PUNCTUATION_MARKER) + PUNCTUATION_MARKER;
                string tmpFilterResult = IllegalWordDetection.Filter(content, "*").Substring(1, content.Length - 2);
                return tmpFilterResult.Replace(PUNCTUATION_MARKER, " ");
            }
            return IllegalWordDetection.Filter(content, "*");
        }
        catch
        {
            return oriContent;
        }
    }

    public static bool WarningIllegalWords(string content)
    {
        string oriContent = string.Copy(content);
        // Any change made by filtering counts as illegal: a toast is shown and the method returns
        // true.
        if (!content.Equals(Filter(oriContent)))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_all_name_failure"), null, 4f, false);
            return true;
        }
        return false;
    }

    public static void Dispose()
    {
        inited = false;
    }

    private static FilterType CurrentFilterType()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "zh-CN":
                return FilterType.MATCH_PART;
            default:
                return FilterType.MATCH_ALL;
        }
    }
}
