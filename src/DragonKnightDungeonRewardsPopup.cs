/*
 * Shows the ranking reward tiers from config in a pooled table, with a countdown to the ranking's
 * finish time refreshed on every Oscillator second tick. OnShow stores the finish time, subscribes
 * to the tick, writes the countdown and builds the rows. OnHide unsubscribes and clears the rows,
 * calling each row's own ClearData before releasing it.
 */
using UI;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class DragonKnightDungeonRewardsPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int rankFinishTime;
    }

    public UILabel rankFinishHint;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Compared against NetServerTime.inst.ServerTimestamp. It stays 0 if OnShow gets no Parameter.
    /// </summary>
    private int _rankFinishTime;

    private Dictionary<int, DungeonRewardItemRenderer> _itemDict = new Dictionary<int, DungeonRewardItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter data = orgParam as Parameter;

        if (data != null)
        {
            _rankFinishTime = data.rankFinishTime;
        }

        _itemPool.Initialize(itemPrefab, itemRoot);

        AddEventHandler();
        UpdateTips();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();

        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateTips()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        // The difference is not clamped. For example, a finish time 7200 ahead of the server time
        // formats 7200 into the "1" slot.
        para.Add("1", Utils.FormatTime(_rankFinishTime - NetServerTime.inst.ServerTimestamp));

        rankFinishHint.text = ScriptLocalization.GetWithPara("event_finishes_num", para);
    }

    private void UpdateUI()
    {
        ClearData();

        List<DungeonRankingRewardInfo> rewardInfoList = ConfigManager.inst.DB_DungeonRankingReward.GetDungeonRankingRewardInfoList();
        // A null list produces no rows, and the table is still repositioned.
        if (rewardInfoList != null)
        {
            for (int i = 0; i < rewardInfoList.Count; i++)
            {
                DungeonRewardItemRenderer item = CreateItemRenderer(rewardInfoList[i]);
                _itemDict.Add(i, item);
            }
        }

        Reposition();
    }

    private DungeonRewardItemRenderer CreateItemRenderer(DungeonRankingRewardInfo itemInfo)
    {
        GameObject itemGo = _itemPool.AddChild(table.gameObject);
        itemGo.SetActive(true);
        DungeonRewardItemRenderer itemRenderer = itemGo.GetComponent<DungeonRewardItemRenderer>();
        itemRenderer.SetData(itemInfo);

        return itemRenderer;
    }

    private void ClearData()
    {
        foreach (var item in _itemDict)
        {
            // Each row clears its own content before being deactivated and returned to the pool.
            item.Value.ClearData();

            GameObject itemGo = item.Value.gameObject;
            itemGo.SetActive(false);
            _itemPool.Release(itemGo);
        }

        _itemDict.Clear();

        _itemPool.Clear();
    }

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();

        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    /// <summary>
    /// The tick argument is ignored, and only the countdown text is rebuilt each second.
    /// </summary>
    private void OnSecondEvent(int time)
    {
        UpdateTips();
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler()
    {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }
}
