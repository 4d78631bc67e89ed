/*
 * Shows one sent alliance chest in a popup: the chest's configured name, the alliance's name and
 * symbol, the gold the current player took, and a row for each member who claimed from it. OnShow
 * takes the chest from its Parameter. UpdateUI then rebuilds the rows by destroying the old clones
 * and cloning the inactive template once per claim entry, in the order the entries were decoded.
 * The opening effect is shown only when the caller marks this as the first showing.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

public class AllianceChestPopup : Popup
{
    /// <summary>
    /// Handed in by the caller when opening the popup. sendedChestData is the chest to display, and
    /// firstTime switches the open effect on.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public AllianceTreasuryVaultData sendedChestData;
        public bool firstTime;
    }

	[SerializeField] private AllianceSymbol _allianceSymbol;
    [SerializeField]
    private UILabel _LabelAllianceName;
    [SerializeField]
    private UILabel _LabelGetCount;

    [SerializeField]
    private UILabel _labelChestName;

    [SerializeField]
    private UIScrollView			_ScrollView;
    [SerializeField]
    private UITable				_TableContainer;
    [SerializeField]
    private ChestReceiveDetailItem	_ChestReceiveDetailItemTemplate;

    [SerializeField]
    private GameObject _rootOpenEffect;

    private AllianceTreasuryVaultData _sendedChestData;

    private List<ChestReceiveDetailItem> _AllChestReceiveDetailItem = new List<ChestReceiveDetailItem>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // orgParam must be a Parameter. With anything else the as-cast yields null and the next
        // line throws.
        Parameter param = orgParam as Parameter;
        _sendedChestData = param.sendedChestData;
        _ChestReceiveDetailItemTemplate.gameObject.SetActive(false);
        UpdateUI();
        _rootOpenEffect.SetActive(param.firstTime);
    }

    void UpdateUI()
    {
        AllianceTreasuryVaultMainInfo allianceTreasuryMainInfo = ConfigManager.inst.DB_AllianceTreasuryVaultMain.GetData(_sendedChestData.configId);
        if(allianceTreasuryMainInfo != null)
        {
            _labelChestName.text = allianceTreasuryMainInfo.LocalChestName;
        }


        DB.AllianceData allianceData = PlayerData.inst.allianceData;
		if(allianceData != null)
		{
			_LabelAllianceName.text = allianceData.allianceFullName;
			_allianceSymbol.SetSymbols(allianceData.allianceSymbolCode);
		}

        DestoryAllChestReceiveDetailItem();

        // _LabelGetCount changes only when a claim entry matches the current player's uid. If the
        // player did not claim, it keeps whatever text it held before.
        for(int i = 0; i < _sendedChestData.allClaimedInfo.Count; i++)
        {
            if (_sendedChestData.allClaimedInfo[i].uid == PlayerData.inst.uid)
            {
                _LabelGetCount.text = _sendedChestData.allClaimedInfo[i].gold.ToString();
            }
            ChestReceiveDetailItem item = CreateChestReceiveDetailItem();
            // isLuckiest was set during Decode, and only for chests whose status is "done".
            item.SetData(_sendedChestData.allClaimedInfo[i].uid, _sendedChestData.allClaimedInfo[i].userName, 
                _sendedChestData.allClaimedInfo[i].gold, _sendedChestData.allClaimedInfo[i].isLuckiest);
        }

        // Repositioning the table before resetting the scroll view lets the scroll view work from
        // the new rows.
        _TableContainer.Reposition();
        _ScrollView.ResetPosition();
    }


    private ChestReceiveDetailItem CreateChestReceiveDetailItem()
    {
        GameObject goForTank = GameObject.Instantiate(_ChestReceiveDetailItemTemplate.gameObject) as GameObject;
        goForTank.transform.SetParent(_TableContainer.transform);
        goForTank.transform.localScale = Vector3.one;
        goForTank.transform.localPosition = Vector3.zero;
        goForTank.SetActive(true);
        ChestReceiveDetailItem chestReceiveDetailItem = goForTank.GetComponent<ChestReceiveDetailItem>();
        _AllChestReceiveDetailItem.Add(chestReceiveDetailItem);
        return chestReceiveDetailItem;
    }

    private void DestoryAllChestReceiveDetailItem()
    {
        for (int i = 0; i< _AllChestReceiveDetailItem.Count; i++)
        {
            GameObject.Destroy(_AllChestReceiveDetailItem[i].gameObject);
        }
        _AllChestReceiveDetailItem.Clear();
    }

    #region Button Event
    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }


    #endregion

}
