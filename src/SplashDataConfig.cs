using System.Collections.Generic;

/// <summary>
/// The splash screen's loading phases: how far the progress bar stands when each phase is done
/// and the localized tip shown while it runs. Values rise in the order Preloader runs the states.
/// </summary>
public static class SplashDataConfig
{
    /// <summary>
    /// How many bundles the bundle stages start caching in one tick.
    /// </summary>
    public const int CACHE_BUNDLE_COUT_FRAME = 3;

    public enum Phase
    {
        None,
        GameVersion,
        Gateway,
        Init,
        SetupSDK,
        ConfigFilesVersion,
        BunldeInfoVersion,
        LoadBundles,
        LoadPreUI,
        LoadConfigFiles,
        Prelogin,
        LoadUserData,
        ConnectRTM,
        PreOpen,
        OTAUpdate,
    }

    static Dictionary<Phase, float> _values;
    static Dictionary<Phase, string> _tips;

    public static void Init()
    {
        if (_values != null)
            return;

        _values = new Dictionary<Phase, float>
        {
            { Phase.None, 0f },
            { Phase.GameVersion, 0.02f },
            { Phase.Gateway, 0.05f },
            { Phase.Init, 0.1f },
            { Phase.SetupSDK, 0.15f },
            { Phase.ConfigFilesVersion, 0.2f },
            { Phase.BunldeInfoVersion, 0.25f },
            { Phase.LoadBundles, 0.4f },
            { Phase.LoadPreUI, 0.45f },
            { Phase.LoadConfigFiles, 0.65f },
            { Phase.Prelogin, 0.7f },
            { Phase.LoadUserData, 0.85f },
            { Phase.ConnectRTM, 0.9f },
            { Phase.PreOpen, 1f },
            { Phase.OTAUpdate, 1f },
        };

        _tips = new Dictionary<Phase, string>
        {
            { Phase.GameVersion, "load_check_version" },
            { Phase.Gateway, "load_connect_gateway" },
            { Phase.Init, "load_init" },
            { Phase.SetupSDK, "load_setup_sdk" },
            { Phase.ConfigFilesVersion, "load_config_version" },
            { Phase.BunldeInfoVersion, "load_bundle_version" },
            { Phase.LoadBundles, "load_cache_bundle" },
            { Phase.LoadPreUI, "load_pre_ui" },
            { Phase.LoadConfigFiles, "load_config_files" },
            { Phase.Prelogin, "load_pre_login" },
            { Phase.LoadUserData, "load_user_data" },
            { Phase.ConnectRTM, "load_connect_chat" },
            { Phase.PreOpen, "load_pre_open" },
            { Phase.OTAUpdate, "load_ota_update" },
        };
    }

    /// <summary>
    /// The bar's value, 0 to 1, once the phase is done.
    /// </summary>
    public static float GetValue(Phase phase)
    {
        Init();
        float value;
        return _values.TryGetValue(phase, out value) ? value : 0f;
    }

    /// <summary>
    /// The localized tip of the phase; empty for None.
    /// </summary>
    public static string GetTipFromPhaseKey(Phase phase)
    {
        Init();
        string key;
        if (!_tips.TryGetValue(phase, out key))
            return string.Empty;
        return I2.Loc.ScriptLocalization.Get(key, true);
    }
}
