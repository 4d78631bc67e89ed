/*
 * Shows an alliance emblem built from three sprite layers and a particle effect chosen by the
 * pattern. SetSymbols takes either three indexes or one packed code and sets the flag, shield and
 * pattern sprites. It swaps the effect only when the pattern's effect path changes. GetSymbol and
 * the Get* readers pack and unpack the three indexes as bytes of one int.
 */
using UnityEngine;
using DB;

public class PVPAllianceSymbol : MonoBehaviour
{
    #region FIELDS
    public static string[] FLAG_SPRITES =
    {
        "icon_alliance_flag_01",
        "icon_alliance_flag_02",
        "icon_alliance_flag_03",
        "icon_alliance_flag_04",
        "icon_alliance_flag_05",
        "icon_alliance_flag_06",
        "icon_alliance_flag_07",
        "icon_alliance_flag_08",
        "icon_alliance_flag_09",
        "icon_alliance_flag_10",
    };

    public static string[] SHIELD_SPRITES =
    {
        "icon_alliance_shield_01",
        "icon_alliance_shield_02",
        "icon_alliance_shield_03",
        "icon_alliance_shield_04",
        "icon_alliance_shield_05",
        "icon_alliance_shield_06",
        "icon_alliance_shield_07",
        "icon_alliance_shield_08",
        "icon_alliance_shield_09",
        "icon_alliance_shield_10",
    };

    public static string[] PATTERN_SPRITES =
    {
        "icon_alliance_pattern_01",
        "icon_alliance_pattern_02",
        "icon_alliance_pattern_03",
        "icon_alliance_pattern_04",
        "icon_alliance_pattern_05",
        "icon_alliance_pattern_06",
        "icon_alliance_pattern_07",
        "icon_alliance_pattern_08",
        "icon_alliance_pattern_09",
        "icon_alliance_pattern_10",
    };
    #endregion

    #region SERIALS
    [SerializeField]
    private UISpriteMesh m_Flag = null;
    [SerializeField]
    private UISpriteMesh m_Shield = null;
    [SerializeField]
    private UISpriteMesh m_Pattern = null;
    [SerializeField]
    private float m_ParticleScale = 0.4f;
    [SerializeField]
    private float m_ParticleRootScale = 0.4f;
    #endregion

    /// <summary>
    /// Screens at or wider than this ratio scale effects by 1; narrower screens scale them down.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 16.0f / 9.0f;

    /// <summary>
    /// These are copied onto the effect when it is created, so set them before calling SetSymbols.
    /// </summary>
    public int SortingOrder;
    public string SortingLayerName = "Default";

    private GameObject m_VFX = null;
    private string m_VfxName;

    /// <summary>
    /// A 1024 by 768 screen has ratio 1.333, giving 1.333 / 1.778 = 0.75; a 1920 by 1080 screen
    /// gives 1.
    /// </summary>
    private float AdjustResolution()
    {
        float sceenRatio = Screen.width * 1.0f / Screen.height;
        float scale = sceenRatio / DEFAULT_DESIGN_RATIO;

        if (sceenRatio >= DEFAULT_DESIGN_RATIO)
        {
            scale = 1;
        }

        return scale;
    }

    public void SetSymbols( int flag, int shield, int pattern )
    {
        // An index past the end of its table falls back to a fixed entry: the first flag, the
        // second shield and the third pattern.
        m_Flag.spriteName = flag < FLAG_SPRITES.Length ? FLAG_SPRITES[flag] : FLAG_SPRITES[0];
        m_Shield.spriteName = shield < SHIELD_SPRITES.Length ? SHIELD_SPRITES[shield] : SHIELD_SPRITES[1];
        m_Pattern.spriteName = pattern < PATTERN_SPRITES.Length ? PATTERN_SPRITES[pattern] : PATTERN_SPRITES[2];

        // The effect path follows the pattern sprite, so pattern index 3 gives
        // "Prefab/VFX/fx_icon_alliance_pattern_04".
        string vfxName = string.Format("Prefab/VFX/fx_{0}", m_Pattern.spriteName);
        if (m_VfxName != vfxName)
        {
            m_VfxName = vfxName;

            if (m_VFX != null)
            {
                GameObject.Destroy(m_VFX);
                m_VFX = null;
            }

            GameObject vfxPrefab = AssetManager.Instance.Load(vfxName, null) as GameObject;
            if (vfxPrefab)
            {
                m_VFX = GameObject.Instantiate(vfxPrefab);

                ParticleSortingOrderModifier modifier = m_VFX.AddComponent<ParticleSortingOrderModifier>();
                modifier.SortingLayerName = SortingLayerName;
                modifier.SortingOrder = SortingOrder;

                // On a 0.75 screen with the default scales, the effect root is scaled by 0.75 *
                // 0.4 = 0.3, and the particles get the same product with m_ParticleScale.
                float scale = AdjustResolution();

                m_VFX.transform.parent = this.gameObject.transform;
                m_VFX.transform.localPosition = Vector3.zero;
                m_VFX.transform.localRotation = Quaternion.identity;
                m_VFX.transform.localScale = new Vector3(scale * m_ParticleRootScale, scale * m_ParticleRootScale, scale * m_ParticleRootScale);

                // Gives the effect and all its children this object's layer, so it renders with
                // the emblem.
                NGUITools.SetLayer(m_VFX, gameObject.layer);

                ParticleScaler particleScaler = m_VFX.GetComponent<ParticleScaler>();
                particleScaler.particleScale = scale * m_ParticleScale;
                particleScaler.alsoScaleGameobject = false;
            }

            // The asset is unloaded once the instance exists, whether or not the load returned a
            // prefab.
            AssetManager.Instance.UnLoadAsset(vfxName, null, null);
        }
    }

    public void SetSymbols( int symbolCode )
    {
        int flag = GetFlag(symbolCode);
        int shield = GetShield(symbolCode);
        int pattern = GetPattern(symbolCode);

        SetSymbols(flag, shield, pattern);
    }

    /// <summary>
    /// Byte 0 holds the flag, byte 1 the shield and byte 2 the pattern.
    /// </summary>
    public static int GetFlag(int symbol)
    {
        return symbol & 0xff;
    }

    public static int GetShield(int symbol)
    {
        return (symbol >> 8) & 0xff;
    }

    public static int GetPattern(int symbol)
    {
        return (symbol >> 16) & 0xff;
    }

    /// <summary>
    /// Each index is masked to 8 bits, so GetSymbol(3, 5, 7) = 3 + 5 * 256 + 7 * 65536 = 460035.
    /// GetFlag, GetShield and GetPattern read that back as 3, 5 and 7.
    /// </summary>
    public static int GetSymbol(int flag, int shield, int pattern)
    {
        int symbol = 0;
        symbol |= (flag & 0xff);
        symbol |= (shield & 0xff) << 8;
        symbol |= (pattern & 0xff) << 16;
        return symbol;
    }
}
