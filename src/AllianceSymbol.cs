/*
 * Shows an alliance emblem built from three sprite layers (flag, shield and pattern) and attaches
 * a particle effect chosen by the pattern. Static helpers pack the three layer indices into one
 * int, 8 bits each, and unpack them again. SetSymbols sets the sprites. It replaces the effect
 * only when the pattern's effect path changes, and scales the new effect down on screens narrower
 * than the design ratio.
 */
using UnityEngine;

public class AllianceSymbol : MonoBehaviour
{
    /// <summary>
    /// Reference aspect ratio, about 1.778; narrower screens scale the effect down.
    /// </summary>
    private const float DEFAULT_DESIGN_RATIO = 1920f / 1080f; // 16:9 = 1920:1080

    public static string[] FLAG_SPRITES = new string[] {
        "icon_alliance_flag_01",
        "icon_alliance_flag_02",
        "icon_alliance_flag_03",
        "icon_alliance_flag_04",
        "icon_alliance_flag_05",
        "icon_alliance_flag_06",
        "icon_alliance_flag_07",
        "icon_alliance_flag_08",
        "icon_alliance_flag_09",
        "icon_alliance_flag_10"
    };

    public static string[] SHIELD_SPRITES = new string[] {
        "icon_alliance_shield_01",
        "icon_alliance_shield_02",
        "icon_alliance_shield_03",
        "icon_alliance_shield_04",
        "icon_alliance_shield_05",
        "icon_alliance_shield_06",
        "icon_alliance_shield_07",
        "icon_alliance_shield_08",
        "icon_alliance_shield_09",
        "icon_alliance_shield_10"
    };

    public static string[] PATTERN_SPRITES = new string[] {
        "icon_alliance_pattern_01",
        "icon_alliance_pattern_02",
        "icon_alliance_pattern_03",
        "icon_alliance_pattern_04",
        "icon_alliance_pattern_05",
        "icon_alliance_pattern_06",
        "icon_alliance_pattern_07",
        "icon_alliance_pattern_08",
        "icon_alliance_pattern_09",
        "icon_alliance_pattern_10"
    };

    [SerializeField]
    private UISprite m_Flag;

    [SerializeField]
    private UISprite m_Shield;

    [SerializeField]
    private UISprite m_Pattern;

    /// <summary>
    /// For example, a 4:3 screen gives 1.333 / 1.778 = 0.75; a screen as wide as 16:9 or wider
    /// gives 1.
    /// </summary>
    private float AdjustResolution()
    {
        float width = Screen.width * 1.0f;
        float height = Screen.height * 1.0f;
        float aspect = width / height;
        float scale = aspect / DEFAULT_DESIGN_RATIO;
        if (aspect >= DEFAULT_DESIGN_RATIO)
            scale = 1f;

        return scale;
    }

    public void SetSymbols(int flag, int shield, int pattern)
    {
        // An index past the end of its array falls back to a fixed default, which differs per
        // layer: flag 0, shield 1, pattern 2.
        m_Flag.spriteName = flag < FLAG_SPRITES.Length ? FLAG_SPRITES[flag] : FLAG_SPRITES[0];
        m_Shield.spriteName = shield < SHIELD_SPRITES.Length ? SHIELD_SPRITES[shield] : SHIELD_SPRITES[1];
        m_Pattern.spriteName = pattern < PATTERN_SPRITES.Length ? PATTERN_SPRITES[pattern] : PATTERN_SPRITES[2];

        // Add Particle Effect
        string effectFilePath = string.Format("Prefab/VFX/fx_{0}", m_Pattern.spriteName);
        // The same pattern keeps its existing effect, so changing only the flag or shield does not
        // reload it.
        if (m_VfxName != effectFilePath)
        {
            // The name is stored before loading, so a path that fails to load is not tried again
            // until the pattern changes.
            m_VfxName = effectFilePath;

            if (m_VFX)
            {
                // The old effect is hidden and detached from this symbol before it is destroyed.
                m_VFX.SetActive(false);
                m_VFX.transform.parent = null;
                Component.Destroy(m_VFX);
                m_VFX = null;
            }

            GameObject VFX = AssetManager.Instance.HandyLoad(effectFilePath) as GameObject;
            if (VFX != null)
            {
                m_VFX = Instantiate(VFX);
                // Passes this symbol's sorting layer and order on to the particles.
                ParticleSortingOrderModifier effect_sm = m_VFX.AddComponent<ParticleSortingOrderModifier>();
                effect_sm.SortingLayerName = SortingLayerName;
                effect_sm.SortingOrder = SortingOrder;

                float scale = AdjustResolution();
                m_VFX.transform.parent = gameObject.transform;
                m_VFX.transform.localPosition = Vector3.zero;
                m_VFX.transform.localRotation = Quaternion.identity;
                // Change this value to adjust local scale of particle system root. 
                m_VFX.transform.localScale = new Vector3(scale * m_ParticleRootScale, scale * m_ParticleRootScale, scale * m_ParticleRootScale);
                NGUITools.SetLayer(m_VFX, gameObject.layer);
                ParticleScaler ps_psr = m_VFX.GetComponent<ParticleScaler>();
                // The effect prefab must carry a ParticleScaler, which receives the same screen
                // factor times m_ParticleScale.
                ps_psr.particleScale = scale * m_ParticleScale;
                ps_psr.alsoScaleGameobject = m_ScaleGameObject;
            }
        }
    }

    public void SetSymbols(int symbolCode)
    {
        int flag = GetFlag(symbolCode);
        int shield = GetShield(symbolCode);
        int pattern = GetPattern(symbolCode);
        SetSymbols(flag, shield, pattern);
    }

    /// <summary>
    /// Bits 0 to 7 hold the flag, bits 8 to 15 the shield, and bits 16 to 23 the pattern; higher
    /// bits are ignored.
    /// </summary>
    public static int GetFlag(int symbol)
    {
        return symbol & 0xFF;
    }

    public static int GetShield(int symbol)
    {
        return symbol >> 8 & 0xFF;
    }

    public static int GetPattern(int symbol)
    {
        return symbol >> 16 & 0xFF;
    }

    /// <summary>
    /// Inverse of the getters; each index is masked to 8 bits. For example, (3, 5, 7) gives 3 +
    /// 1280 + 458752 = 460035.
    /// </summary>
    public static int GetSymbol(int flag, int shield, int pattern)
    {
        int result = 0;

        result |= flag & 0xFF;
        result |= (shield & 0xFF) << 8;
        result |= (pattern & 0xFF) << 16;

        return result;
    }

    #region Particle modifier
    /// <summary>
    /// Both scales are multiplied by the screen factor from AdjustResolution.
    /// </summary>
    [SerializeField]
    private float m_ParticleScale = 0.4f;
    [SerializeField]
    private float m_ParticleRootScale =  0.4f;
    [SerializeField]
    private bool m_ScaleGameObject = true;
    public int SortingOrder = 0;
    public string SortingLayerName = "Default";
    /// <summary>
    /// Current effect instance and its path, which SetSymbols compares against to avoid reloading.
    /// </summary>
    GameObject m_VFX = null;
    string m_VfxName = null;
    #endregion
}
