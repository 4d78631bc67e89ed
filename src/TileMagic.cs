/*
 * Drives the visual effects of one map tile's alliance magic. Call UpdateVFX with the tile's
 * transform: it reads the tile's current magic ids, classifies each one from the magic and skill
 * tables, and creates or destroys looping buff, debuff and power-up effects to match. Ids that
 * were present on the last call but are gone now, and whose magic is releasing, trigger a one-shot
 * assault effect. Each effect id is -1 when nothing is playing. Hide stops the looping effects,
 * and Reset also stops the assault effect and forgets the earlier ids.
 */
using System.Collections.Generic;
using UnityEngine;
using DB;

public class TileMagic
{
	private const string VFX_PATH = "Prefab/VFX/Altar/";

	/// <summary>
	/// Holds the magic ids seen on the last UpdateVFX call, used to find the magic that has left
	/// the tile since then.
	/// </summary>
	protected List<long> m_previousMagicId = new List<long>();
	protected long m_benifetBuffEffectId = -1;
	protected long m_deleteBuffEffectId = -1;
	protected long m_assaultEffectId = -1;
    protected long m_powerupEffectId = -1;

	/// <summary>
	/// The anchor for the assault effect. It is created under the PVP map at the tile's position,
	/// not under the tile.
	/// </summary>
	DummyPoint m_dummyPoint;

	private TileData m_TileData;
    
    /// <summary>
    /// Stores the last sorting layer given, which UpdateVFX applies again to any effect it has just
    /// made.
    /// </summary>
    private int m_sortingLayerId;
    
    public TileMagic(TileData tileData)
	{
		m_TileData = tileData;
	}

	protected void CreateBenefetEffect(Transform parent)
	{
		// The old effect is deleted first, so at most one effect of each kind plays at a time.
		DestroyBenefetEffect ();
		m_benifetBuffEffectId = VfxManager.Instance.CreateAndPlay(VFX_PATH + "fx_dragon_altar_buff", parent);
	}
	
	protected void DestroyBenefetEffect()
	{
		if (m_benifetBuffEffectId != -1)
		{
			VfxManager.Instance.Delete(m_benifetBuffEffectId);
			m_benifetBuffEffectId = -1;
		}
	}

	protected void CreateDeleteBuffEffect(Transform parent)
	{
		DestroyDeleteBuffEffect();
		m_deleteBuffEffectId = VfxManager.Instance.CreateAndPlay(VFX_PATH + "fx_dragon_altar_debuff", parent);
	}
	
	protected void DestroyDeleteBuffEffect()
	{
		if (m_deleteBuffEffectId != -1)
		{
			VfxManager.Instance.Delete(m_deleteBuffEffectId);
			m_deleteBuffEffectId = -1;
		}
	}

    protected void CreatePowerupEffect(Transform parent)
    {
        DestroyPowerupEffect();
        m_powerupEffectId = VfxManager.Instance.CreateAndPlay(VFX_PATH + "fx_altar_locking", parent);
    }

    protected void DestroyPowerupEffect()
    {
        if (m_powerupEffectId != -1)
        {
            VfxManager.Instance.Delete(m_powerupEffectId);
            m_powerupEffectId = -1;
        }
    }

    protected void CreateAssaultEffect(Transform parent, string effectName)
	{
        AudioManager.Instance.PlaySound("sfx_alliance_altar_cast_spell", false);

		DestroyAssaultEffect();
		if (!m_dummyPoint)
		{
			m_dummyPoint = DummyPoint.Create(parent.position, PVPSystem.Instance.Map.transform);
		}
		// The dummy point is reused while it still exists, so later casts play at its first
		// position.
		m_assaultEffectId = VfxManager.Instance.CreateAndPlay(VFX_PATH + effectName, m_dummyPoint);
	}
	
	protected void DestroyAssaultEffect()
	{
		if (m_dummyPoint)
		{
			DummyPoint.Destory(m_dummyPoint);
		}
		
		if(m_assaultEffectId != -1)
		{
			VfxManager.Instance.Delete(m_assaultEffectId);
			m_assaultEffectId = -1;
		}
	}
	
	public void Hide()
	{
		DestroyBenefetEffect();
		DestroyDeleteBuffEffect();
        DestroyPowerupEffect();
    }
	
