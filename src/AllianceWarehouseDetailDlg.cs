/*
 * Dialog with details of one alliance warehouse, chosen by the building config id in its
 * Parameter. Opening the dialog stores the parameter, and UpdateUI then fills the title, the
 * stored totals and the per-member rows. The demolish button is enabled only for R4 or R5 members
 * of the owning alliance. Pressing it shows a confirmation box. Confirming sends a take-back
 * request for the building's map tile and closes the dialog.
 */
using UnityEngine;
using System.Text;
using UI;
using DB;

public class AllianceWarehouseDetailDlg : UI.Dialog
{
	public class Parameter : UI.Dialog.DialogParameter
	{
		/// <summary>
		/// The same id is used for the warehouse lookup and the building config lookup.
		/// </summary>
		public int warehouesConfigId;
	}
	
	public UILabel m_titleLabel;
	public UILabel m_totalStoredWeightLabel;
	public UILabel m_totalStoredPeopleLabel;
	public UIButton m_demolishButton;
	public AllianceStorageSlotItemContainer m_slotContainer;
	
	protected Parameter m_Parameter;
	
	public override void OnOpen (UI.UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		// UpdateUI reads m_Parameter.warehouesConfigId, so the dialog must be opened with a
		// Parameter instance.
		m_Parameter = orgParam as Parameter;
		UpdateUI();
	}
	
	public override void OnClose (UI.UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
	}
	
	protected void UpdateUI()
	{
		AllianceWareHouseData warehouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.warehouesConfigId);
		// With no warehouse data nothing is updated, and every label keeps its previous text.
		if(warehouseData == null)
		{
			return;
		}
		
		m_titleLabel.text = this.GetTitle();
		m_totalStoredWeightLabel.text = Utils.FormatShortThousandsLong(warehouseData.TotalResourceWeightStored);
		m_totalStoredPeopleLabel.text = warehouseData.TotalPeopleStored.ToString();
		
		// Enabled only when the player belongs to the alliance that owns this warehouse and holds
		// rank R5 or R4; otherwise it is disabled.
		if(PlayerData.inst.allianceId == warehouseData.AllianceId && (Utils.IsR5Member() || Utils.IsR4Member()))
		{
			m_demolishButton.isEnabled = true;
		}
		else
		{
			m_demolishButton.isEnabled = false;
		}
		
		// Rows are appended to the container as described there.
		m_slotContainer.SetWarehouseData(warehouseData);
	}
	
	public void OnDemolishButtonClicked()
	{
		AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(m_Parameter.warehouesConfigId);
		if(info == null)
		{
			return;
		}
		
		string buildingName = I2.Loc.ScriptLocalization.Get(info.BuildName,true);
		string content = string.Format(I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_demolish_description",true), buildingName);
		string title = I2.Loc.ScriptLocalization.Get("alliance_buildings_confirm_placement_button",true);
		string YES = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm",true);
		string NO = I2.Loc.ScriptLocalization.Get("id_uppercase_cancel",true);
		// ConfirmDemolish runs only on the yes button; the no button has no callback.
		UIManager.inst.ShowConfirmationBox(title,content,YES,NO
		             ,ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT
		             ,ConfirmDemolish
		             ,null
		             ,null);
	}
	
	protected void ConfirmDemolish()
	{
		// The warehouse is looked up again because it may have changed or vanished while the
		// confirmation box was open.
		AllianceWareHouseData warehouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.warehouesConfigId);
		if(warehouseData == null)
		{
			return;
		}
		
		System.Collections.Hashtable postData = new System.Collections.Hashtable();
		postData["k"] = warehouseData.WorldId;
		postData["x"] = warehouseData.MapX;
		postData["y"] = warehouseData.MapY;
		
		// The request is sent with no response callback, and the dialog closes right away without
		// waiting for the server.
		MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding").SendRequest(postData ,null, true);
		
		OnCloseButtonPress();
	}
	
	protected string GetTitle()
	{
		// The title stays empty if the warehouse, the building config or the alliance cannot be
		// found.
		string text = string.Empty;
		AllianceWareHouseData warehouseData = DBManager.inst.DB_AllianceWarehouse.GetMyWarehouseDataByBuildingConfigId(m_Parameter.warehouesConfigId);
		AllianceBuildingStaticInfo buildingInfo = ConfigManager.inst.DB_AllianceBuildings.Get(m_Parameter.warehouesConfigId);
		if(warehouseData != null && buildingInfo != null)
		{
			AllianceData ad = DBManager.inst.DB_Alliance.Get(warehouseData.AllianceId);
			if(ad != null)
			{
				StringBuilder sb = new StringBuilder();
				// Produces the acronym in parentheses followed directly by the translated building
				// name, with no space, e.g. "(ABC)" + name.
				sb.Append("("+ad.allianceAcronym+")");				
				sb.Append(Utils.XLAT(buildingInfo.BuildName));
				text = sb.ToString();
			}
		}
		return text;
	}
}
