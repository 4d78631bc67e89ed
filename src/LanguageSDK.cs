/*
 * Chooses the language the Funplus SDK is told to use, taken from either the device's system
 * language or the player's saved language. A lazily created single instance fills two lookup
 * tables in its constructor: one keyed by SystemLanguage enum names such as "ChineseSimplified",
 * and one keyed by short codes such as "zh-CN" or "ja". SetBiLanguage picks the source string,
 * GetLanguage tries the name table and then the code table, and the match is passed to
 * setGameLanguage. Empty or unknown strings become English.
 */
using UnityEngine;
using System.Collections.Generic;
using Funplus;

/// <summary>
/// 语言SDK
/// </summary>
public class LanguageSDK {
    /// <summary>
    /// 构造
    /// </summary>
    public LanguageSDK() {
        Init();
    }

    private static LanguageSDK _instance = null;
    /// <summary>
    /// 实例
    /// </summary>
    public static LanguageSDK Instance {
        get {
            // Created on first access; the constructor runs Init, so each instance fills its
            // tables once.
            if (_instance == null) {
                _instance = new LanguageSDK();
            }
            return _instance;
        }
    }

    private Dictionary<string, FunplusLanguage> _languageMap = new Dictionary<string, FunplusLanguage>();
    /// <summary>
    /// Holds short language codes and is consulted only when the enum-name table has no match.
    /// </summary>
    private Dictionary<string, FunplusLanguage> _languageMap2 = new Dictionary<string, FunplusLanguage>();

    private FunplusLanguage GetLanguage(string local) {
        // Null or empty input returns English before the dictionary lookups, which would throw on
        // a null key.
        if (string.IsNullOrEmpty(local)) {
            return FunplusLanguage.English;
        }

        if (_languageMap.ContainsKey(local)) {
            return _languageMap[local];
        }

        // For example "ja" misses the name table and matches here as Japanese, while "Japanese"
        // already matches in the first table.
        if (_languageMap2.ContainsKey(local)) {
            return _languageMap2[local];
        }
        // Strings missing from both tables, such as the name "Vietnamese", also end up as English.
        return FunplusLanguage.English;
    }

    /// <summary>
    /// 设置SDK语言
    /// </summary>
    /// <param name="isGameLanguage"></param>
    public void SetBiLanguage(bool isGameLanguage = false) {
        // In the editor this returns before any call reaches the SDK.
        if(Application.isEditor) {
            return;
        }
        string local = Application.systemLanguage.ToString();
        if(isGameLanguage) {
            // With isGameLanguage set, the saved player language replaces the system language and
            // goes through both tables like any other string.
            local = PlayerData.inst.userData.language;
        }
        Funplus.FunplusSdk.Instance.setGameLanguage(GetLanguage(local));
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so each key may appear only once per table and Init
    /// must not run twice on the same instance. Chinese and ChineseSimplified both map to
    /// SimplifiedChinese.
    /// </summary>
    private void Init() {        _languageMap.Add(SystemLanguage.ChineseSimplified.ToString(), FunplusLanguage.SimplifiedChinese);        _languageMap.Add(SystemLanguage.Chinese.ToString(), FunplusLanguage.SimplifiedChinese);        _languageMap.Add(SystemLanguage.ChineseTraditional.ToString(), FunplusLanguage.TraditionalChinese);        _languageMap.Add(SystemLanguage.Arabic.ToString(), FunplusLanguage.Arabic);        _languageMap.Add(SystemLanguage.Dutch.ToString(), FunplusLanguage.Dutch);        _languageMap.Add(SystemLanguage.English.ToString(), FunplusLanguage.English);        _languageMap.Add(SystemLanguage.French.ToString(), FunplusLanguage.French);        _languageMap.Add(SystemLanguage.German.ToString(), FunplusLanguage.German);        _languageMap.Add(SystemLanguage.Indonesian.ToString(), FunplusLanguage.Indonesian);        _languageMap.Add(SystemLanguage.Italian.ToString(), FunplusLanguage.Italian);        _languageMap.Add(SystemLanguage.Japanese.ToString(), FunplusLanguage.Japanese);        _languageMap.Add(SystemLanguage.Korean.ToString(), FunplusLanguage.Korean);        _languageMap.Add(SystemLanguage.Norwegian.ToString(), FunplusLanguage.Norwegian);        _languageMap.Add(SystemLanguage.Polish.ToString(), FunplusLanguage.Polish);        _languageMap.Add(SystemLanguage.Portuguese.ToString(), FunplusLanguage.Portuguese);        _languageMap.Add(SystemLanguage.Russian.ToString(), FunplusLanguage.Russian);        _languageMap.Add(SystemLanguage.Spanish.ToString(), FunplusLanguage.Spanish);        _languageMap.Add(SystemLanguage.Swedish.ToString(), FunplusLanguage.Swedish);        _languageMap.Add(SystemLanguage.Thai.ToString(), FunplusLanguage.Thai);        _languageMap.Add(SystemLanguage.Turkish.ToString(), FunplusLanguage.Turkish);         _languageMap2.Add("zh-CN", FunplusLanguage.SimplifiedChinese);        _languageMap2.Add("zh-TW", FunplusLanguage.TraditionalChinese);        _languageMap2.Add("nl", FunplusLanguage.Dutch);        _languageMap2.Add("en", FunplusLanguage.English);        _languageMap2.Add("fr", FunplusLanguage.French);        _languageMap2.Add("de", FunplusLanguage.German);        _languageMap2.Add("id", FunplusLanguage.Indonesian);        _languageMap2.Add("pt", FunplusLanguage.Portuguese);        _languageMap2.Add("it", FunplusLanguage.Italian);        _languageMap2.Add("ja", FunplusLanguage.Japanese);        _languageMap2.Add("ko", FunplusLanguage.Korean);        _languageMap2.Add("no", FunplusLanguage.Norwegian);        _languageMap2.Add("pl", FunplusLanguage.Polish);        _languageMap2.Add("ru", FunplusLanguage.Russian);        _languageMap2.Add("es", FunplusLanguage.Spanish);        _languageMap2.Add("sv", FunplusLanguage.Swedish);        _languageMap2.Add("th", FunplusLanguage.Thai);        _languageMap2.Add("tr", FunplusLanguage.Turkish);        _languageMap2.Add("ar", FunplusLanguage.Arabic);    }}
