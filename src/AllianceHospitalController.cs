/*
 * Toggles an alliance hospital tile's scaffold, workers and dust. All three show only while
 * CurrentState is BUILDING. A tile without hospital data leaves them as they were, and Reset and
 * UpdateForWarList hide them.
 */
using UnityEngine;

public class AllianceHospitalController : MonoBehaviour, IConstructionController
{
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;

	public void UpdateUI(TileData tile)
	{
		var hospital = tile.HospitalData;
		if (hospital != null)
		{
        	UpdateScaffold(hospital);
        	UpdateWorkers(hospital);
        	UpdateDust(hospital);
		}
	}

	/// <summary>
	/// The argument is not read; the war list view hides the construction props whatever the
	/// hospital's state.
	/// </summary>
	public void UpdateForWarList(DB.AllianceHospitalData hospital)
	{
		m_Scaffold.SetActive(false);
		m_Workers.SetActive(false);
		m_Dust.SetActive(false);
	}

	public void Reset()
	{
		m_Scaffold.SetActive (false);
		m_Workers.SetActive (false);
		m_Dust.SetActive (false);
	}

	private void UpdateScaffold(DB.AllianceHospitalData hospital)
	{
		bool active = false;
		switch(hospital.CurrentState)
		{
			case DB.AllianceHospitalData.State.BUILDING:
				active = true;
				break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AllianceHospitalData hospital)
	{
		bool active = false;
		switch(hospital.CurrentState)
		{
			case DB.AllianceHospitalData.State.BUILDING:
				active = true;
				break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AllianceHospitalData hospital)
	{
		bool active = false;
		switch(hospital.CurrentState)
		{
			case DB.AllianceHospitalData.State.BUILDING:
				active = true;
				break;
		}
		m_Dust.SetActive(active);
	}

    public void SetSortingLayerID(int sortingLayerID)
    {
    }
}
