/*
 * Shows the player's alliance chest history in a popup. OnShow clears the cached records and asks
 * the server for "TreasuryVault:getUserTreasuryHistory". The response callback decodes each entry
 * into _allAllianceChestHistoryData, then calls UpdateUI. UpdateUI switches between the record and
 * no-record roots, destroys previously spawned rows and clones the inactive template once per
 * record into the table. Rows are tracked in _AllAllianceChestHistoryItem so the next refresh can
 * remove them.
 */
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class AllianceChestHistoryPopup : Popup
{
    [SerializeField]
    private UIScrollView _ScrollView;
    [SerializeField]
    private UITable _TableContainer;
    [SerializeField]
    private AllianceChestHistoryItem _AllianceChestHistoryItemTemplate;

    [SerializeField]
    private GameObject _rootHaveRecord;
    [SerializeField]
    private GameObject _rootHaveNoRecord;

    /// <summary>
    /// Rows currently spawned under the table. DestoryAllChestReceiveDetailItem empties it before
    /// each rebuild, so rows from an earlier showing don't pile up.
    /// </summary>
    private List<AllianceChestHistoryItem> _AllAllianceChestHistoryItem = new List<AllianceChestHistoryItem>();
    private List<AllianceChestHistoryData> _allAllianceChestHistoryData = new List<AllianceChestHistoryData>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The template stays inactive so that only the clones made by
        // CreateAllianceChestHistoryItem appear in the table.
        _AllianceChestHistoryItemTemplate.gameObject.SetActive(false);
        _allAllianceChestHistoryData.Clear();

        RequestManager.inst.SendRequest("TreasuryVault:getUserTreasuryHistory", null, (bool ret, object data) =>
        {
            // The callback does not check the success flag. Any response that is not an ArrayList
            // leaves the list empty, so UpdateUI shows the no-record root.
            ArrayList arrayList = data as ArrayList;
            if(arrayList != null)
            {
                for (int i = 0; i < arrayList.Count; i++)
                {
                    Hashtable hash = arrayList[i] as Hashtable;
                    AllianceChestHistoryData oneData = new AllianceChestHistoryData();
                    oneData.Decode(hash);
                    _allAllianceChestHistoryData.Add(oneData);
                }
            }
            UpdateUI();
        }, true);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    void UpdateUI()
    {
        _rootHaveNoRecord.SetActive(_allAllianceChestHistoryData.Count <= 0);
        _rootHaveRecord.SetActive(_allAllianceChestHistoryData.Count > 0);
        DestoryAllChestReceiveDetailItem();
        if (_allAllianceChestHistoryData.Count > 0)
        {
            for (int i = 0; i < _allAllianceChestHistoryData.Count; i++)
            {
                AllianceChestHistoryItem item = CreateAllianceChestHistoryItem();
                item.SetData(_allAllianceChestHistoryData[i]);
            }
            // The table is repositioned before the scroll view resets, so the scroll view works
            // from the new row layout.
            _TableContainer.Reposition();
            _ScrollView.ResetPosition();
        }
    }


    private AllianceChestHistoryItem CreateAllianceChestHistoryItem()
    {
        // The clone is parented to the table with unit scale and zero local position. Its final
        // place comes from the table's Reposition in UpdateUI.
        GameObject goForTank = GameObject.Instantiate(_AllianceChestHistoryItemTemplate.gameObject) as GameObject;
        goForTank.transform.SetParent(_TableContainer.transform);
        goForTank.transform.localScale = Vector3.one;
        goForTank.transform.localPosition = Vector3.zero;
        goForTank.SetActive(true);
        AllianceChestHistoryItem chestReceiveDetailItem = goForTank.GetComponent<AllianceChestHistoryItem>();
        _AllAllianceChestHistoryItem.Add(chestReceiveDetailItem);
        return chestReceiveDetailItem;
    }

    private void DestoryAllChestReceiveDetailItem()
    {
        for (int i = 0; i < _AllAllianceChestHistoryItem.Count; i++)
        {
            GameObject.Destroy(_AllAllianceChestHistoryItem[i].gameObject);
        }
        _AllAllianceChestHistoryItem.Clear();
    }

    #region Button Event
    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
    #endregion
}
