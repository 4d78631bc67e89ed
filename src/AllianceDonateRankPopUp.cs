/*
 * Popup that lists alliance donation rankings for the tab selected on its button bar. Showing the
 * popup, or clicking a tab, calls ToLoadData, which pools the current rows and sends
 * "Alliance:getRank" with the tab index. The callback decodes each entry, numbers ranks by list
 * position, sorts them and rebuilds the rows from the pool. A per-second Oscillator event counts
 * down the remaining-time label. Handlers are added in OnShow and removed in OnHide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceDonateRankPopUp : UI.Popup
{  
    public GameObject rankItemTemplate;
    public UIWrapContent container;
    public UITable tableContainer;
    public UIScrollView scrollView;
    public GameObject refreshContent;
    public UILabel remainTime;
    public UIButtonBar bar;

    /// <summary>
    /// Countdown seconds from the last response. Process lowers it by one on each tick.
    /// </summary>
    int time;
    public UILabel title;
    /// <summary>
    /// pools holds hidden rows ready for reuse, items holds the rows currently shown, and totals
    /// holds the decoded entries for the current tab.
    /// </summary>
    Stack<AllianceDonateRankItem> pools = new Stack<AllianceDonateRankItem>();
    List<AllianceDonateRankItemData> totals = new List<AllianceDonateRankItemData>();
    List<GameObject> items = new List<GameObject>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        ToLoadData(0);
        AddEventHandler();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        Clear();
        RemoveEventHandler();
    }

    /// <summary>
    /// Clear runs before sending, so rows from the previous tab go back to the pool while the
    /// request is pending.
    /// </summary>
    public void ToLoadData(int index = 0)
    {
        Clear();
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("index", index);
        RequestManager.inst.SendRequest("Alliance:getRank", postData, LoadDataCallBack, true);
        bar.SelectedIndex = index;
    }

    void Refresh()
    {
        // After renumbering, sorting by rank keeps the server order. An empty list skips UpdateUI,
        // so the title and timer are not refreshed.
        totals.Sort(CompareItem);
        if (totals.Count > 0)
            UpdateUI();
    }

    /// <summary>
    /// On a failed request, a non-Hashtable result or a missing "rank" list, totals and the UI are
    /// left as they are. The countdown is replaced only when it parses as an int.
    /// </summary>
    void LoadDataCallBack(bool success, object result)
    {
        if (success)
        {
            var data = result as Hashtable;
            if (data != null)
            {
                if(data.ContainsKey("countdown"))
                {
                    string countdownStr = data["countdown"].ToString();
                    int countdown = 0;
                    if (int.TryParse(countdownStr, out countdown))
                    {
                        time = countdown;
                    }
                }
                
                if (data.ContainsKey("rank"))
                {
                    var ranks = data["rank"] as ArrayList;
                    if (ranks != null)
                    {
                        totals.Clear();
                        for (int i = 0; i < ranks.Count; i++)
                        {
                            var orgItem = ranks[i];
                            var iteData = new AllianceDonateRankItemData();
                            iteData.Decode(orgItem);
                            // The decoded rank is overwritten by the 1-based position, so the
                            // order of the server list is what defines the ranking.
                            iteData.Rank = i + 1;

                            totals.Add(iteData);
                        }
                        Refresh();
                    }
                }
            }
        }
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }

    int CompareItem(AllianceDonateRankItemData itemA, AllianceDonateRankItemData itemB)
    {
        return itemA.Rank.CompareTo(itemB.Rank);
    }

    void UpdateUI()
    {
        title.text = I2.Loc.ScriptLocalization.Get("alliance_knowledge_donation_rankings_title", true);
        // The scroll view is off while rows are added. After it is reactivated, the table is
        // repositioned and the scroll is reset so the list starts at the top.
        scrollView.gameObject.SetActive(false);
        NGUITools.SetActive(refreshContent, bar.SelectedIndex != 2);
        remainTime.text = Utils.FormatTime(time, bar.SelectedIndex > 0, false);

        GenerateCard();
        scrollView.gameObject.SetActive(true);

        tableContainer.repositionNow = true;
        tableContainer.Reposition();
        scrollView.ResetPosition();
    }

    void GenerateCard()
    {
        // Dragging is disabled below 6 rows: 5 rows cannot scroll, while 6 can.
        int height = 7;
        for(int i = 0; i < totals.Count; i ++ )
        {
            AllianceDonateRankItem chip = GetItem();
            chip.transform.parent = tableContainer.transform;
            // The index passed is i + 1, which equals the rank. The plain stripes therefore start
            // with normalBg_1 at rank 4.
            chip.SetData(totals[i], i + 1);
            NGUITools.SetActive(chip.gameObject, true);
            items.Add(chip.gameObject);
        }

        scrollView.disableDragIfFits = totals.Count < (height - 1);
    }


    void Process(int timed)
    {
        time -= 1;
        remainTime.text = Utils.FormatTime(time, bar.SelectedIndex > 0, false);
    }

    void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += Process;
        bar.OnSelectedHandler += ButtonBarClickHandler;

    }

    void ButtonBarClickHandler(int index)
    {
        ToLoadData(index);
    }

    void RemoveEventHandler()
    {
        bar.OnSelectedHandler -= ButtonBarClickHandler;
        // Guarded because the Oscillator instance may no longer exist when the popup hides.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
        
    }

    /// <summary>
    /// Reuses a pooled row if one exists, otherwise duplicates the template. The caller parents the
    /// row under the table.
    /// </summary>
    AllianceDonateRankItem GetItem()
    {
        if (pools.Count > 0)
        {
            return pools.Pop();
        }
        GameObject obj = Utils.DuplicateGOB(rankItemTemplate.gameObject);
        AllianceDonateRankItem item = obj.GetComponent<AllianceDonateRankItem>();

        return item;
    }

    /// <summary>
    /// Each shown row releases its icon, is deactivated, is moved under the popup so it leaves the
    /// table, and is pushed to the pool.
    /// </summary>
    void Clear()
    {
        container.gameObject.SetActive(false);
        for (int i = 0; i < items.Count; i++)
        {
            GameObject obj = items[i];
            AllianceDonateRankItem item = obj.GetComponent<AllianceDonateRankItem>();
            item.Clear();
            NGUITools.SetActive(item.gameObject, false);
            item.transform.parent = transform;
            pools.Push(item);
        }
        items.Clear();
    }
}
