/*
 * Shows a king skill's icon, remaining time and bar on a city tile, refreshed on each Oscillator
 * second tick while enabled and when a different tile is assigned. Only the first entry of the
 * city's KillSkillEndTime map is read, and the root node stays visible only while that skill has
 * config data and time left. Icon sprites come from a SpriteCreator owned by this part and are
 * released on disable.
 */
using UnityEngine;

/// <summary> 
/// 皇宫技能标识
/// </summary>
public class PVPKingSkillBannerPart : MonoBehaviour
{
    [SerializeField] protected GameObject m_RootNode;
    [SerializeField] protected UISpriteMeshProgressBar m_Slider;
    [SerializeField] protected TextMesh m_LeftTime;
    [SerializeField] protected SpriteRenderer m_SkillIcon;
    private TileData m_TileData;
    private SpriteCreator m_SpriteCreator = new SpriteCreator();

    private void OnEnable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent += SecondTick;
        }
    }

    private void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= SecondTick;
        }
        if (m_SkillIcon)
        {
            // Clearing the icon before destroying the created sprites stops the renderer from
            // pointing at a destroyed sprite.
            m_SkillIcon.sprite = null;
        }
        m_SpriteCreator.DestroyAllCreated();
    }

    private void SecondTick(int timeStamp)
    {
        UpdateUI();
    }

    public void SetTileData(TileData tile)
    {
        // Assigning the same tile again skips the refresh, and the second tick keeps the display
        // current.
        if (m_TileData != tile)
        {
            m_TileData = tile;
            UpdateUI();
        }
    }

    private bool IsValid
    {
        get
        {
            return (m_TileData != null && m_TileData.CityData != null && m_TileData.CityData.KillSkillEndTime.Count > 0);
        }
    }

    private void UpdateUI()
    {
        bool isValid = false;
        if (IsValid)
        {
            using (var enumerator = m_TileData.CityData.KillSkillEndTime.GetEnumerator())
            {
                if (enumerator.MoveNext())
                {
                    var info = ConfigManager.inst.DB_KingSkill.GetById(enumerator.Current.Key);
                    if (info != null)
                    {
                        long timeLeft = enumerator.Current.Value - NetServerTime.inst.ServerTimestamp;
                        if (timeLeft > 0)
                        {
                            // Earlier sprites are destroyed before each new one is created, so
                            // only the latest icon sprite survives each tick.
                            m_SpriteCreator.DestroyAllCreated();
                            m_SkillIcon.sprite = m_SpriteCreator.CreateSprite(info.ImagePath);
                            m_LeftTime.text = Utils.FormatTime((int)timeLeft, false, false);
                            // Progress is the remaining time over the skill's full length of
                            // SkillParam1 hours: 2 hours with 3600 seconds left gives 0.5, so the
                            // bar shrinks as the skill runs down.
                            float progress = timeLeft / (info.SkillParam1 * 3600f);
                            m_Slider.SetProgress(progress);
                            isValid |= timeLeft > 0;
                        }
                    }
                }
            }
        }
        m_RootNode.SetActive(isValid);
    }
}
