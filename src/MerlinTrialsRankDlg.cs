/*
 * Leaderboard dialog for the trials, showing either one group's ranking or the total ranking, as
 * chosen by the Parameter. OnOpen sets the titles for the chosen type, then requests the board.
 * The response fills the player's own row and the full list of rows, and the page count is derived
 * from it. Rows are shown ten per page, using slots taken from a GameObject pool under the table,
 * and each page change releases the previous page's slots before building new ones. OnClose
 * empties the data and goes back to page 1, so a reopened dialog starts from a clean state.
 */
using UnityEngine;
using UI;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class MerlinTrialsRankDlg : Dialog
{
    public enum RankType
    {
        SINGLE = 0,
        TOTAL = 1,
    }

    public class Parameter : Dialog.DialogParameter
    {
        public RankType rankType;
        public int groupId;
    }

    [SerializeField] UILabel _labelNoRank;
    [SerializeField] UILabel _labelRankTitle;
    [SerializeField] UILabel _labelCompleteNumber;
    [SerializeField] UILabel _labelLostNumber;
    [SerializeField] HelpBtnComponent _helpButtonComponent;
    [SerializeField] UILabel _labelYourRank;
    [SerializeField] UILabel _labelYourRankPrefix;
    [SerializeField] UILabel _labelNoYourRank;
    [SerializeField] UILabel _labelRankPageText;
    [SerializeField] UIScrollView _scrollView;
    [SerializeField] UITable _table;
    [SerializeField] GameObject _itemPrefab;


    int _groupId;
    /// <summary>
    /// Maps a row's position on the current page (0 to 9) to its slot, so ClearData can return
    /// exactly the slots on screen.
    /// </summary>
    Dictionary<int, MerlinTrialsRankSlot> _itemDict = new Dictionary<int, MerlinTrialsRankSlot>();
    GameObjectPool _itemPool = new GameObjectPool();
    /// <summary>
    /// Defaults to TOTAL when the dialog opens without a Parameter.
    /// </summary>
    MerlinTrialsRankDlg.RankType _rankType = MerlinTrialsRankDlg.RankType.TOTAL;
    MerlinTrialsPayload.RankData _selfRankData = null;
    List<MerlinTrialsPayload.RankData> _rankDataList = new List<MerlinTrialsPayload.RankData>();
    /// <summary>
    /// Ceiling of row count divided by 10; it stays 0 until a response arrives or when the board is
    /// empty.
    /// </summary>
    int _totalPageCount;
    /// <summary>
    /// Page numbers are 1-based.
    /// </summary>
    int _currentPageIndex = 1;


    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        MerlinTrialsRankDlg.Parameter param = orgParam as MerlinTrialsRankDlg.Parameter;
        if (param != null)
        {
            _rankType = param.rankType;
            _groupId = param.groupId;
        }

        // The pool needs the prefab and table parent before any slot is generated in UpdateUI.
        _itemPool.Initialize(this._itemPrefab, this._table.gameObject);

        ShowMainContent();

        Hashtable postData = new Hashtable();
        // A TOTAL board sends "total" and a SINGLE board sends the group id as text, matching the
        // request built in the payload class.
        postData.Add("groupId", (_rankType == RankType.TOTAL) ? "total" : _groupId.ToString());
        MessageHub.inst.GetPortByAction("Merlin:getLeaderBoard").SendRequest(postData, (ret, data) =>
            {
                if (ret)
                {
                    Hashtable ht = data as Hashtable;
                    if (ht != null)
                    {
                        if (ht.ContainsKey("me"))
                        {
                            Hashtable hash = ht["me"] as Hashtable;
                            if (hash != null)
                            {
                                // A missing or non-table "me" entry leaves _selfRankData null,
                                // which UpdateSelfUI shows as having no rank.
                                _selfRankData = new MerlinTrialsPayload.RankData(hash);
                            }
                        }

                        if (ht.ContainsKey("rank"))
                        {
                            ArrayList rankList = ht["rank"] as ArrayList;
                            if (rankList != null)
                            {
                                for (int i = 0; i < rankList.Count; i++)
                                {
                                    Hashtable hashRank = rankList[i] as Hashtable;
                                    if (hashRank != null)
                                    {
                                        // Entries are appended in server order, and that order is
                                        // the display order; entries that are not hashtables are
                                        // skipped.
                                        _rankDataList.Add(new MerlinTrialsPayload.RankData(hashRank));
                                    }
                                }
                            }
                        }
                    }

                    // E.g. 25 rows give CeilToInt(2.5) = 3 pages, and 0 rows give 0 pages.
                    _totalPageCount = Mathf.CeilToInt(_rankDataList.Count / 10f);
                    UpdateSelfUI();
                    UpdateUI();
                }
            }, true);

        // Runs right after sending, so the label reads "0/0" until the response arrives and
        // UpdateUI overwrites it.
        _labelRankPageText.text = "0/0";
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        // State is reset here and not in OnOpen, because OnOpen appends rows to _rankDataList.
        base.OnClose(orgParam);

        _selfRankData = null;
        _rankDataList.Clear();
        _currentPageIndex = 1;
        ClearData();
    }

    //Button Event

    public void OnPreviousClick()
    {
        // Lower bound of the 1-based page index.
        if (_currentPageIndex <= 1) return;

        _currentPageIndex--;

        UpdateUI();
    }

    public void OnNextClick()
    {
        // With 0 pages this returns at once, so an empty board never pages forward.
        if (_currentPageIndex >= _totalPageCount) return;

        _currentPageIndex++;

        UpdateUI();
    }

    //UI Related

    void ShowMainContent()
    {
        // Only SINGLE needs the group config, to put the group name into the title; if the group
        // is missing the previous title text stays.
        if (_rankType == RankType.SINGLE)
        {
            MerlinTrialsGroupInfo info = ConfigManager.inst.DB_MerlinTrialsGroup.Get(_groupId);
            if (info != null)
            {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("0", info.LocName);
                _labelRankTitle.text = ScriptLocalization.GetWithPara("trial_benefit_ranking", param, true);
            }
            _labelCompleteNumber.text = Utils.XLAT("trial_successes_ranking_subtitle");
            _labelLostNumber.text = Utils.XLAT("trial_highest_losses_ranking_subtitle");
        }
        else if (_rankType == RankType.TOTAL)
        {
            _labelRankTitle.text = Utils.XLAT("trial_total_ranking");
            _labelCompleteNumber.text = Utils.XLAT("trial_challenges_ranking_subtitle");
            _labelLostNumber.text = Utils.XLAT("trial_total_losses_ranking_subtitle");
        }
    }

    void UpdateSelfUI()
    {
        // Each of the three labels depends on whether the server returned a row for the player.
        if (_selfRankData != null)
        {
            _labelYourRank.text = _selfRankData.rank.ToString();
        }
        NGUITools.SetActive(_labelYourRankPrefix.gameObject, _selfRankData != null);
        NGUITools.SetActive(_labelYourRank.gameObject, _selfRankData != null);
        NGUITools.SetActive(_labelNoYourRank.gameObject, _selfRankData == null);
    }

    void UpdateUI()
    {
        // The shown page is capped at the total, so an empty board reads "0/0" even though
        // _currentPageIndex is 1.
        _labelRankPageText.text = string.Format("{0}/{1}",
            (_currentPageIndex > _totalPageCount) ? _totalPageCount : _currentPageIndex, _totalPageCount);

        ClearData();
        int index = 0;
        // Page 3 covers rows 20 to 29; on the last page only the indexes below the row count get a
        // slot.
        int startDataIndex = (_currentPageIndex - 1) * 10;
        for (; index < 10; index++)
        {
            if (index + startDataIndex < _rankDataList.Count)
            {
                MerlinTrialsRankSlot slot = GenerateSlot(_rankDataList[index + startDataIndex]);
                _itemDict.Add(index, slot);
            }
        }

        Reposition();
        // The "no rank" label appears only when the list itself is empty.
        NGUITools.SetActive(_labelNoRank.gameObject, _rankDataList.Count <= 0);
    }

    void ClearData()
    {
        // Each slot is hidden and returned to the pool before the dictionary is emptied, so no
        // active slot is left under the table.
        using (var enumerator = _itemDict.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                GameObject go = enumerator.Current.Value.gameObject;
                go.SetActive(false);
                _itemPool.Release(go);
            }
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    void Reposition()
    {
        // The table lays out again and the scroll view jumps back to the top, because the row
        // count changes from page to page.
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
    }

    MerlinTrialsRankSlot GenerateSlot(MerlinTrialsPayload.RankData rankData)
    {
        // Slots come from the pool as children of the table, and each is activated before its data
        // is set.
        GameObject go = this._itemPool.AddChild(this._table.gameObject);
        go.SetActive(true);

        MerlinTrialsRankSlot item = go.GetComponent<MerlinTrialsRankSlot>();
        item.SetData(rankData);
        return item;
    }
}
