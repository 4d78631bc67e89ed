/*
 * Popup listing the current expedition score ranking together with the player's own rank and
 * score. OnShow hides the summary labels and the empty hint, then requests rank info. On a
 * successful reply it parses the player's rank and score and, when a list is present, builds
 * PitScoreRankData entries numbered by position before calling UpdateUI. UpdateUI fills and
 * reveals the summary labels and shows the hint when there are no entries. Otherwise it replaces
 * the table contents with one item per entry and resets the scroll view. If the request fails, the
 * summary labels stay hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;


public class PitExploreScoreRankPopup : UI.Popup {

    [SerializeField] private UILabel _MyRank;
    [SerializeField] private UILabel _MyScore;
    [SerializeField] private UITable _Table;
    [SerializeField] private UIScrollView _scrollView;
    [SerializeField] private GameObject _RankItemTemplate;
    [SerializeField] private GameObject _NoRankHint;
    private int mMyRank = 0;
    private long mMyScore = 0;
    private List<PitScoreRankData> mRankDataList;

    void UpdateUI() {
        // The summary shows 0 when rank or score was absent or could not be parsed.
        _MyRank.text = string.Format("{0} {1}", Utils.XLAT("leader_board_rank"), mMyRank);
        _MyScore.text = string.Format("{0} {1}", Utils.XLAT("event_fire_kingdom_your_fossils_collected"), mMyScore);
        NGUITools.SetActive(_NoRankHint, mRankDataList == null || mRankDataList.Count == 0);
        NGUITools.SetActive(this._MyRank.gameObject, true); 
        NGUITools.SetActive(this._MyScore.gameObject, true); 
        if(this.mRankDataList != null && this.mRankDataList.Count > 0)
        {
            // The table is cleared and rebuilt only when entries exist.
            UIUtils.ClearTable(this._Table);
            foreach (var data in this.mRankDataList)
            {
                // Each row is a fresh copy of the template, activated and fed its data before the
                // table lays them all out.
                GameObject go = NGUITools.AddChild(this._Table.gameObject, this._RankItemTemplate);
                NGUITools.SetActive(go, true);
                PitExploreScoreRankItemComponent item = go.GetComponent<PitExploreScoreRankItemComponent>();
                item.FeedData(new PitExploreScoreRankItemComponentData {rankData = data});
            }
            this._Table.Reposition();
            this._scrollView.ResetPosition();
        }
    }

    public void OnClosePressed() {
        // Closes this popup by its own ID.
        UI.UIManager.inst.ClosePopup(this.ID);
    }

    public void OnShowRewardPressed() {
        UIManager.inst.OpenPopup("Pit/PitAllRewardPopup", null);
    }
    #region override
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        NGUITools.SetActive(_MyRank.gameObject, false); 
        NGUITools.SetActive(_MyScore.gameObject, false); 
        NGUITools.SetActive(this._NoRankHint.gameObject, false); 
        MessageHub.inst.GetPortByAction("Abyss:getRankInfo").SendRequest(null, delegate(bool arg1, object arg2) {
            if(arg1)
            {
                var hashData = arg2 as Hashtable;
                if(hashData == null)
                    return;
                if(hashData.ContainsKey("rank"))
                {
                    // TryParse writes straight into the field, so a missing-string or bad value
                    // sets it to 0.
                    int.TryParse(hashData["rank"] as string, out this.mMyRank);
                }
                if(hashData.ContainsKey("score"))
                {
                    long.TryParse(hashData["score"] as string, out this.mMyScore);
                }
                if(hashData.ContainsKey("list"))
                {
                    mRankDataList = new List<PitScoreRankData>();
                    ArrayList rankArrayList = hashData["list"] as ArrayList;
                    // Entries are numbered by their order in the reply, starting at 1, so the
                    // server's order is the displayed ranking.
                    int j = 1;
                    foreach (var item in rankArrayList)
                    {
                        Hashtable tempRank = item as Hashtable;
                        // Each entry is read as a table of strings. world_id, score and portrait
                        // go through int.Parse or long.Parse, while name, acronym and icon are
                        // kept as given.
                        var pitRank = new PitScoreRankData{
                            world_id = int.Parse(tempRank["world_id"] as string),
                            name = tempRank["name"] as string,
                            acronym = tempRank["acronym"] as string,
                            score = long.Parse(tempRank["score"] as string),
                            portrait = int.Parse(tempRank["portrait"] as string),
                            icon = tempRank["icon"] as string,
                            rank = j++
                        };
                        mRankDataList.Add(pitRank);
                    }
                }
                this.UpdateUI();
            }
        }, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
    #endregion
}
