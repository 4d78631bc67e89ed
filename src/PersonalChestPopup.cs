/*
 * Shows the details of one chest sent to the alliance. OnShow takes the decoded record from its
 * Parameter and runs UpdateUI, which reads the personal config for the claim condition and the
 * vault main config for gold and recipient totals. It then resolves the sender's portrait and name
 * and rebuilds the list of claim rows. The opening effect shows only when the caller marks the
 * popup as firstTime.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class PersonalChestPopup : Popup
{
    /// <summary>
    /// sendedChestData is the decoded record to display. firstTime turns on the opening effect.
    /// </summary>
    public class Parameter : PopupParameter
    {
        public AllianceTreasuryVaultData sendedChestData;
        public bool firstTime;
    }

    [SerializeField]
    UITexture _TextureSenderIcon;

    [SerializeField]
    UILabel _LabelSenderName;

    [SerializeField]
    UILabel _LabelGetCondition;

    [SerializeField]
    UILabel _LabelGetCount;

    [SerializeField]
    UILabel _LabelProgress;

    [SerializeField]
    UILabel _LabelLeftCount;

    [SerializeField]
    UIScrollView _ScrollView;

    [SerializeField]
    UITable _TableContainer;

    [SerializeField]
    ChestReceiveDetailItem _ChestReceiveDetailItemTemplate;

    [SerializeField]
    GameObject _RootClaimed;

    [SerializeField]
    GameObject _RootHavntClaimed;

    [SerializeField]
    GameObject _rootOpenEffect;

    AllianceTreasuryVaultData _sendedChestData;

    protected List<ChestReceiveDetailItem> _AllChestReceiveDetailItem = new List<ChestReceiveDetailItem>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Callers pass a Parameter with sendedChestData set, and it is read straight away.
        Parameter param = orgParam as Parameter;
        _sendedChestData = param.sendedChestData;
        _ChestReceiveDetailItemTemplate.gameObject.SetActive(false);
        UpdateUI();
        // Set after UpdateUI, so the effect shows even if UpdateUI returned early.
        _rootOpenEffect.SetActive(param.firstTime);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    void UpdateUI()
    {
        // The condition text comes from the personal chest config. If that config is missing, the
        // label keeps its old text.
        AlliancePersonalChestInfo personalChestInfo = ConfigManager.inst.DB_AlliancePersonalChest.GetData(_sendedChestData.personalConfigId);
        if (personalChestInfo != null)
        {
            _LabelGetCondition.text = personalChestInfo.LocalDescription;
        }

        AllianceTreasuryVaultMainInfo vaultMainInfo = ConfigManager.inst.DB_AllianceTreasuryVaultMain.GetData(_sendedChestData.configId);
        // Without the vault main config, the sender, progress, gold and claim list are all left
        // unrefreshed.
        if (vaultMainInfo == null)
            return;

        // Three cases: if the local player sent it, their own portrait and name are used. If a
        // senderName is present, the sender's portrait and name are used. Otherwise the anonymous
        // texture is shown and the name stays the localized anonymous text.
        string senderName = I2.Loc.ScriptLocalization.Get("id_anonymous");
        if (_sendedChestData.senderUid == PlayerData.inst.uid)
        {
            CustomIconLoader.Instance.requestCustomIcon(_TextureSenderIcon, PlayerData.inst.userData.PortraitIconPath, PlayerData.inst.userData.Icon, false);
            senderName = PlayerData.inst.userData.userName;
        }
        else if (!string.IsNullOrEmpty(_sendedChestData.senderName))
        {
            CustomIconLoader.Instance.requestCustomIcon(_TextureSenderIcon, DB.UserData.BuildPortraitPath(_sendedChestData.senderPortrait), _sendedChestData.senderIcon, false);
            senderName = _sendedChestData.senderName;
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(_TextureSenderIcon, "Texture/Hero/Portrait_Icon/player_anonymous", null, true, false, string.Empty);
        }

        // The claimed and unclaimed roots are exclusive, decided by whether the local uid has
        // claimed.
        bool opened = _sendedChestData.HaveClaimed(PlayerData.inst.uid);
        _RootClaimed.SetActive(opened);
        _RootHavntClaimed.SetActive(!opened);
        _LabelSenderName.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_sender_name", new Dictionary<string, string> { { "0", senderName } });
        // Shows claims so far against the config's recipient count. For example, 3 entries and a
        // Num of 10 fill parameters "3" and "10".
        _LabelProgress.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_collected_num", new Dictionary<string, string> { { "0", _sendedChestData.allClaimedInfo.Count.ToString() }, { "1", vaultMainInfo.Num.ToString() } });

        // Remaining gold is clamped at zero. For example, Gold 1000 minus 400 already sent gives
        // 600, while minus 1200 gives 0.
        int leftGold = vaultMainInfo.Gold - _sendedChestData.AlreadySendGold;
        if (leftGold <= 0)
            leftGold = 0;
            
        _LabelLeftCount.text = I2.Loc.ScriptLocalization.Get("alliance_giftbox_gold_balance") + leftGold;

        DestoryAllChestReceiveDetailItem();
        foreach (AllianceTreasuryVaultData.ClaimedInfo claimedInfo in _sendedChestData.allClaimedInfo)
        {
            // _LabelGetCount is set only when the local player appears among the claimers.
            // Otherwise it keeps its earlier text.
            if (claimedInfo.uid == PlayerData.inst.uid)
            {
                _LabelGetCount.text = claimedInfo.gold.ToString();
            }
            string userName = claimedInfo.userName;
            if (claimedInfo.uid == PlayerData.inst.uid)
            {
                userName = PlayerData.inst.userData.userName;
            }
            else if (_sendedChestData.senderUid == claimedInfo.uid
                && string.IsNullOrEmpty(_sendedChestData.senderName))
            {
                userName = I2.Loc.ScriptLocalization.Get("id_anonymous");
            }
            ChestReceiveDetailItem chestReceiveDetailItem = CreateChestReceiveDetailItem();
            chestReceiveDetailItem.SetData(claimedInfo.uid, userName, claimedInfo.gold, claimedInfo.isLuckiest);
        }

        // Lays out the new rows and scrolls back to the top after each rebuild.
        _TableContainer.Reposition();
        _ScrollView.ResetPosition();
    }

    ChestReceiveDetailItem CreateChestReceiveDetailItem()
    {
        GameObject go = GameObject.Instantiate(_ChestReceiveDetailItemTemplate.gameObject);
        go.transform.SetParent(_TableContainer.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.SetActive(true);
        ChestReceiveDetailItem item = go.GetComponent<ChestReceiveDetailItem>();
        _AllChestReceiveDetailItem.Add(item);
        return item;
    }

    /// <summary>
    /// Destroys every row made by CreateChestReceiveDetailItem and empties the list, so each
    /// UpdateUI starts from no rows.
    /// </summary>
    void DestoryAllChestReceiveDetailItem()
    {
        foreach(ChestReceiveDetailItem item in _AllChestReceiveDetailItem)
        {
            GameObject.Destroy(item.gameObject);
        }
        _AllChestReceiveDetailItem.Clear();
    }

    public void OnButtonCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }
    
}
