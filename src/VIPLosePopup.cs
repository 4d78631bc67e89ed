/*
 * Popup that shows the VIP level matching the user's current VIP points, together with one row for
 * each nonzero effect of that level. Button listeners are added on show and cleared on hide. "Not
 * now" closes only this popup. The activate button closes all popups and opens the VIP base
 * dialog.
 */
using UnityEngine;
using DB;
using UI;

public class VIPLosePopup : Popup 
{
    public UIGrid entriesGrid;
    public VIPEntryRender templateBright;
    public UIButton notNowBtn;
    public UIButton activeBtn;

    public UILabel levelLabe;

    VIP_Level_Info levelInfo;

    public override void OnShow(UIControler.UIParameter orgParam)
	{
        base.OnShow(orgParam);
        AddEvtListener();
        UserData user_data = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        // The VIP points are cast to int before the level lookup.
        levelInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)user_data.vipPoint);
        UpdateUI();
    }

	public override void OnHide(UIControler.UIParameter orgParam)
	{
        RemoveEvtListener();
        base.OnHide(orgParam);        
    }

    public void OnCloseBtnClose()
    {
        UIManager.inst.ClosePopup(ID);
    }

    void AddEvtListener()
    {
        notNowBtn.onClick.Add(new EventDelegate(OnNotNowClicked));
        activeBtn.onClick.Add(new EventDelegate(OnActiveBtnClicked));
    }

    void RemoveEvtListener()
    {
        // Clear removes every delegate on these buttons, including any that were added elsewhere.
        notNowBtn.onClick.Clear();
        activeBtn.onClick.Clear();
    }

    public void UpdateUI ()
    {
        ClearGrid();

        levelLabe.text = levelInfo.Level.ToString();

        for (int i = 0; i < levelInfo.Effects.Count ; i++) {
            Effect effect = levelInfo.Effects [i];
            // Only effects with a Modifier of exactly 0 are skipped, so negative values get a row
            // too. For example, a Modifier of -0.1 is shown.
            if (Mathf.Abs (effect.Modifier) > 0) {

                Effect levelEffect = levelInfo.Effects [i];
                if (Mathf.Abs (effect.Modifier) > 0) 
                {
                    // Rows are added under the grid on every UpdateUI after the old ones are cleared.
                    GameObject entry = NGUITools.AddChild(entriesGrid.gameObject, templateBright.gameObject);
                    entry.SetActive(true);
                    entry.GetComponent<VIPEntryRender>().Init (levelEffect, true);
                }        
            }
        }
	// Asks the grid to lay out the new rows.
	entriesGrid.repositionNow = true;
	}

    void ClearGrid()
    {
        UIUtils.CleanGrid(this.entriesGrid);
    }

    void OnNotNowClicked()
    {
        UIManager.inst.ClosePopup (ID);
    }

    void OnActiveBtnClicked()
    {
        UIManager.inst.CloseAllPopup(null);
        // The VIP dialog is opened with no parameter.
        UIManager.inst.OpenDlg("VIP/VipBaseDlg", (UIControler.UIParameter)null, true, true, true);
    }
}
