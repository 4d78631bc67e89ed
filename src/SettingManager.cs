/*
 * A lazily created singleton that holds five on/off preferences. Each setter changes its field
 * only when the value differs, then saves all five flags through PlayerPrefsEx and raises
 * OnSettingChanged. Init loads the saved values, but only after Save has written "setting_init" at
 * least once. Until then the field defaults remain: dalton and priority selection are off, and the
 * rest are on.
 */
using System;

public class SettingManager
{
    public event Action OnSettingChanged;
    static SettingManager _instance;

    private bool _isMusicOff;
    private bool _isSFXOff;
    private bool _isEnvironmentOff;
    /// <summary>
    /// These two flags start as true, so they count as "off" until a stored value says otherwise.
    /// </summary>
    private bool _isDaltonOff = true;
    private bool _isPrioritySelectionOff = true;

    public static SettingManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new SettingManager();
            return _instance;
        }
    }

    /// <summary>
    /// Writes every flag, not just the one that changed, and marks setting_init so that Init will
    /// load them. A stored 1 means "off" under every key, including music_play.
    /// </summary>
    void Save()
    {
        PlayerPrefsEx.SetInt("setting_init", 1);
        PlayerPrefsEx.SetInt("music_play", _isMusicOff ? 1 : 0);
        PlayerPrefsEx.SetInt("sfx_play", _isSFXOff ? 1 : 0);
        PlayerPrefsEx.SetInt("environment", _isEnvironmentOff ? 1 : 0);
        PlayerPrefsEx.SetInt("dalton_mode", _isDaltonOff ? 1 : 0);
        PlayerPrefsEx.SetInt("priority_selection", _isPrioritySelectionOff ? 1 : 0);
    }

    /// <summary>
    /// Skips the raise when nothing has subscribed.
    /// </summary>
    void Notify()
    {
        if (OnSettingChanged != null)
            OnSettingChanged();
    }

    public bool IsSFXOff
    {
        get
        {
            return _isSFXOff;
        }
        set
        {
            if (_isSFXOff != value)
            {
                _isSFXOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsMusicOff
    {
        get
        {
            return _isMusicOff;
        }
        set
        {
            if (_isMusicOff != value)
            {
                _isMusicOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsEnvironmentOff
    {
        get
        {
            return _isEnvironmentOff;
        }
        set
        {
            if (_isEnvironmentOff != value)
            {
                _isEnvironmentOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsPrioritySelectionOff
    {
        get
        {
            return _isPrioritySelectionOff;
        }
        set
        {
            if (_isPrioritySelectionOff != value)
            {
                _isPrioritySelectionOff = value;
                Save();
                Notify();
            }
        }
    }

    public bool IsDaltonOff
    {
        set
        {
            if(_isDaltonOff != value)
            {
                _isDaltonOff = value;
                Save();
                Notify();
            }
        }
        get
        {
            return _isDaltonOff;
        }
    }

    /// <summary>
    /// Does nothing if setting_init was never written. Init neither saves nor raises
    /// OnSettingChanged.
    /// </summary>
    public void Init()
    {
        int init = PlayerPrefsEx.GetInt("setting_init");
        if (init > 0)
        {
            _isMusicOff = PlayerPrefsEx.GetInt("music_play") > 0;
            _isSFXOff = PlayerPrefsEx.GetInt("sfx_play") > 0;
            _isEnvironmentOff = PlayerPrefsEx.GetInt("environment") > 0;
            _isDaltonOff = PlayerPrefsEx.GetInt("dalton_mode") > 0;
            // When dalton_mode is absent, the flag is forced back to true instead of taking the
            // value GetInt returned.
            if(PlayerPrefsEx.HasKey("dalton_mode") == false)
            {
                _isDaltonOff = true;
            }
            if(PlayerPrefsEx.HasKey("priority_selection"))
            {
                _isPrioritySelectionOff = PlayerPrefsEx.GetInt("priority_selection") > 0;
            }
            else
            {
                _isPrioritySelectionOff = true;
            }
        }
    }
}
