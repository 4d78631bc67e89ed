/*
 * Lists rank reward entries from the fallen knight reward table, filtered by the tab index passed
 * in, as rows taken from a pool of renderer objects. OnShow initialises the pool before drawing,
 * and rows go back to the pool both on each redraw and on hide.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Every rank bracket's rewards of the fallen knight event, for the reward dialog's tab it opens
/// from: the alliance ranking (tab 1), the individual ranking (tab 2), or both.
/// </summary>
public class FallenKnightRewardsPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public int selectedIndex;
    }

    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private readonly List<FallenKnightRankRewardItemRenderer> _items = new List<FallenKnightRankRewardItemRenderer>();
    /// <summary>
    /// Reuses row objects across showings rather than instantiating new ones each time.
    /// </summary>
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter param = orgParam as Parameter;
        // The pool must know its prefab and root before ShowRewards asks it for rows.
        itemPool.Initialize(itemPrefab, itemRoot);
        ShowRewards(param != null ? param.selectedIndex : 0);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void ShowRewards(int selectedIndex)
    {
        ClearData();
        // type stays -1 for any index other than 1 or 2, such as the default 0, and then every
        // entry is listed.
        int type = -1;
        if (selectedIndex == 1)
            type = (int)ConfigFallenKnightRankReward.RankType.AllianceRank;
        else if (selectedIndex == 2)
            type = (int)ConfigFallenKnightRankReward.RankType.IndividualRank;

        List<FallenKnightRankRewardInfo> infos = ConfigManager.inst.DB_FallenKnightRankReward.GetRankRewardList();
        for (int i = 0; i < infos.Count; i++)
        {
            if (type >= 0 && infos[i].Type != type)
                continue;
            GameObject go = itemPool.AddChild(table.gameObject);
            go.SetActive(true);
            FallenKnightRankRewardItemRenderer item = go.GetComponent<FallenKnightRankRewardItemRenderer>();
            item.SetData(infos[i]);
            _items.Add(item);
        }
        table.repositionNow = true;
        table.Reposition();
        // Scrolls back to the start after the row count changed.
        scrollView.ResetPosition();
    }

    private void ClearData()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            // Deactivated before release so pooled rows stay hidden until reused.
            _items[i].gameObject.SetActive(false);
            itemPool.Release(_items[i].gameObject);
        }
        _items.Clear();
    }
}
