/*
 * Shows the alliance boss damage ranking in a pooled, scrollable table. On show, it first requests
 * alliance member info, and only on success it requests the damage ranking for the portal's
 * kingdom and alliance. Each entry in the reply maps a player uid to a score. The entries are
 * stamped with the boss CTime, sorted by falling score and drawn as pooled rows. Rows go back to
 * the pool before every refresh and on hide. An empty reply shows the no-rank tip instead of the
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using DB;

public class AllianceBossRankingPopup : UI.Popup
{
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    public GameObject itemContainer;
    public UILabel noRankTipInfo;
    public UILabel individualRank;

    public UIButton viewRewardBtn;

    /// <summary>
    /// Live rows keyed by their rank as a string ("1", "2", ...), so ClearData can return each one
    /// to the pool; ranks come from list positions, so keys never repeat within one fill.
    /// </summary>
    private Dictionary<string, AllianceBossRankingItemRenderer> itemDict = new Dictionary<string, AllianceBossRankingItemRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The pool must be initialized before any row is created, because the ranking request that
        // builds rows starts right after.
        itemPool.Initialize(itemPrefab, itemRoot);
        ShowAllianceBossRankingInfo();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Returning rows on hide means reopening the popup starts from an empty table instead of
        // adding to old rows.
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnViewRewardBtnPressed()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceBossRewardsPopup", null);
    }

    private void ShowRankInfoList()
    {
        // Blank by default, so the personal rank only shows when the player's uid appears in the
        // reply.
        individualRank.text = string.Empty;
        ClearData();
        UpdateViewRewardBtnState();
        // Read before the request and captured by the callback, so every row uses the boss time
        // known when the request started.
        DB.AllianceBossData bossData = DBManager.inst.DB_AllianceBoss.GetAllianceBossData();
        DB.AlliancePortalData allianceData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        // Without portal data there are no kingdom and alliance ids to send, so the popup stays in
        // its cleared state.
        if (allianceData == null)
        {
            return;
        }

        System.Collections.Hashtable p = new System.Collections.Hashtable();
        p.Add("kingdom_id", allianceData.WorldId);
        p.Add("alliance_id", allianceData.AllianceId);

        MessageHub.inst.GetPortByAction("alliance:loadBossDamageRank").SendRequest(p, (bool ret, object orgData) =>
        {
            if (ret)
            {
                // Defaults to 0 when there is no boss data; otherwise CTime is cut down to an int.
                int time = 0;
                if (bossData != null)
                {
                    time = (int)bossData.CTime;
                }
                Hashtable data = orgData as Hashtable;
                if (data != null && data.Count > 0)
                {
                    itemContainer.SetActive(true);
                    individualRank.gameObject.SetActive(true);
                    noRankTipInfo.gameObject.SetActive(false);
                    List<RankingData> rankingDataList = new List<RankingData>();
                    var iter = data.GetEnumerator();
                    while (iter.MoveNext())
                    {
                        long uid = 0;
                        long score = 0;
                        // TryParse leaves 0 on text that does not parse; e.g. key "1001" and value
                        // "5000" give uid 1001 and score 5000.
                        long.TryParse(iter.Key.ToString(), out uid);
                        long.TryParse(iter.Value.ToString(), out score);
                        RankingData rankingData = new RankingData();
                        rankingData.rankTime = time;
                        rankingData.uid = uid;
                        rankingData.score = score;
                        rankingDataList.Add(rankingData);
                    }

                    ShowRankingDetails(rankingDataList);
                }
                else
                {
                    itemContainer.SetActive(false);
                    individualRank.gameObject.SetActive(false);
                    noRankTipInfo.gameObject.SetActive(true);
                }
                // Runs after both the filled and the empty branch, but not when the request fails.
                Reposition();
            }
        }, true);
    }

    private void ShowRankingDetails(List<RankingData> rankingDataList)
    {
        // Sorts highest score first, so scores 300, 900, 500 become rank 1 = 900, rank 2 = 500,
        // rank 3 = 300; List.Sort does not keep the order of equal scores.
        rankingDataList.Sort(new System.Comparison<RankingData>(SortByScore));
        for (int i = 0; i < rankingDataList.Count; i++)
        {
            RankingData rankingData = rankingDataList[i];
            if (rankingData != null)
            {
                int rank = i + 1;
                AllianceBossRankingItemRenderer itemRenderer = CreateItemRenderer(rank, rankingData.uid, rankingData.score, rankingData.rankTime);
                itemDict.Add(rank.ToString(), itemRenderer);
                // Only the row whose uid matches the local player sets the personal rank text.
                if (rankingData.uid == PlayerData.inst.uid)
                {
                    individualRank.text = string.Format(Utils.XLAT("event_fallen_knight_my_ranking"), rank);
                }
            }
        }
    }

    private AllianceBossRankingItemRenderer CreateItemRenderer(int rank, long uid, long score, int rankTime)
    {
        // The row is parented under the table so that UITable lays it out.
        GameObject go = itemPool.AddChild(table.gameObject);
        go.SetActive(true);
        AllianceBossRankingItemRenderer itemRenderer = go.GetComponent<AllianceBossRankingItemRenderer>();
        itemRenderer.SetData(rank, uid, score, rankTime);
        return itemRenderer;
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

    private void Reposition()
    {
        table.repositionNow = true;
        table.Reposition();
        scrollView.ResetPosition();
        // Turning the scroll view off and on again re-runs its OnDisable/OnEnable after the new
        // layout.
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    void UpdateViewRewardBtnState()
    {
        // Rewards can only be viewed once the boss is summoned; the rewards popup checks the same
        // condition.
        viewRewardBtn.isEnabled = AllianceBuildUtils.isAllianceBossSummoned();
    }

    void ShowAllianceBossRankingInfo()
    {
        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;

        // The reply data is not read here; only a successful result starts the ranking request.
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, (bool ret, object orgData) =>
        {
            if (ret)
            {
                ShowRankInfoList();
            }
        }, false);
    }

    public class RankingData
    {
        public long uid;
        public long score;
        public int rankTime;
    }

    public int SortByScore(RankingData a, RankingData b)
    {
        // Comparing b to a rather than a to b gives a descending order.
        return b.score.CompareTo(a.score);
    }

}
