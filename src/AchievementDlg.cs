/*
 * Shows every achievement as a row in a custom-sorted grid and keeps the rows current while the
 * dialog is open. UpdateUI creates one AchievementItemRenderer for each entry in the achievements
 * store and indexes it both by achievement id and by group. AddEventHandler then subscribes to the
 * store: created or changed achievements reload the row of their group, and removed ones clear
 * their row. OnClose clears the rows, empties both maps and unsubscribes.
 */
using System;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class AchievementDlg : Dialog
{
    public UILabel title;

    public UIGrid container;
    public UIScrollView scrollView;
    public AchievementItemRenderer itemPrefab;
 
	private Dictionary<int,AchievementItemRenderer> items = new Dictionary<int, AchievementItemRenderer> ();
	/// <summary>
	/// Maps a group to the achievement id its row was created with. A lookup by group can then
	/// reach the row in items even after that row has been reloaded with a newer id.
	/// </summary>
	private Dictionary<int,int> group2itemId = new Dictionary<int, int> ();

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
		container.sorting = UIGrid.Sorting.Custom;
		container.onCustomSort += compare;
        UpdateUI();
        AddEventHandler();
    }

    /// <summary>
    /// Orders rows by the priority of each achievement's current state, ascending. Math.Sign
    /// reduces the difference to -1, 0 or 1, so priority 3 against 1 gives 1 and the first row
    /// sorts after the second.
    /// </summary>
    private int compare(Transform a , Transform b){
		var rendererA = a.gameObject.GetComponent<AchievementItemRenderer> ();
		var rendererB = b.gameObject.GetComponent<AchievementItemRenderer> ();
		var dataA = DBManager.inst.DB_Achievements.Get(rendererA.AchievementId);
		var dataB = DBManager.inst.DB_Achievements.Get(rendererB.AchievementId);
		return Math.Sign(dataA.GetAchievementPriority(dataA.State) - dataB.GetAchievementPriority(dataB.State));
	}

    void ReSortItems()
    {
        container.Reposition();
        scrollView.ResetPosition();
    }

    void UpdateUI()
    {
        var totals =
            DBManager.inst.DB_Achievements.GetTotalDatas();
        items.Clear ();
        for (var i = 0; i < totals.Count; i++)
        {
            var item = NGUITools.AddChild(container.gameObject, itemPrefab.gameObject);
            NGUITools.SetActive(item, true);
            AchievementItemRenderer renderer = item.GetComponent<AchievementItemRenderer>();
            renderer.SetData(totals[i].AchievementId);
            // Claiming inside a row calls back here, so the grid re-sorts and the scroll view
            // resets after the row's state changes.
            renderer.OnResortHandler = ReSortItems;
			items.Add(totals[i].AchievementId,renderer);
			// Each group can hold only one row, because Dictionary.Add throws when the same group
			// appears twice in the totals.
			group2itemId.Add(renderer.GroupId,totals[i].AchievementId);
        }
        container.Reposition();
        scrollView.ResetPosition();
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_Achievements.onDataRemove += OnRemoveHandler;
        DBManager.inst.DB_Achievements.onDataCreated += OnAddHandler;
        DBManager.inst.DB_Achievements.onDataChanged += OnAddHandler;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_Achievements.onDataRemove -= OnRemoveHandler;
        DBManager.inst.DB_Achievements.onDataCreated -= OnAddHandler;
        DBManager.inst.DB_Achievements.onDataChanged -= OnAddHandler;
    }

    private void OnRemoveHandler(long id)
    {
        if (items.ContainsKey((int)id))
		{
			AchievementItemRenderer renderer = items[((int)id)];
			renderer.Clear();
		}
    }
    /// <summary>
    /// Handles both creation and change. The row of the achievement's group is reloaded with the
    /// new id, and an achievement whose group has no row is ignored.
    /// </summary>
    private void OnAddHandler(long id)
    {
		var data = DBManager.inst.DB_Achievements.Get((int)id);
		if(group2itemId.ContainsKey(data.GroupId)){
			var itemId = group2itemId[data.GroupId];
			AchievementItemRenderer renderer = items[(int)itemId];
			renderer.SetData((int)id);
		}
			
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        foreach (var item in items.Values)
		{
			item.Clear();
		}
		group2itemId.Clear ();
		items.Clear ();
        RemoveEventHandler();
    }

}
