/*
 * Shows an alliance fortress tile: the owning alliance's symbol and acronym, a broken or intact
 * sprite, and construction props chosen from the fortress state string. UpdateUI reads the
 * alliance and fortress records for the tile and passes the fortress record to four helpers. Reset
 * and UpdateForWarList return everything to the intact, hidden look.
 */
using UnityEngine;
using DB;

public class AllianceFortressController : MonoBehaviour, IConstructionController
{
	public SpriteRenderer m_Renderer;
	public Sprite m_Broken;
	public Sprite m_Intact;
	public GameObject m_Scaffold;
	public GameObject m_Workers;
	public GameObject m_Dust;
	public PVPAllianceSymbol m_AllianceSymbol;
	public TextMesh m_AllianceName;
	private Renderer m_NameRenderer;
	/// <summary>
	/// Caches the name's renderer for SetSortingLayerID, which therefore needs Start to have run
	/// with m_AllianceName assigned.
	/// </summary>
	void Start()
	{
		if(m_AllianceName)
			m_NameRenderer = m_AllianceName.GetComponent<Renderer>();
	}

	public void UpdateUI(TileData tile)
	{
		// Symbol and name are switched on before the null check, so they show even when tile is
		// null.
		if(m_AllianceSymbol != null)
			NGUITools.SetActive(m_AllianceSymbol.gameObject, true);
		if(m_AllianceName != null)
			NGUITools.SetActive(m_AllianceName.gameObject, true);

		if (tile == null)
		{
			return;
		}

		var allianceData = DBManager.inst.DB_Alliance.Get (tile.AllianceID);

		var fortressData = tile.FortressData;

		// Without an alliance record the symbol and name keep their previous values.
		if (allianceData != null)
		{
			m_AllianceSymbol.SetSymbols (allianceData.allianceSymbolCode);
			m_AllianceName.text = allianceData.allianceAcronym;
		}

		if (fortressData != null)
		{
			UpdateSprite(fortressData);
			UpdateScaffold(fortressData);
			UpdateWorkers(fortressData);
			UpdateDust(fortressData);
		}
	}

	public void UpdateForWarList(DB.AllianceFortressData fortressData)
	{
		m_AllianceSymbol.gameObject.SetActive(false);
		m_AllianceName.gameObject.SetActive(false);
		m_Renderer.sprite = m_Intact;
		m_Scaffold.SetActive(false);
		m_Workers.SetActive(false);
		m_Dust.SetActive(false);
	}

	public void Reset()
	{
		m_Renderer.sprite = m_Intact;
		m_Scaffold.SetActive (false);
		m_Workers.SetActive (false);
		m_Dust.SetActive (false);
		m_AllianceSymbol.gameObject.SetActive(false);
		m_AllianceName.gameObject.SetActive(false);
	}

	private void UpdateSprite(DB.AllianceFortressData fortressData)
    {
		Sprite choose = null;

		// Any state not listed, including an unknown string, gets the intact sprite.
		switch(fortressData.State)
		{
			case "unComplete":
			case "building":
			case "repairing":
			case "demolishing":
			case "broken":
				choose = m_Broken;
				break;
			default:
				choose = m_Intact;
				break;	
		}

		m_Renderer.sprite = choose;
    }

	private void UpdateScaffold(DB.AllianceFortressData fortressData)
	{
		bool active = false;
		switch(fortressData.State)
		{
			case "building":
			case "repairing":
				active = true;
				break;
		}
		m_Scaffold.SetActive(active);
	}

	private void UpdateWorkers(DB.AllianceFortressData fortressData)
	{
		bool active = false;
		// Workers and dust also show while "demolishing", which the scaffold does not.
		switch(fortressData.State)
		{
			case "building":
			case "repairing":
			case "demolishing":
				active = true;
				break;
		}
		m_Workers.SetActive(active);
	}

	private void UpdateDust(DB.AllianceFortressData fortressData)
	{
		bool active = false;
		switch(fortressData.State)
		{
			case "building":
			case "repairing":
			case "demolishing":
				active = true;
				break;
		}
		m_Dust.SetActive(active);
	}

    public void SetSortingLayerID(int sortingLayerID)
    {
        m_NameRenderer.sortingLayerID = sortingLayerID;
    }
}
