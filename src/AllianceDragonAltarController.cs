/*
 * Drives an alliance altar tile's construction props and its two particle effects. UpdateUI sets
 * scaffold, workers and dust from the temple state string. It then calls FigureOut, which
 * recomputes which effects should run from alliance magic data, and stops or starts only the
 * effects whose flag changed. m_VFXHandles holds one live handle per VisualEffect slot. OnFinalize
 * stops both effects and clears the flags, so the next UpdateUI starts effects afresh.
 */
using UnityEngine;
using DB;
using UnityEngine.Assertions;

public class AllianceDragonAltarController : MonoBehaviour, IRecycle, IConstructionController
{
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;

	/// <summary>
	/// Indexed by VisualEffect; -1 marks an empty slot, which StopCurrentEffect checks before
	/// deleting.
	/// </summary>
	private long[] m_VFXHandles = new long[2] { -1, -1 };
	/// <summary>
	/// Flags from the previous FigureOut call, compared with m_CurrentVFX to detect changes.
	/// </summary>
	private bool[] m_LastVFX = new bool[2];
	private bool[] m_CurrentVFX = new bool[2];

	private enum VisualEffect
	{
		CHARGING,
		INTERRUPT,
		COUNT,
	};
	/// <summary>
	/// Prefab paths indexed by VisualEffect, so their order must stay CHARGING then INTERRUPT.
	/// </summary>
	private static string[] m_VFXPaths = new string[2]{
		"Prefab/VFX/Altar/fx_altar_charging" ,
		"Prefab/VFX/Altar/fx_altar_interrupt",
	};

	public void OnInitialize()
	{

	}

	public void OnFinalize()
	{
		StopCurrentEffect(VisualEffect.CHARGING);	
		StopCurrentEffect(VisualEffect.INTERRUPT);

		for (int i = 0; i < (int)VisualEffect.COUNT; ++i)
		{
			m_LastVFX[i] = false;
			m_CurrentVFX[i] = false;
		}
	}

	private void FigureOut(TileData tile)
	{
		// Current flags move into last and are cleared, so an effect stays on only if this call
		// sets it again.
		for (int i = 0; i < (int)VisualEffect.COUNT; ++i)
		{
			m_LastVFX[i] = m_CurrentVFX[i];
			m_CurrentVFX[i] = false;
		}

		var picSkillData = DBManager.inst.DB_AllianceMagic.GetCurrentPowerUpSkillByAllianceId(tile.AllianceID);
		if (picSkillData != null)
		{
			m_CurrentVFX[(int)VisualEffect.CHARGING] = true;
			m_CurrentVFX[(int)VisualEffect.INTERRUPT] = false;
		}

		// Checked after the charging lookup, so an interrupted skill wins: when both records
		// exist, only INTERRUPT ends up true.
		var interruptedSkillData = DBManager.inst.DB_AllianceMagic.GetCurrentInterruptedSkillByAllianceId(tile.AllianceID);
		if (interruptedSkillData != null)
		{
			// Resets the record's Interrupt flag, so this method writes to the shared magic data
			// as well as reading it.
			interruptedSkillData.Interrupt = false;
			m_CurrentVFX[(int)VisualEffect.CHARGING] = false;
			m_CurrentVFX[(int)VisualEffect.INTERRUPT] = true;
		}
	}

	public void UpdateUI(TileData tile)
	{
		var templeData = tile.TempleData;
		if (templeData != null)
		{
			UpdateScaffold(templeData);
			UpdateWorkers(templeData);
			UpdateDust(templeData);
		}

		FigureOut(tile);

		// For example, last CHARGING true and current false stops the charging effect, while an
		// effect true on both calls keeps playing untouched.
		for (int i = 0; i < (int)VisualEffect.COUNT; ++i)
		{
			if (m_LastVFX[i] && !m_CurrentVFX[i])
			{
				StopCurrentEffect((VisualEffect)i);
			}

			if (!m_LastVFX[i] && m_CurrentVFX[i])
			{
				PlayEffect((VisualEffect)i, transform);
			}
		}
	}

	public void UpdateForWarList(DB.AllianceTempleData templeData)
	{
		m_Scaffold.SetActive(false);
		m_Workers.SetActive(false);
		m_Dust.SetActive(false);
	}

	public void Reset()
	{
		m_Scaffold.SetActive(false);
		m_Workers.SetActive(false);
		m_Dust.SetActive(false);
	}

	private void UpdateScaffold(DB.AllianceTempleData templeData)
	{
		bool active = false;
		// Only "building" shows the scaffold; any other string hides it.
		switch(templeData.State)
		{
			case "building":
				active = true;
			break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AllianceTempleData templeData)
	{
		bool active = false;
		// Workers and dust also show while "demolishing", unlike the scaffold.
		switch (templeData.State)
		{
			case "building":
			case "demolishing":
				active = true;
			break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AllianceTempleData templeData)
	{
		bool active = false;
		switch (templeData.State)
		{
			case "building":
			case "demolishing":
				active = true;
			break;
		}
		m_Dust.SetActive(active);
	}

    public void SetSortingLayerID(int sortingLayerID)
    {
		for (int slot = 0; slot < m_VFXHandles.Length; ++slot)
		{
			// A slot whose handle finds no instance is skipped.
			var instance = VfxManager.Instance.GetVfxByGuid(m_VFXHandles[slot]);
			if (instance != null)
			{
				var flowParticle = instance.gameObject.GetComponent<ParticleSortingOrderModifier>();
				if (flowParticle != null)
				{
					flowParticle.SortingLayerName = SortingLayer.IDToName(sortingLayerID);
				}
			}
		}
    }

	private void PlayEffect(VisualEffect slot, Transform parent)
    {
		// Stopping first keeps at most one instance per slot and releases the old handle before it
		// is overwritten.
		StopCurrentEffect(slot);
		m_VFXHandles[(int)slot] = VfxManager.Instance.CreateAndPlay(m_VFXPaths[(int)slot], parent);
    }

	private void StopCurrentEffect(VisualEffect effect)
    {
		if (m_VFXHandles[(int)effect] != -1)
        {
			VfxManager.Instance.Delete(m_VFXHandles[(int)effect]);
			m_VFXHandles[(int)effect] = -1;
		}
    }
}
