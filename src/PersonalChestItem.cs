/*
 * Shows one treasure chest the player owns and lets them send it to the alliance or view it once
 * sent. SetData fills the labels from two config tables and keeps the record and the page's shared
 * anonymous toggle. Each button posts the record's ConfigId to the server. On success it decodes
 * the returned chest info into AllianceTreasuryVaultData and opens PersonalChestPopup, with
 * firstTime true only after a send.
 */
using UnityEngine;
using System.Collections;
using UI;

public class PersonalChestItem : MonoBehaviour
{
    [SerializeField]
    UILabel _LabelChestName;
    [SerializeField]
    UILabel _LabelTotalCount;
    [SerializeField]
    UILabel _LabelPeopleCount;

    [SerializeField]
    UILabel _sendLabel;
    [SerializeField]
    UILabel _viewLabel;

    [SerializeField]
    GameObject _rootSend;
    [SerializeField]
    GameObject _rootView;

    /// <summary>
    /// Kept as a reference, so the send request reads the toggle's value at click time, not its
    /// value when SetData ran.
    /// </summary>
    UIToggle _toggleAnonymous;

    /// <summary>
    /// Supplies ConfigId to both requests, so SetData must run before either button is clicked.
    /// </summary>
    DB.UserTreasureChestData _userTreasureChestData;

    public void SetData(DB.UserTreasureChestData userTreasureChestData, UIToggle toggleAnonymous)
    {
        _userTreasureChestData = userTreasureChestData;
        // Two lookups: ConfigId finds the personal chest config, whose chestId finds the vault
        // main config. If either is missing, the three labels keep their old text.
        AlliancePersonalChestInfo personalChestInfo = ConfigManager.inst.DB_AlliancePersonalChest.GetData(userTreasureChestData.ConfigId);
        if (personalChestInfo != null)
        {
            AllianceTreasuryVaultMainInfo vaultMainInfo = ConfigManager.inst.DB_AllianceTreasuryVaultMain.GetData(personalChestInfo.chestId);
            if (vaultMainInfo != null)
            {
                _LabelChestName.text = vaultMainInfo.LocalChestName;
                _LabelTotalCount.text = vaultMainInfo.Gold.ToString();
                _LabelPeopleCount.text = vaultMainInfo.Num.ToString();
            }
        }

        _toggleAnonymous = toggleAnonymous;
        // AlreadySend shows exactly one of the two roots: send before the chest is sent, view
        // after.
        _rootSend.SetActive(!userTreasureChestData.AlreadySend);
        _rootView.SetActive(userTreasureChestData.AlreadySend);
        _sendLabel.text = Utils.XLAT("alliance_giftbox_send_button");
        _viewLabel.text = Utils.XLAT("alliance_giftbox_view_button");

    }

    public void OnButtonSendClicked()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", _userTreasureChestData.ConfigId);
        // The server gets "1" when the toggle is on, meaning the sender stays hidden, and "0" when
        // it is off.
        postData.Add("info_hidden", _toggleAnonymous.value ? "1" : "0");

        // The popup opens only when the result is true and "treasure_chest_info" holds a
        // Hashtable. Otherwise nothing visible happens.
        RequestManager.inst.SendRequest("TreasuryVault:sendUserTreasury", postData, (result, data) =>
        {
            if (result == true)
            {
                Hashtable ht = data as Hashtable;
                if (ht != null && ht.ContainsKey("treasure_chest_info"))
                {
                    ht = ht["treasure_chest_info"] as Hashtable;
                    if (ht != null)
                    {
                        AllianceTreasuryVaultData vaultData = new AllianceTreasuryVaultData();
                        vaultData.Decode(ht);
            
                        // firstTime true makes the popup show its opening effect, and the withdraw
                        // sound plays with it.
                        UIManager.inst.OpenPopup("AllianceChest/PersonalChestPopup", new PersonalChestPopup.Parameter() { sendedChestData = vaultData , firstTime = true});
                        AudioManager.Instance.StopAndPlaySound("sfx_city_vault_withdraw");
                    }
                }
            }
        }, true);
    }

    public void OnButtonViewClicked()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("type", _userTreasureChestData.ConfigId);

        // Parses the reply the same way as a send, but opens the popup with firstTime false and
        // plays no sound.
        RequestManager.inst.SendRequest("TreasuryVault:getUserTreasureChestInfo", postData, (result, data) =>
        {
            if (result == true)
            {
                Hashtable ht = data as Hashtable;
                if (ht != null && ht.ContainsKey("treasure_chest_info"))
                {
                    ht = ht["treasure_chest_info"] as Hashtable;
                    if (ht != null)
                    {
                        AllianceTreasuryVaultData vaultData = new AllianceTreasuryVaultData();
                        vaultData.Decode(ht);
            
                        UIManager.inst.OpenPopup("AllianceChest/PersonalChestPopup", new PersonalChestPopup.Parameter() { sendedChestData = vaultData, firstTime = false });
                    }
                }
            }
        }, true);
    }
}
