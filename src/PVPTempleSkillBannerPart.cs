/*
 * Shows, under a tile banner, the temple skill an alliance is charging and one active temple buff
 * at a time. SetTileData stores the tile and redraws. Each second, SecondTick advances a
 * five-second rotation through the releasing buffs and redraws again. Every redraw rebuilds the
 * charging and releasing lists from the tile's magic ids, destroys the previous sprites, then
 * updates the buff icon and the charging skill's icon, countdown and bar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;

public class PVPTempleSkillBannerPart : MonoBehaviour
{
    [SerializeField]
    protected UISpriteMeshProgressBar m_leftTimeProgressBar;
    [SerializeField]
    protected TextMesh m_leftTimeText;
    [SerializeField]
    protected SpriteRenderer m_skillIcon;
    [SerializeField]
    protected SpriteRenderer m_buffIcon;
    [SerializeField]
    protected GameObject m_rootSkill;
    [SerializeField]
    protected GameObject m_rootBuff;

    protected TileData m_tileData;
    protected int m_currentBuffIndex;

    protected SpriteCreator m_spriteCreator = new SpriteCreator();

    /// <summary>
    /// Seconds left before the buff icon moves to the next releasing skill; it is reset to
    /// BUFF_ICON_TIME on enable and at each rotation.
    /// </summary>
    protected int m_buffIconTime = BUFF_ICON_TIME;

    protected List<AllianceMagicData> m_allPowerUpMagicData = new List<AllianceMagicData>();
    protected List<AllianceMagicData> m_allEffectMagicData = new List<AllianceMagicData>();

    private static int BUFF_ICON_TIME = 5;

    protected BetterList<long> TempleSkillEffected
    {
        get
        {
            return m_tileData.MagicIds;
        }
    }

    /// <summary>
    /// Picks the charging skill with the earliest TimerEnd; on a tie the one listed first wins, and
    /// an empty list gives null.
    /// </summary>
    protected AllianceMagicData CurrentPowerUpMagicData
    {
        get
        {
            if (m_allPowerUpMagicData.Count <= 0)
                return null;

            AllianceMagicData ret = m_allPowerUpMagicData[0];

            AllianceMagicData node = null;
            for (int i = 1, count = m_allPowerUpMagicData.Count; i < count; ++i)
            {
                node = m_allPowerUpMagicData[i];
                if (node.TimerEnd < ret.TimerEnd)
                {
                    ret = node;
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Skills are split by their string state: "charging" entries feed the skill panel and
    /// "releasing" entries feed the rotating buff. Ids missing from the DB, or in other states, are
    /// dropped.
    /// </summary>
    protected void UpdateMagicData()
    {
        m_allPowerUpMagicData.Clear();
        m_allEffectMagicData.Clear();

        foreach (var item in m_tileData.MagicIds)
        {
            AllianceMagicData magicData = DBManager.inst.DB_AllianceMagic.Get(item);
            if (magicData != null && magicData.CurrentState == "charging")
            {
                m_allPowerUpMagicData.Add(magicData);
            }

            if (magicData != null && magicData.CurrentState == "releasing")
            {
                m_allEffectMagicData.Add(magicData);
            }
        }
    }

    private void OnEnable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent += this.SecondTick;
        }

        m_buffIconTime = BUFF_ICON_TIME;
        m_currentBuffIndex = 0;
    }

    private void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= this.SecondTick;
        }

        if (this.m_skillIcon)
        {
            this.m_skillIcon.sprite = null;
        }

        m_spriteCreator.DestroyAllCreated();
    }

    protected void SecondTick(int delta)
    {
        if (m_tileData != null)
        {
            // With 3 releasing buffs the index goes 0, 1, 2, 0, moving every five ticks; with none
            // it stays 0 and UpdateBuff hides the buff root.
            if (--m_buffIconTime <= 0)
            {
                m_buffIconTime = BUFF_ICON_TIME;
                if (++m_currentBuffIndex >= m_allEffectMagicData.Count)
                {
                    m_currentBuffIndex = 0;
                }
            }

            this.UpdateUI(m_tileData);
        }
    }

    public void SetTileData(TileData tile)
    {
        // Passing the same tile again does nothing; per-second updates come from SecondTick
        // instead.
        if (tile != m_tileData)
        {
            m_tileData = tile;
            UpdateUI(m_tileData);
        }
    }

    private void UpdateUI(TileData tileData)
    {
        UpdateMagicData();
        // Both icons share one SpriteCreator, so the old sprites are destroyed once here and
        // UpdateBuff and UpdateTempleSkill each create a fresh one afterwards.
        m_spriteCreator.DestroyAllCreated();
        UpdateBuff();
        UpdateTempleSkill();
    }

    protected void UpdateTempleSkill()
    {
        bool hasData = false;
        // The property rescans the list on each access and returns the same entry every time
        // within this call.
        if (CurrentPowerUpMagicData != null)
        {
            TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById( CurrentPowerUpMagicData.ConfigId );
            if (skillInfo != null)
            {
                hasData = true;

                m_skillIcon.sprite = m_spriteCreator.CreateSprite(skillInfo.IconPath);
                long end = CurrentPowerUpMagicData.TimerEnd - NetServerTime.inst.ServerTimestamp;
                m_leftTimeText.text = Utils.FormatTime((int)end, false, false);
                m_leftTimeProgressBar.SetProgress((float)(end) / (float)skillInfo.DonationTime);
            }
        }

        this.m_rootSkill.SetActive(hasData);
    }

    protected void UpdateBuff()
    {
        bool hasData = false;
        // The index can be past the end when buffs end between rotations; the buff root is then
        // hidden until the next rotation wraps the index to 0.
        if (m_currentBuffIndex < m_allEffectMagicData.Count)
        {
            AllianceMagicData magicData = m_allEffectMagicData[m_currentBuffIndex];
            TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById( magicData.ConfigId );
            if (skillInfo != null)
            {
                m_buffIcon.sprite = m_spriteCreator.CreateSprite(skillInfo.IconPath);

                hasData = true;
            }
        }

        m_rootBuff.SetActive(hasData);
    }
}
