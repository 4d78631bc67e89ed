/*
 * Shows the bidding history for one auction type. OnShow takes the type from the parameter,
 * readies the item pool, clears old rows and sends an "auction:getHistory" request with the player
 * uid and the type. The reply is parsed into AuctionHistoryItemInfo entries and sorted newest
 * first. Each entry then gets a pooled renderer, stored in _itemDict under its index. The table is
 * laid out after a short delay. OnHide and every refresh call ClearData, which returns all
 * renderers to the pool.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using I2.Loc;
using UnityEngine;

public class AuctionHallHistoryPopup : UI.Popup
{
    public UILabel panelTitle;
    public UILabel panelTip;
    public UILabel noAuctionHistoryTip;
    public UIScrollView scrollView;
    public UITable table;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// If OnShow gets a parameter that is not a Parameter, this keeps its previous value, or the
    /// enum default on the first show.
    /// </summary>
    private AuctionHelper.AuctionType _auctionType;

    /// <summary>
    /// Keys are positions in the sorted list, starting at 0 on each fill. ClearData must empty it
    /// before a refill, because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private Dictionary<int, AuctionHallHistoryItemRenderer> _itemDict = new Dictionary<int, AuctionHallHistoryItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;
        if (null != param)
        {
            _auctionType = param.auctionType;
        }

        // The pool has to be initialized before CreateItemRenderer calls AddChild on it.
        _itemPool.Initialize(itemPrefab, itemRoot);

        ShowAuctionHistoryContent();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UI.UIManager.inst.ClosePopup(ID, null);
    }

    public class Parameter : UI.Popup.PopupParameter
    {
        public AuctionHelper.AuctionType auctionType;
    }

    private void ShowAuctionHistoryContent()
    {
        panelTitle.text = Utils.XLAT("exchange_uppercase_bidding_history");

        // The scroll hint stays hidden until results arrive. The null check makes the label
        // optional.
        if (null != panelTip) NGUITools.SetActive(panelTip.gameObject, false);

        NGUITools.SetActive(noAuctionHistoryTip.gameObject, false);
        // Rows from an earlier showing are released before the new request, so a refill starts
        // again at key 0.
        ClearData();

        // request params
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", (int)_auctionType);

        List<AuctionHistoryItemInfo> auctionHistoryList = new List<AuctionHistoryItemInfo>();
        // The lambda runs when the reply arrives. Entries are parsed only when the reply data is
        // an ArrayList, and any element that is not a Hashtable is skipped.
        MessageHub.inst.GetPortByAction("auction:getHistory").SendRequest(postData, (ret, data) =>
            {
                ArrayList auctionHistoryData = data as ArrayList;
                if (null != auctionHistoryData)
                {
                    for (int i = 0; i < auctionHistoryData.Count; i++)
                    {
                        Hashtable historyItemInfo = auctionHistoryData[i] as Hashtable;
                        if (null != historyItemInfo)
                        {
                            int historyType = -1, historyTime = 0;
                            DB.DatabaseTools.UpdateData(historyItemInfo, "type", ref historyType);
                            DB.DatabaseTools.UpdateData(historyItemInfo, "time", ref historyTime);

                            ArrayList historyParams;
                            DB.DatabaseTools.CheckAndParseOrgData(historyItemInfo["params"], out historyParams);

                            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
                            // Placeholder "0" holds the time since the event, taken as server time
                            // minus the entry time in seconds. Placeholders "1", "2" and so on
                            // hold each localized param in order. For example, params [a, b] give
                            // {"0": elapsed, "1": XLAT(a), "2": XLAT(b)}.
                            paramsDic.Add("0", GetHistoryFormatTime(NetServerTime.inst.ServerTimestamp - historyTime));
                            if (null != historyParams)
                            {
                                for (int j = 0; j < historyParams.Count; j++)
                                {
                                    string historyParamsString = historyParams[j].ToString();
                                    paramsDic.Add((j + 1).ToString(), Utils.XLAT(historyParamsString));
                                }
                            }

                            auctionHistoryList.Add(new AuctionHistoryItemInfo((AuctionHelper.AuctionHistoryType)historyType, historyTime, paramsDic));
                        }
                    }
                }

                // Sorts by time in descending order, so an entry at time 200 is listed before one
                // at time 100.
                auctionHistoryList.Sort((a, b) =>
                    {
                        return b.HistoryTime.CompareTo(a.HistoryTime);
                    });

                if (auctionHistoryList.Count > 0)
                {
                    for (int i = 0; i < auctionHistoryList.Count; i++)
                    {
                        AuctionHallHistoryItemRenderer itemRenderer = CreateItemRenderer(auctionHistoryList[i]);
                        _itemDict.Add(i, itemRenderer);
                    }

                    // Layout waits 0.01 seconds, so the renderers created just above are
                    // positioned on a later update.
                    Utils.ExecuteInSecs(0.01f, () =>
                        {
                            Reposition();
                        });

                    // The hint is shown only when the scroll view reports that it can move
                    // vertically, that is, when its content is taller than the view.
                    if (null != panelTip) NGUITools.SetActive(panelTip.gameObject, scrollView.shouldMoveVertically);
                }
                else
                {
                    // An empty or unparseable reply shows the "no history" tip and creates no
                    // rows.
                    NGUITools.SetActive(noAuctionHistoryTip.gameObject, true);
                }
            }, true);
    }

    /// <summary>
    /// Splits a count of seconds into whole days, hours (0 to 23) and minutes (0 to 59), and drops
    /// any leftover seconds. For example, 90061 gives 1 day, 1 hour and 1 minute. Days and hours
    /// are left empty when they are zero. Minutes are always filled in when the input is not
    /// negative.
    /// </summary>
    private string GetHistoryFormatTime(int historyTime)
    {
        int days = historyTime / 3600 / 24;
        int hours = (historyTime / 3600) % 24;
        int minutes = (historyTime % 3600) / 60;
        Dictionary<string, string> timeParams = new Dictionary<string, string>();
        timeParams.Add("d", days > 0 ? days.ToString() + Utils.XLAT("chat_time_day") : string.Empty);
        timeParams.Add("h", hours > 0 ? hours.ToString() + Utils.XLAT("chat_time_hour") : string.Empty);
        timeParams.Add("m", minutes >= 0 ? minutes.ToString() + Utils.XLAT("chat_time_min") : string.Empty);

        return ScriptLocalization.GetWithPara("chat_time_display", timeParams, true);
    }

    private AuctionHallHistoryItemRenderer CreateItemRenderer(AuctionHistoryItemInfo itemInfo, bool showDividingLine = true)
    {
        // The pooled object is parented under the table, so the table's Reposition lays it out.
        GameObject itemRenderer = _itemPool.AddChild(table.gameObject);
        itemRenderer.SetActive(true);

        AuctionHallHistoryItemRenderer hallItemInfo = itemRenderer.GetComponent<AuctionHallHistoryItemRenderer>();
        hallItemInfo.SetData(itemInfo, showDividingLine);

        return hallItemInfo;
    }

    private void ClearData()
    {
        // Each renderer is deactivated and handed back to the pool before the dictionary is
        // emptied.
        foreach(KeyValuePair<int, AuctionHallHistoryItemRenderer> pair in _itemDict)
        {
            GameObject itemRenderer = pair.Value.gameObject;
            itemRenderer.SetActive(false);
            _itemPool.Release(itemRenderer);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        // Forces the table to reposition now, then scrolls the view back to its start.
        table.repositionNow = true;
        table.Reposition();

        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }
}
