/*
 * Lists every configured fortress, turret, warehouse and hospital slot as a rename row and sends
 * changed names to the server in one batch. UpdateUI creates one
 * AllianceChangeFortressItemRenderer per slot and gives it a callback that queues a
 * ChangeNameOperation. The rename button calls OnChangeFortressNames, and each row runs its
 * callback only if its text is valid and changed. Update runs every frame: it enables the button
 * from IsOkay and, when the queue is not empty, turns the queue into a single request and empties
 * it. A successful reply rebuilds the rows and shows a toast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;
using I2.Loc;
using UI;

public class AllianceChangeFortressHeader : AllianceCustomizeHeader
{
	public UIGrid m_Grid;
	public UIButton m_ChangeButton;
	public GameObject m_FortressItemPrefab;

	/// <summary>
	/// One pending rename: the tile type, the server id of the alliance's building, and the new
	/// name as typed. The name is filtered only when the request is built.
	/// </summary>
	private struct ChangeNameOperation
	{
		public TileType tileType;
		public long buildingId;
		public string name;

		public ChangeNameOperation(TileType tileType, long buildingId, string name) {
			this.tileType = tileType;
			this.buildingId = buildingId;
			this.name = name;
		}
	}

	private List<AllianceChangeFortressItemRenderer> m_ItemList = new List<AllianceChangeFortressItemRenderer>();
	/// <summary>
	/// Row callbacks fill this during OnChangeFortressNames and the next Update drains it, so all
	/// renames from one button press go out in one request.
	/// </summary>
	private List<ChangeNameOperation> m_allChangeNameOperation = new List<ChangeNameOperation>();

	public void OnChangeFortressNames()
	{
		for (int i = 0; i < m_ItemList.Count; i++)
		{
			m_ItemList[i].DoModify();
		}
	}

	private void AddChangeNameOperation(TileType tileType, long buildingId, string name) {
		m_allChangeNameOperation.Add (new ChangeNameOperation (tileType, buildingId, name));
	}

	void SetupAllianceCallback(bool ret, object data)
	{
		if (ret)
		{
			UpdateUI();
			UIManager.inst.toast.Show(ScriptLocalization.Get ("toast_alliance_building_name_change_success", true), null, 4f);
		}
	}

	/// <summary>
	/// Rows exist only while the panel is expanded; collapsing the panel destroys them.
	/// </summary>
	protected override void UpdatePanel()
	{
		base.UpdatePanel();
		if (IsExpanded)
		{
			UpdateUI();
		}
		else
		{
			ClearData();
		}
	}

	protected AllianceChangeFortressItemRenderer CreateRenameItem()
	{
		GameObject go = Utils.DuplicateGOB(m_FortressItemPrefab, m_Grid.transform);
		go.SetActive(true);
		go.transform.localScale = Vector3.one;
		return go.GetComponent<AllianceChangeFortressItemRenderer>();
	}

	/// <summary>
	/// Always starts from an empty row list, then builds rows in a fixed order: fortresses,
	/// turrets, warehouses, hospitals. A slot with no matching alliance building data gets an empty
	/// name and is not editable, so a configured warehouse the alliance has not built shows greyed
	/// out.
	/// </summary>
	protected override void UpdateUI()
	{
		ClearData();

		List<AllianceBuildingStaticInfo> forts = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings (AllianceBuildType.FORTRESS);

		for (int i = 0; i < forts.Count; i++) {
			AllianceChangeFortressItemRenderer renderer = CreateRenameItem ();
			AllianceFortressData fortData = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId (forts [i].internalId);
			string name = fortData == null ? string.Empty : fortData.Name;
			// renderer and fortData are declared inside the loop body, so each closure captures
			// its own row and building rather than the last ones.
			renderer.SetData (forts [i].LocalName, name, fortData != null, () => {
				AddChangeNameOperation(TileType.AllianceFortress, fortData.fortressId, renderer.Name);
			});
			m_ItemList.Add (renderer);
		}

		List<AllianceBuildingStaticInfo> turrets = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings (AllianceBuildType.TURRET);
		for (int i = 0; i < turrets.Count; i++) {
			AllianceChangeFortressItemRenderer renderer = CreateRenameItem ();
			AllianceFortressData fortData = DBManager.inst.DB_AllianceFortress.GetMyFortressDataByBuildingConfigId (turrets [i].internalId);
			string name = fortData == null ? string.Empty : fortData.Name;
			renderer.SetData (turrets [i].LocalName, name, fortData != null, () => {
				AddChangeNameOperation(TileType.AllianceFortress, fortData.fortressId, renderer.Name);
			});
			m_ItemList.Add (renderer);
		}

		List<AllianceBuildingStaticInfo> warehouses = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings (AllianceBuildType.WAREHOUSE);
		for (int i = 0; i < warehouses.Count; i++) {
			AllianceChangeFortressItemRenderer renderer = CreateRenameItem ();
			AllianceWareHouseData wareData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId (warehouses [i].internalId);
			string name = wareData == null ? string.Empty : wareData.Name;
			renderer.SetData (warehouses [i].LocalName, name, wareData != null, () => {
				AddChangeNameOperation(TileType.AllianceWarehouse, wareData.WarehouseId, renderer.Name);
			});
			m_ItemList.Add (renderer);
		}

		List<AllianceBuildingStaticInfo> hospitals = ConfigManager.inst.DB_AllianceBuildings.GetTotalBuildings (AllianceBuildType.HOSPITAL);
		for (int i = 0; i < hospitals.Count; i++) {
			AllianceChangeFortressItemRenderer renderer = CreateRenameItem ();
			AllianceHospitalData hospitalData = DBManager.inst.DB_AllianceHospital.GetMyHospitalDataByBuildingConfigId (hospitals [i].internalId);
			string name = hospitalData == null ? string.Empty : hospitalData.Name;
			renderer.SetData (hospitals [i].LocalName, name, hospitalData != null, () => {
				AddChangeNameOperation(TileType.AllianceHospital, hospitalData.BuildingID, renderer.Name);
			});
			m_ItemList.Add(renderer);
		}

		// The grid lays out the new rows, then OnReposition pins the grid back to a fixed local
		// position.
		m_Grid.onReposition = OnReposition;
		m_Grid.Reposition();
	}

	private void OnReposition() {
		m_Grid.transform.localPosition = new Vector3 (-470, -358, 0);
	}

	static int Compare(DB.AllianceFortressData x, DB.AllianceFortressData y)
	{
		return Math.Sign(x.fortressId - y.fortressId);
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame. Each row is detached first so it leaves
	/// the grid's children at once, before UpdateUI adds and repositions new rows.
	/// </summary>
	void ClearData()
	{
		for (int i = m_ItemList.Count, j = 0; j < i; j++)
		{
			AllianceChangeFortressItemRenderer renderer = m_ItemList[j];
			renderer.transform.parent = null;
			GameObject.Destroy(renderer.gameObject);
		}
		m_ItemList.Clear();
	}

	/// <summary>
	/// True only when at least one editable row has changed and every editable row is valid;
	/// non-editable rows are ignored. Example: with two editable rows, one changed to a valid name
	/// and one untouched, the result is true, because an unchanged row reports isOkay.
	/// </summary>
	bool IsOkay
	{
		get
		{
			bool ret = true;
			bool needChange = false;
			for (int i = 0; i < m_ItemList.Count; i++)
			{
				if (m_ItemList[i].Editable)
				{
					if (m_ItemList[i].IsChanged)
					{
						needChange = true;
					}
					ret &= m_ItemList[i].isOkay;
				}
			}
			return needChange && ret;
		}
	}

	void Update()
	{
		m_ChangeButton.isEnabled = IsOkay;
		// Each queued operation becomes a hashtable of type (tile type as int), building_id and
		// the filtered name, and all of them go into one building_names list. The queue is cleared
		// right after sending, whatever the reply.
		if (m_allChangeNameOperation.Count > 0) {
			ArrayList listdata = new ArrayList ();
			foreach (var changeNameOperation in m_allChangeNameOperation) {
				Hashtable buildingNameEntry = new Hashtable ();
				buildingNameEntry.Add ("type", (int)changeNameOperation.tileType);
				buildingNameEntry.Add ("building_id", changeNameOperation.buildingId);
				buildingNameEntry.Add ("name", IllegalWordsUtils.Filter (changeNameOperation.name));
				listdata.Add (buildingNameEntry);
			}
			Hashtable changeBuildingNameHashTable = new Hashtable ();
			changeBuildingNameHashTable.Add ("building_names", listdata);
			MessageHub.inst.GetPortByAction("Alliance:changeAllianceBuildingName").SendRequest(changeBuildingNameHashTable, this.SetupAllianceCallback, true);

			m_allChangeNameOperation.Clear ();
		}

	}
}