	public void Reset()
	{
        m_previousMagicId.Clear();

        DestroyBenefetEffect();
		DestroyDeleteBuffEffect();
		DestroyAssaultEffect();
        DestroyPowerupEffect();

		m_previousMagicId.Clear();
	}

	public void UpdateVFX(Transform transform)
	{
		bool HasBuff = false;
		bool HasDebuff = false;
		bool isReleasing = false;

		// Copies the ids so the loops below work on a snapshot of the tile's magic.
		List<long> magicIds = new List<long>();
		foreach (var id in m_TileData.MagicIds)
		{
			magicIds.Add(id);
		}

		//找出当前state（只找releasing或charging的）
		foreach (var magicId in magicIds)
		{
			AllianceMagicData magicData = DBManager.inst.DB_AllianceMagic.Get(magicId);
			if (magicData != null)
			{
				if (magicData.CurrentState == "releasing")
				{
					TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(magicData.ConfigId);
					if (skillInfo != null)
					{
						if (skillInfo.IsHarmfull == 1)
						{
							HasDebuff = true;
						}
						else
						{
							HasBuff = true;
						}
					}
				}
				else if (magicData.CurrentState == "charging")
				{
					// A charging magic turns on the power-up effect, even though the flag is named
					// isReleasing.
					isReleasing |= true;
				}
			}
		}

		//找到施放的魔法
		foreach (var magicId in m_previousMagicId)
		{
			// Only ids that were on the tile before and are gone now are checked for an assault
			// effect.
			if (!magicIds.Contains(magicId))
			{
				AllianceMagicData magicData = DBManager.inst.DB_AllianceMagic.Get(magicId);
				if (magicData != null && magicData.CurrentState == "releasing")
				{
					TempleSkillInfo skillInfo = ConfigManager.inst.DB_TempleSkill.GetById(magicData.ConfigId);
					if (skillInfo != null && !string.IsNullOrEmpty(skillInfo.DisplayEffect))
					{
						CreateAssaultEffect(transform, skillInfo.DisplayEffect);
					}
				}
				else if (magicData == null)
				{
					continue;
				}
			}
		}

		// The -1 check keeps a running effect from being restarted on every call.
		if (HasBuff && m_benifetBuffEffectId == -1)
		{
			CreateBenefetEffect(transform);
		}

		if (HasDebuff && m_deleteBuffEffectId == -1)
		{
			CreateDeleteBuffEffect(transform);
		}

        if (isReleasing && m_powerupEffectId == -1)
        {
            CreatePowerupEffect(transform);
        }

		//处理销毁
		if (!HasBuff)
		{
			DestroyBenefetEffect();
		}

		if (!HasDebuff)
		{
			DestroyDeleteBuffEffect();
		}

		if(!isReleasing)
		{
			DestroyPowerupEffect();
		}

		//设置
		m_previousMagicId.Clear();
		m_previousMagicId.AddRange(magicIds);

        // Effects created above get the stored sorting layer.
        SetSortingLayerID(m_sortingLayerId);
	}

    /// <summary>
    /// Saves the layer id, then renames the sorting layer on the ParticleSortingOrderModifier of
    /// each live effect. An effect id of -1, a missing effect or an effect without that component
    /// is skipped.
    /// </summary>
    public void SetSortingLayerID(int sortingLayerID)
    {
        m_sortingLayerId = sortingLayerID;

        long[] effectids = { m_benifetBuffEffectId, m_deleteBuffEffectId, m_powerupEffectId, m_assaultEffectId };

        for (int i = 0; i < effectids.Length; ++i)
        {
            if(effectids[i] == -1)
                continue;

            IVfx vfx = VfxManager.Instance.GetVfxByGuid(effectids[i]);
            if (vfx != null)
            {
                MonoBehaviour monoBehaviour = vfx as MonoBehaviour;
                if (monoBehaviour != null)
                {
                    ParticleSortingOrderModifier psom = vfx.gameObject.GetComponent<ParticleSortingOrderModifier>();
                    if (psom != null)
                    {
                        psom.SortingLayerName = SortingLayer.IDToName(sortingLayerID);
                    }
                }
            }
        }
    }
}
