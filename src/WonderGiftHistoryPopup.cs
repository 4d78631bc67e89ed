/*
 * Shows the king gift log. OnShow requests it from the server, and a successful reply is stored.
 * UpdateHistoryList turns each entry into a HistoryData, sorts the list newest first and creates
 * one row per entry from the hidden template. It leaves the layout to LateUpdate by setting
 * m_layoutDirty, and LateUpdate then repositions the table and resets the scroll view once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class WonderGiftHistoryPopup : global::UI.Popup
{
    protected class HistoryData
    {
        public long sendTime;
        public string senderName;
        public string receiverName;
        public string packageName;
    }

    [SerializeField]
    protected WonderGiftHistoryItem m_template;
    [SerializeField]
    protected UITable m_container;
    [SerializeField]
    protected UIScrollView m_scrollView;
    [SerializeField]
    protected GameObject m_rootNoLogTip;

    protected Hashtable m_historyData;
    /// <summary>
    /// Set after rows are rebuilt, and cleared by LateUpdate after the layout pass.
    /// </summary>
    protected bool m_layoutDirty = false;
    protected List<WonderGiftHistoryItem> m_allHistoryItem = new List<WonderGiftHistoryItem>();

    public override void OnShow(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        m_template.gameObject.SetActive(false);

        RequestManager.inst.SendRequest("wonder:loadKingGiftLog", (Hashtable)null, onRequestCallBack);
    }

    protected void onRequestCallBack(bool result, object data)
    {
        // A failed request leaves the previous rows and data in place.
        if (result)
        {
            m_historyData = data as Hashtable;
            UpdateUI();
        }
    }

    public override void OnHide(global::UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    protected void UpdateUI()
    {
        UpdateHistoryList();
    }

    protected int HistoryDataSorFunc(HistoryData a, HistoryData b)
    {
        // Compares b to a, so the list runs newest first; send times 100 and 200 come out as 200,
        // then 100.
        return b.sendTime.CompareTo(a.sendTime);
    }

    protected void UpdateHistoryList()
    {
        // Rows are destroyed before the null check, so null data leaves an empty list.
        DestroyAllHistoryItem();

        if (m_historyData == null)
            return;

        List<HistoryData> sortedList = new List<HistoryData>();

        // Each key is a send time; each value is a Hashtable with "sender_name", "receiver_name"
        // and "package_id".
        foreach (DictionaryEntry item in m_historyData)
        {
            HistoryData data = new HistoryData();
            // A key that does not parse gives sendTime 0, which sorts last.
            long.TryParse(item.Key.ToString(), out data.sendTime);

            var subData = item.Value as Hashtable;
            data.senderName = subData["sender_name"].ToString();
            data.receiverName = subData["receiver_name"].ToString();
            int packId = 0;
            int.TryParse(subData["package_id"].ToString(), out packId);
            var packageInfo = ConfigManager.inst.DB_WonderPackage.Get(packId);
            // An unknown package leaves packageName null for the announcement text.
            if (packageInfo != null)
            {
                data.packageName = ScriptLocalization.Get(packageInfo.name, true);
            }
            sortedList.Add(data);
        }

        sortedList.Sort(HistoryDataSorFunc);
        bool hasRecord = false;
        foreach (var item in sortedList)
        {
            var historyItem = AddHistoryItem();
            string dateString = Utils.FormatTimeForMail(item.sendTime);

            Dictionary<string, string> para = new Dictionary<string, string>();
            para.Add("0", item.senderName);
            para.Add("1", item.receiverName);
            para.Add("2", item.packageName);
            var detailDesc = ScriptLocalization.GetWithPara("throne_royal_pakage_announcement", para, true);
            historyItem.setData(dateString, detailDesc);
            // hasRecord ends true exactly when at least one entry exists.
            hasRecord = true;
        }

        // The no-log tip shows only when the log is empty.
        m_rootNoLogTip.SetActive(!hasRecord);
        m_layoutDirty = true;
    }

    protected void LateUpdate()
    {
        if (m_layoutDirty)
        {
            m_layoutDirty = false;
            m_container.repositionNow = true;
            m_container.Reposition();
            // Movement is unrestricted only while the position is reset and momentum cleared, then
            // set back to vertical.
            m_scrollView.movement = UIScrollView.Movement.Unrestricted;
            m_scrollView.ResetPosition();
            m_scrollView.currentMomentum = Vector3.zero;
            m_scrollView.movement = UIScrollView.Movement.Vertical;
        }
    }

    protected void DestroyAllHistoryItem()
    {
        foreach (var item in m_allHistoryItem)
        {
            if (item)
            {
                Destroy(item.gameObject);
            }
        }
        m_allHistoryItem.Clear();
    }

    protected WonderGiftHistoryItem AddHistoryItem()
    {
        var go = Instantiate(m_template.gameObject) as GameObject;
        go.transform.SetParent(m_container.transform);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        var historyItem = go.GetComponent<WonderGiftHistoryItem>();
        m_allHistoryItem.Add(historyItem);
        return historyItem;
    }

    public void OnButtonCloseClicked()
    {
        global::UI.UIManager.inst.ClosePopup(ID, null);
    }
}
