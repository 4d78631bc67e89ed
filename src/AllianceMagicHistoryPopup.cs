/*
 * Popup that lists history entries fetched through a HistoryDataProxy built for an action string.
 * OnOpen sets the title and empty text from the proxy and calls LoadData. LoadData subscribes
 * UpdateUI to the proxy's fetch-finished event and starts the fetch. UpdateUI creates one item per
 * entry. Each item calls InitCallBack once its height is settled, which moves it into the table.
 * Once the number of callbacks equals the entry count, the table is laid out and the scroll
 * position is reset. OnClose unsubscribes, destroys the proxy and clears the items' callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;

public class AllianceMagicHistoryPopup : Popup {
    public UILabel emptyLabel;
    public UIScrollView scroll;
    public UITable container;
    public UILabel title;
    public UILabel tip;
    public AllianceMagicHistoryItem itemPrefab;

    private HistoryDataProxy _proxy;
    public UIButton _viewMailButton;
    private bool isDestroy = false;

    public class Parameter : Popup.PopupParameter
    {
        public bool viewMail;
        public string action = string.Empty;
    }

    private List<IHistoryData> datas = new List<IHistoryData>();
    private List<AllianceMagicHistoryItem> items = new List<AllianceMagicHistoryItem>();

    /// <summary>
    /// Used when the open parameter carries no action or an empty one.
    /// </summary>
    private string _action = "AllianceTemple:loadHistory";

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        if (param != null && !string.IsNullOrEmpty(param.action))
        {
            _action = param.action;
        }

        _proxy = new HistoryDataProxy(_action);

        title.text = _proxy.GetTitle();
        emptyLabel.text = _proxy.GetEmptyLabel();
        NGUITools.SetActive(tip.gameObject, false);

        if (_viewMailButton != null && param != null)
        {
            NGUITools.SetActive(_viewMailButton.gameObject, param.viewMail);
        }

        LoadData();
    }

    public void OnViewMail()
    {
        OnCloseHandler();

        MailMainDlg.Parameter param = new MailMainDlg.Parameter();
        param.category = MailCategory.BattleReport;

        UIManager.inst.OpenDlg("Mail/MailMainDlg",
                param,
                true, true, true);
    }

    void OnDestroy()
    {
        isDestroy = true;
    }

    private void UpdateUI()
    {
        // Guards against the fetch finishing after this popup's object has been destroyed.
        if (isDestroy)
        {
            return;
        }

        datas = _proxy.GetData();
        for (int i = 0; i < datas.Count; i++)
        {
            // Items start under the scroll view and are moved into the table only in InitCallBack,
            // after their height is settled.
            AllianceMagicHistoryItem item = GetItem();
            item.SetData(datas[i]);

            item.InitCallBack = InitCallBack;

            items.Add(item);
        }
        // With no entries no item callback runs, so the table is never repositioned and only the
        // empty label is shown.
        if (datas.Count == 0)
        {
            NGUITools.SetActive(emptyLabel.gameObject, true);
        }
    }

    /// <summary>
    /// Counts items that have reported through InitCallBack; layout runs only when this reaches
    /// datas.Count.
    /// </summary>
    int initCount = 0;


    private void InitCallBack(AllianceMagicHistoryItem item)
    {
        initCount++;
        item.transform.parent = container.transform;
        if(initCount == datas.Count)
        {
            container.Reposition();
            scroll.ResetPosition();

            // The tip is shown only when the laid-out content is tall enough to scroll vertically.
            NGUITools.SetActive(tip.gameObject, scroll.shouldMoveVertically);
        }
    }

    private AllianceMagicHistoryItem GetItem()
    {
        GameObject temp = NGUITools.AddChild(scroll.gameObject, itemPrefab.gameObject);
        AllianceMagicHistoryItem popupItem = temp.GetComponent<AllianceMagicHistoryItem>();
        NGUITools.SetActive(temp, true);
        return popupItem;
    }

    private void LoadData()
    {
        datas.Clear();
        NGUITools.SetActive(emptyLabel.gameObject, false);

        // Removing before adding keeps UpdateUI subscribed once, even if LoadData runs again on
        // the same proxy.
        _proxy.OnFetchDataFinish -= UpdateUI;
        _proxy.OnFetchDataFinish += UpdateUI;
        _proxy.FetchData();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        Clear();
    }

    private void Clear()
    {
        // Unsubscribes before destroying the proxy so that a late fetch result cannot reach
        // UpdateUI.
        _proxy.OnFetchDataFinish -= UpdateUI;
        _proxy.Destroy();
        _proxy = null;

        for (int i = 0; i < items.Count; i++)
        {
            AllianceMagicHistoryItem item = items[i];
            // Items are only detached from the callback here; their game objects are left in
            // place.
            item.InitCallBack = null;
        }
        items.Clear();
    }

    public void OnCloseHandler()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
