/*
 * Updates an alliance portal tile. A particle effect marks an active boss summon for the player's
 * own alliance, and scaffold, workers and dust show only while the portal is BUILDING. Reset hides
 * all four objects.
 */
using UnityEngine;

public class AlliancePortalController : MonoBehaviour, IConstructionController
{
	public ParticleSortingOrderModifier m_VFX;
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;

	public void Reset()
	{
		m_VFX.gameObject.SetActive(false);
		m_Scaffold.SetActive(false);
		m_Workers.SetActive(false);
		m_Dust.SetActive(false);
	}

	public void UpdateUI(TileData tile)
	{
		var portalData = tile.PortalData;
		if (portalData != null)
		{
			// The summon state comes from AllianceBuildUtils rather than from portalData, so every
			// portal tile reads the same value.
			var state = AllianceBuildUtils.GetAlliancePortalBossSummonState();

			bool show = state == DB.AlliancePortalData.BossSummonState.ACTIVATED
				|| state == DB.AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY;

			// Both conditions must hold: a portal owned by another alliance never shows the
			// effect, whatever the summon state.
			m_VFX.gameObject.SetActive(show && portalData.AllianceId == PlayerData.inst.allianceId);

			UpdateScaffold(portalData);
			UpdateWorkers(portalData);
			UpdateDust(portalData);
		}
	}

    public void SetSortingLayerID(int sortingLayerID)
    {
        // Converts the numeric layer id to a name because ParticleSortingOrderModifier takes the
        // layer by name.
        m_VFX.SortingLayerName = SortingLayer.IDToName(sortingLayerID);
    }

	private void UpdateScaffold(DB.AlliancePortalData hospitalData)
	{
		bool active = false;
		switch(hospitalData.CurrentState)
		{
			case DB.AlliancePortalData.State.BUILDING:
				active = true;
				break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AlliancePortalData hospitalData)
	{
		bool active = false;
		switch(hospitalData.CurrentState)
		{
			case DB.AlliancePortalData.State.BUILDING:
				active = true;
				break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AlliancePortalData hospitalData)
	{
		bool active = false;
		switch(hospitalData.CurrentState)
		{
			case DB.AlliancePortalData.State.BUILDING:
				active = true;
				break;
		}
		m_Dust.SetActive(active);
	}
}
