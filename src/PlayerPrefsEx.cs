/*
 * Thin layer over PlayerPrefs. The plain methods pass keys through unchanged and are shared by
 * every account, while the ByUid methods first append the signed-in player's uid to the key.
 */
using DB;
using UnityEngine;

/// <summary>
/// PlayerPrefs, with ...ByUid variants whose keys belong to the signed-in player, so two accounts
/// on one device keep their own settings.
/// </summary>
public static class PlayerPrefsEx
{
    /// <summary>
    /// Key sound with uid 42 becomes sound_42. The uid is read at each call, so values follow
    /// whichever player is signed in at that moment.
    /// </summary>
    static string UidKey(string key)
    {
        return key + "_" + PlayerData.inst.uid;
    }

    public static bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void Save()
    {
        // Writes pending changes to disk; values set before this may be held only in memory.
        PlayerPrefs.Save();
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static bool HasUidKey(string key)
    {
        return PlayerPrefs.HasKey(UidKey(key));
    }

    public static int GetIntByUid(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(UidKey(key), defaultValue);
    }

    public static void SetIntByUid(string key, int value)
    {
        PlayerPrefs.SetInt(UidKey(key), value);
    }

    public static string GetStringByUid(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(UidKey(key), defaultValue);
    }

    public static void SetStringByUid(string key, string value)
    {
        PlayerPrefs.SetString(UidKey(key), value);
    }
}
