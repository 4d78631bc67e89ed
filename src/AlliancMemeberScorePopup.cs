/*
 * Requests the alliance members' scores from the server when opened and decodes each entry. It
 * sorts them from highest to lowest score, numbers them 1, 2, 3 and so on, and shows them in a
 * grid of alternating row prefabs. The isDestory flag set in OnDestroy makes a late callback
 * return before it touches the destroyed UI. The inited flag makes UpdatUI fill the grid only
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AlliancMemeberScorePopup : Popup
{
    public UIGrid grid;
    public UILabel title;
    public UIScrollView scrollView;
    public GameObject normtalItem;
    public GameObject backItem;
    private bool inited;
    private List<AlliancePlayerScoreData> scores;
    private ActivityBaseData data;

    public class Parameter : UI.Popup.PopupParameter
    {
        public ActivityBaseData data;
    }

    public override void OnOpen(UI.UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        title.text = I2.Loc.ScriptLocalization.Get("event_alliance_member_points_button", true);
        LoadData();
    }
    bool isDestory;
    void OnDestroy()
    {
        isDestory = true;
    }

    public void OnCloaseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void LoadData()
    {
        RequestManager.inst.SendRequest("activity:getAllianceMemberScore", null, LoadStepRankDataCallBack, true);
    }

    private void LoadStepRankDataCallBack(bool success, object data)
    {
        if (isDestory)
        {
            return;
        }
        // The list is created even when the request fails, so UpdatUI then shows an empty grid
        // instead of reading null.
        scores = new List<AlliancePlayerScoreData>();
        if (success)
        {
            ArrayList items = data as ArrayList;
            for (int i = 0; i < items.Count; i++)
            {
                AlliancePlayerScoreData param = new AlliancePlayerScoreData();
                // Entries that fail to decode are dropped, so the ranks count only the decoded
                // members.
                if (param.Decode(items[i]))
                {
                    scores.Add(param);
                }
            }
            scores.Sort(Compare);
        }
        UpdatUI();
    }

    /// <summary>
    /// Puts higher scores first: scores 50 and 30 return -1, which places 50 ahead. Equal scores
    /// return 0, and List.Sort does not keep their original order.
    /// </summary>
    private int Compare(AlliancePlayerScoreData a, AlliancePlayerScoreData b)
    {
        if (a.Score > b.Score)
            return -1;
        if (a.Score == b.Score)
            return 0;
        return 1;
    }

    public void UpdatUI()
    {
        if (inited)
        {
            return;
        }
        if (isDestory)
        {
            return;
        }
        ClearGrid();
        for (int i = 0; i < scores.Count; ++i)
        {
            AlliancMemeberScoreItem item = GetItem(i);
            // Rank is the 1-based position after sorting, written into the data before the row
            // reads it.
            scores[i].Rank = i + 1;
            item.SetData(scores[i]);
        }
        grid.Reposition();
        Utils.ExecuteInSecs(0.01f, () => {
            scrollView.ResetPosition();
        });
        inited = true;
    }

    private AlliancMemeberScoreItem GetItem(int index)
    {
        GameObject go = null;
        // Row numbers (index + 1) that are even use normtalItem and odd ones use backItem: index 0
        // gets backItem and index 1 gets normtalItem.
        if (((index + 1) % 2 == 0))
        {
            go = normtalItem;
        }
        else
        {
            go = backItem;
        }
        var item = NGUITools.AddChild(grid.gameObject, go);
        item.SetActive(true);
        AlliancMemeberScoreItem renderer = item.GetComponent<AlliancMemeberScoreItem>();
        return renderer;

    }

    private void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }

}
