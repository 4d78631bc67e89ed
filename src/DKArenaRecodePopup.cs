/*
 * Shows the arena battle history popup: lifetime match, win and loss counts, the win rate as a
 * percentage, and one row per record returned by the history helper. Opening the popup builds the
 * rows at once; the grid is repositioned and the scroll view reset so the list starts at the top.
 * The spawned rows are tracked in a list, and the add/remove handler hooks are paired with open
 * and close.
 */
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class DKArenaRecodePopup : Popup
{
    public UILabel title;
    public UILabel total;
    public UILabel lostTimes;
    public UILabel winTimes;
    public UILabel winPrecents;
    public DKArenaRecodeItem itemPrefab;
    public UIGrid grid;
    public UIScrollView scrollView;

    /// <summary>
    /// Every row spawned by GetItem is recorded here.
    /// </summary>
    private List<DKArenaRecodeItem> _total = new List<DKArenaRecodeItem>();

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        var userData = DBManager.inst.DB_DKArenaDB.GetCurrentData();
        total.text = userData.totalJoinTimes.ToString();
        winTimes.text = userData.totalWinTimes.ToString();
        lostTimes.text = userData.totalLoseTimes.ToString();
        // The stored rate is a fraction, so 0.5 shows as "50%".
        winPrecents.text = userData.TotalWinPrecent*100 + "%";
        var list = DragonKnightUtils.GetDKArenaHistory();
        for (int i = 0; i < list.Count; i++)
        {
            var item = GetItem();
            item.SetData(list[i]);
        }
        grid.Reposition();
        scrollView.ResetPosition();
    }

    private DKArenaRecodeItem GetItem()
    {
        // Rows are cloned from the prefab under the grid and activated before SetData fills them.
        var go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
        NGUITools.SetActive(go, true);
        var item = go.GetComponent<DKArenaRecodeItem>();
        _total.Add(item);
        return item;
    }

    private void AddEventHandler()
    {
        
    }

    private void RemoveEventHandler()
    {
        
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        this.UpdateUI();
        AddEventHandler();
    }

    private void OnLoadDataCallBack(bool success, object result)
    {
        UpdateUI();
        AddEventHandler();
        // Clears only the tracking list; the rows already in the grid are not destroyed here.
        this._total.Clear();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        RemoveEventHandler();
    }
}
