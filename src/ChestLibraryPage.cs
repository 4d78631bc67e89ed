/*
 * Lists the alliance's sent chests in a recycling UIWrapContent, whose fixed set of child rows is
 * rebound to data through OnInitializeItem. NotifyUpdate only sets a flag. The next Update resets
 * the rows and loads the list through AllianceTreasuryVaultPayload, then UpdateSendedChestItemList
 * sizes the wrap range and rebinds the rows. Update also prunes expired chests every frame and
 * rebinds when any were removed. OnSecondTick forwards ticks to the rows currently bound to data.
 */
using DB;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class ChestLibraryPage : MonoBehaviour
{
    [SerializeField]
    private UIScrollView _ScrollView;
    [SerializeField]
    private UIWrapContent _WrapContent;

    [SerializeField]
    private SendedChestItem _SendedChestItemTemplate;

    [SerializeField]
    private GameObject _rootHaveNoRecord;


    bool _needUpdate = false;
    private List<AllianceTreasuryVaultData> _allSendedChestData = new List<AllianceTreasuryVaultData>();
    /// <summary>
    /// Rows bound to a data entry right now; only these receive OnSecondTick.
    /// </summary>
    List<SendedChestItem> _allSendedChestItem = new List<SendedChestItem>();


    void Awake()
    {
        _WrapContent.onInitializeItem += OnInitializeItem;
    }

    void OnInitializeItem(GameObject go, int warpIndex, int realIndex)
    {
        SendedChestItem sendedChestItem = go.GetComponent<SendedChestItem>();
        // Removing then re-adding keeps each recycled row in the list at most once, and drops rows
        // whose index falls outside the data.
        if (_allSendedChestItem.Contains(sendedChestItem))
        {
            _allSendedChestItem.Remove(sendedChestItem);
        }
        if (sendedChestItem)
        {
            if (realIndex >= 0 && realIndex < _allSendedChestData.Count)
            {
                sendedChestItem.gameObject.SetActive(true);
                sendedChestItem.SetData(_allSendedChestData[realIndex]);
                _allSendedChestItem.Add(sendedChestItem);
            }
            else
            {
                sendedChestItem.gameObject.SetActive(false);
            }
        }
    }

    public void OnSecondTick(int delta)
    {
        for (int i = 0; i < _allSendedChestItem.Count; i++)
        {
            _allSendedChestItem[i].OnSecondTick(delta);
        }
    }

    void Reset()
    {
        _rootHaveNoRecord.SetActive(false);
        _WrapContent.cullContent = false;
        _WrapContent.minIndex = 0;
        // Until the data arrives, the wrap range covers just the existing child rows.
        _WrapContent.maxIndex = _WrapContent.transform.childCount - 1;
        foreach (var view in _allSendedChestItem)
        {
            view.gameObject.SetActive(false);
        }
        _WrapContent.WrapContent();
    }


    public void NotifyUpdate()
    {
        _needUpdate = true;
    }


    protected void Update()
    {
        if(_needUpdate)
        {
            _needUpdate = false;
            UpdateUI();
        }

        if (AllianceTreasuryVaultPayload.Instance.TryRemoveExpired())
        {
            UpdateSendedChestItemList();
        }
    }

    #region UI
    public void UpdateUI()
    {
        Reset();
        _SendedChestItemTemplate.gameObject.SetActive(false);

        AllianceTreasuryVaultPayload.Instance.LoadTreasuryList(() =>
        {
            UpdateSendedChestItemList();
        });
    }



    void UpdateSendedChestItemList()
    {
        // This is the payload's own list, not a copy, so removals made by TryRemoveExpired show up
        // here.
        _allSendedChestData = AllianceTreasuryVaultPayload.Instance.AllSendedChestData;
        _rootHaveNoRecord.SetActive(_allSendedChestData.Count <= 0);
        if (_allSendedChestData.Count <= 0)
        {
            _WrapContent.minIndex = 0;
        }
        // The range never shrinks below the child count. With 3 chests and 6 rows, maxIndex is 5,
        // and OnInitializeItem hides the rows for indices 3 to 5.
        _WrapContent.maxIndex = Mathf.Max(_allSendedChestData.Count - 1, _WrapContent.transform.childCount - 1);

        _WrapContent.SortBasedOnScrollMovement();
        _WrapContent.WrapContent();
        _ScrollView.ResetPosition();
    }
    #endregion

    #region Button Event
    public void OnButtonViewHistoryClicked()
    {
        UIManager.inst.OpenPopup("AllianceChest/AllianceChestHistoryPopup", null);
    }
    #endregion

}
