/*
 * Toggles an alliance super mine tile's scaffold, workers and dust from its CurrentState. All
 * three show only for BUILDING and hide for any other state. A tile without super mine data leaves
 * them untouched, while Reset and UpdateForWarList hide them.
 */
using UnityEngine;

public class AllianceSuperMineController : MonoBehaviour, IConstructionController
{
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;

	public void UpdateUI(TileData tile)
	{
		var superMineData = tile.SuperMineData;
		if (superMineData != null)
		{
			UpdateScaffold(superMineData);
			UpdateWorkers(superMineData);
			UpdateDust(superMineData);
		}
	}

	/// <summary>
	/// The data argument is ignored; the war list view hides the props whatever the state.
	/// </summary>
	public void UpdateForWarList(DB.AllianceSuperMineData superMineData)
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

	private void UpdateScaffold(DB.AllianceSuperMineData superMineData)
	{
		bool active = false;
		switch(superMineData.CurrentState)
		{
			case DB.AllianceSuperMineData.State.BUILDING:
				active = true;
				break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AllianceSuperMineData superMineData)
	{
		bool active = false;
		switch(superMineData.CurrentState)
		{
			case DB.AllianceSuperMineData.State.BUILDING:
				active = true;
				break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AllianceSuperMineData superMineData)
	{
		bool active = false;
		switch(superMineData.CurrentState)
		{
			case DB.AllianceSuperMineData.State.BUILDING:
				active = true;
				break;
		}
		m_Dust.SetActive(active);
	}

    /// <summary>
    /// Has no effect; nothing in this controller depends on a sorting layer.
    /// </summary>
    public void SetSortingLayerID(int sortingLayerID)
    {
    }
}
