/*
 * Shows the details of an alliance hospital tile. On open it centres the map on the tile, fills
 * the header labels, and builds one row per injured player from the hospital's InjuredTroops
 * dictionary. Rows are cloned from a prefab into a UITable. Each row calls OnChanged after its own
 * layout changes, so the table can lay out again. Demolish asks for confirmation first, then sends
 * a take-back request for the tile's location and closes the dialog. Rows are destroyed on close
 * and before every rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class AllianceHospitalDetailDialog : Dialog
{
    /// <summary>
    /// Must be the object passed as orgParam: OnOpen casts with as, so an argument of another type
    /// yields null and the first use of m_Parameter throws.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public TileData tileData;
        public AllianceHospitalData hospitalData;
    }
    
    public GameObject m_PlayerPrefab;
    public UILabel m_Title;
    public UILabel m_InjuredTroops;
    public UILabel m_InjuredMembers;
    public UIWidget m_Focus;
    public UIButton m_Demolish;
    public UIScrollView m_ScrollView;
    public UITable m_Table;

    private Parameter m_Parameter;
    /// <summary>
    /// Rows this dialog created and owns. ClearList destroys them, so they never outlive one
    /// UpdateList pass or the dialog's open period.
    /// </summary>
    private List<AllianceHospitalDetailRenderer> m_ItemList = new List<AllianceHospitalDetailRenderer>();

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        m_Parameter = orgParam as Parameter;

        // The tile's location is turned into a world position so the map can centre it against the
        // m_Focus widget.
        var worldPosition = PVPMapData.MapData.ConvertTileKXYToWorldPosition(m_Parameter.tileData.Location);
        PVPSystem.Instance.Map.FocusTile(worldPosition, m_Focus);
        UIManager.inst.CloseKingdomTouchCircle();
        
        UpdateUI();
        UpdateList();
    }
    
    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        
        // Without this, reopening the dialog would keep the old rows alive next to the new ones.
        ClearList();
    }
    
    public void OnDemolish()
    {
        // The building name is a localization key derived from the tile type and location, and is
        // resolved on the next line.
        var buildingName = AllianceBuildUtils.GetAllianceBuildingName(TileType.AllianceHospital, m_Parameter.tileData.Location);
        var name = ScriptLocalization.Get(buildingName, true);
        var message = string.Format(ScriptLocalization.Get("alliance_hospital_demolish_tip", true), name);
        var title = ScriptLocalization.Get("id_uppercase_warning", true);
        var confirmLabel = ScriptLocalization.Get("id_uppercase_confirm", true);
        var cancelLabel = ScriptLocalization.Get("id_uppercase_cancel", true);
        // ConfirmDemolish is handed to the confirmation box as its callback, so no request is sent
        // from this method itself.
        UIManager.inst.ShowConfirmationBox(title, message, confirmLabel, cancelLabel, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, ConfirmDemolish);
    }
    
    private void ConfirmDemolish()
    {
        // The server action identifies the building only by the k, x and y values of the tile
        // location.
        var param = new Hashtable();
        param["k"] = m_Parameter.tileData.Location.K;
        param["x"] = m_Parameter.tileData.Location.X;
        param["y"] = m_Parameter.tileData.Location.Y;
        
        var port = MessageHub.inst.GetPortByAction("Map:takeBackAllianceBuilding");
        // There is no reply callback, so the dialog closes straight away without waiting for the
        // server.
        port.SendRequest(param, null, true);
        
        OnCloseButtonPress();
    }
    
    private void UpdateUI()
    {
        var hospitalData = m_Parameter.hospitalData;
        var allianceData = DBManager.inst.DB_Alliance.Get(hospitalData.AllianceID);
        
        m_Title.text = Utils.XLAT("alliance_hospital_uppercase_name");
        m_InjuredTroops.text = hospitalData.GetInjuredTroopCount().ToString();
        m_InjuredMembers.text = hospitalData.GetInjuredMemberCount().ToString();
        // The demolish button is clickable only when Utils.IsR5Member() returns true. The
        // OnDemolish handler itself does not check this.
        m_Demolish.isEnabled = Utils.IsR5Member();
    }
    
    private void ClearList()
    {
        foreach (var item in m_ItemList)
        {
            // Destroy takes effect at the end of the frame. Hiding and unparenting first keeps the
            // dying rows out of any table Reposition that runs in the same frame.
            item.gameObject.SetActive(false);
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        
        m_ItemList.Clear();
    }
    
    private void UpdateList()
    {
        ClearList();

        // Pre-incremented when passed, so the first row shows 1. Numbers follow the dictionary's
        // enumeration order, not troop counts.
        var ranking = 0;
        var injuredPlayers = m_Parameter.hospitalData.InjuredTroops;
        foreach (var pair in injuredPlayers)
        {
            var go = Instantiate(m_PlayerPrefab);
            go.SetActive(true);
            go.transform.parent = m_Table.transform;
            // Reparenting keeps the world scale, so the local scale is reset to keep the prefab's
            // size under the table.
            go.transform.localScale = Vector3.one;
            var renderer = go.GetComponent<AllianceHospitalDetailRenderer>();
            // Each key is looked up as a user id, and each value is that player's per-unit healing
            // dictionary. OnChanged lets the row ask for a table relayout.
            renderer.SetData(DBManager.inst.DB_User.Get(pair.Key), pair.Value, ++ranking, OnChanged);
            m_ItemList.Add(renderer);
        }
        
        // The table lays out all rows at once, and then the scroll view goes back to its start.
        m_Table.Reposition();
        m_ScrollView.ResetPosition();
    }
    
    private void OnChanged()
    {
        m_Table.Reposition();
    }
}
