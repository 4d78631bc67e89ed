/*
 * Toggles an alliance storehouse tile's scaffold, workers and dust from its CurrentState. All
 * three show only for State.Building and hide for any other state. A tile without warehouse data
 * leaves them untouched, while Reset and UpdateForWarList hide them.
 */
using UnityEngine;

public class AllianceStoreHouseController : MonoBehaviour, IConstructionController 
{
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;

	public void UpdateUI(TileData tile)
	{
		var wareHouse = tile.WareHouseData;
		if (wareHouse != null)
		{
        	UpdateScaffold(wareHouse);
        	UpdateWorkers(wareHouse);
        	UpdateDust(wareHouse);
		}
	}

	/// <summary>
	/// The data argument is ignored; the war list view hides the props whatever the state.
	/// </summary>
	public void UpdateForWarList(DB.AllianceWareHouseData wareHouseData)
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

	private void UpdateScaffold(DB.AllianceWareHouseData wareHouseData)
	{
		bool active = false;
		switch(wareHouseData.CurrentState)
		{
			case DB.AllianceWareHouseData.State.Building:
				active = true;
				break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AllianceWareHouseData wareHouseData)
	{
		bool active = false;
		switch(wareHouseData.CurrentState)
		{
			case DB.AllianceWareHouseData.State.Building:
				active = true;
				break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AllianceWareHouseData wareHouseData)
	{
		bool active = false;
		switch(wareHouseData.CurrentState)
		{
			case DB.AllianceWareHouseData.State.Building:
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
