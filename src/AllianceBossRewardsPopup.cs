/*
 * Lists the alliance boss rank reward tiers. On show, the pool is set up, and only when a boss is
 * summoned it builds one pooled row per configured tier, keyed by tier id. Each row receives the
 * current boss's config, looked up from the BossId in the boss data, and the table is then laid
 * out again.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class AllianceBossRewardsPopup : UI.Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Dictionary<string, AllianceBossRewardItemRenderer> itemDict = new Dictionary<string, AllianceBossRewardItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        itemPool.Initialize(itemPrefab, itemRoot);
        // With no summoned boss, the table stays empty.
        if (AllianceBuildUtils.isAllianceBossSummoned())
        {
            ShowRankRewardContent();
        }
    }

    private void ShowRankRewardContent()
    {
        ClearData();
        List<AllianceBossRankRewardInfo> allianceBossRankRewardInfoList = ConfigManager.inst.DB_AllianceBossRankReward.GetAllianceBossRankRewardInfoList();
        for (int i = 0; i < allianceBossRankRewardInfoList.Count; i++)
        {
            AllianceBossRewardItemRenderer itemRenderer = CreateItemRenderer(allianceBossRankRewardInfoList[i]);
            // Dictionary.Add throws if two tiers share an id.
            itemDict.Add(allianceBossRankRewardInfoList[i].id, itemRenderer);
        }
        Reposition();
    }

    private void ClearData()
    {
        foreach (var item in itemDict)
        {
            GameObject go = item.Value.gameObject;
            go.SetActive(false);
            itemPool.Release(go);
        }
        itemDict.Clear();
        itemPool.Clear();
    }
    
    private AllianceBossRewardItemRenderer CreateItemRenderer(AllianceBossRankRewardInfo info)
    {
        // Boss data is looked up again for each row, so every tier row gets the same boss config.
        DB.AllianceBossData bossData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();
        AllianceBossInfo bossInfo = ConfigManager.inst.DB_AllianceBoss.Get((int)bossData.BossId);

        GameObject go = itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        AllianceBossRewardItemRenderer itemRenderer = go.GetComponent<AllianceBossRewardItemRenderer>();
        itemRenderer.SetData(bossInfo, info);
        return itemRenderer;
    }
    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        // Toggling the scroll view re-runs its OnDisable/OnEnable after the table layout and
        // scroll reset.
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    #region Events
    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
    #endregion
}
