/*
 * Cycles the dungeon battle speed among 1x, 2x and 4x, setting Time.timeScale and the button icon
 * together. The chosen index is saved per user and re-read on start, re-enable and Reset.
 * Disabling drops back to normal speed when Restore is set.
 */
using UnityEngine;

public class DragonKnightSpeedUpButton : MonoBehaviour
{
    private const string SPEED_KEY = "dungeon_speedup_index";
    private readonly int[] m_Speeds = new int[3] { 1, 2, 4 };
    private readonly string[] m_Icons = new string[3] 
    { 
        "icon_dungeon_battle_original_speed"
        , "icon_dungeon_battle_double_speed"
        , "icon_dungeon_battle_quadruple_speed"
    };

    public UISprite m_SpeedIcon;
    public bool Restore = true;

    private int m_SpeedIndex;
    private bool m_Start;
    public System.Action callback;

    private void Start()
    {
        m_Start = true;
        m_SpeedIndex = PlayerPrefsEx.GetIntByUid(SPEED_KEY);
        UpdateSpeed();
    }

    private void OnEnable()
    {
        // Before Start has run, Start does the reading itself.
        if (m_Start)
        {
            m_SpeedIndex = PlayerPrefsEx.GetIntByUid(SPEED_KEY);
            UpdateSpeed();
        }
    }

    private void OnDisable()
    {
        if (Restore)
        {
            // Not saved, so re-enabling brings the stored speed back.
            m_SpeedIndex = 0;
            UpdateSpeed();
        }
    }

    public void OnSpeedup()
    {
        // Wraps within the speeds the VIP level allows. With Length 2, index 1 wraps to 0; with
        // Length 1 the speed stays at 1x.
        m_SpeedIndex = (m_SpeedIndex + 1)%Length;
        PlayerPrefsEx.SetIntByUid(SPEED_KEY, m_SpeedIndex);
        UpdateSpeed();
        if (callback != null)
        {
            callback();
        }
    }

    public void Reset()
    {
        if (m_Start)
        {
            m_SpeedIndex = PlayerPrefsEx.GetIntByUid(SPEED_KEY);
            UpdateSpeed();
        }
    }

    private void UpdateSpeed()
    {
        Time.timeScale = m_Speeds[m_SpeedIndex];
        m_SpeedIcon.spriteName = m_Icons[m_SpeedIndex];
    }

    /// <summary>
    /// 3 with the 4x privilege, 2 with only the 2x privilege, otherwise 1.
    /// </summary>
    private int Length
    {
        get
        {
            bool activity = PlayerData.inst.hostPlayer.VIPActive;
            if (activity)
            {
                VIP_Level_Info info = PlayerData.inst.hostPlayer.VIPLevelInfo;
                if (info.ContainsPrivilege("dk_dungeon_speedup_4"))
                {
                    return 3;
                }
                if (info.ContainsPrivilege("dk_dungeon_speedup_2"))
                {
                    return 2;
                }
            }
            return 1;
        }
    }
}
