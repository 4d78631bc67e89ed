/*
 * One row in a list of chests sent to the alliance, either alliance activity chests or personal
 * chests. SetData reads the vault main config and the record's status and claim list. From these
 * it sets the labels, the icon, and whether the row can be opened or only viewed. OnClicked either
 * sends a claim request, decodes the reply into the same record and opens the popup for the chest
 * type, or just opens that popup. The expiry countdown refreshes through OnSecondTick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class SendedChestItem : MonoBehaviour
{
    [SerializeField]
    UILabel _LabelChestType;

    [SerializeField]
    UILabel _LabelReceivedInfo;

    [SerializeField]
    UITexture _TextureChestIcon;

    [SerializeField]
    UILabel _LabelChestState;

    [SerializeField]
    UILabel _LabelLeftValiableTime;

    [SerializeField]
    UILabel _LabelSenderName;

    [SerializeField]
    UIButton _buttonOpen;
    [SerializeField]
    UIButton _buttonView;


    AllianceTreasuryVaultData _sendedChestData;
    /// <summary>
    /// True only when the local player has not claimed and the status is "none". This decides
    /// between claiming and viewing in OnClicked.
    /// </summary>
    bool _canReceive = false;

    public void SetData(AllianceTreasuryVaultData sendedChestData)
    {
        _sendedChestData = sendedChestData;
        // Reset on every SetData, so a row re-filled after a claim drops back to view mode.
        _canReceive = false;
        AllianceTreasuryVaultMainInfo vaultMainInfo = ConfigManager.inst.DB_AllianceTreasuryVaultMain.GetData(sendedChestData.configId);
        if (vaultMainInfo == null)
        {
            D.error(string.Format("can not find AllianceTreasuryVaultMainInfo with internal id : {0}", sendedChestData.configId));
            // Returning early leaves the labels and buttons as they were, with _canReceive false.
            return;
        }
        _LabelChestType.text = vaultMainInfo.LocalChestName;

        // A positive Num shows claimed against total, for example "2" of "5". Otherwise only the
        // claimed count is shown.
        if (vaultMainInfo.Num > 0)
        {
            _LabelReceivedInfo.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_collected_num", new Dictionary<string, string> { { "0", sendedChestData.totalClaimed.ToString() }, { "1", vaultMainInfo.Num.ToString() } });
        }
        else
        {
            _LabelReceivedInfo.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_people_collected_num", new Dictionary<string, string> { { "0", sendedChestData.totalClaimed.ToString() } });
        }

        // Made visible here and hidden again only in the unopened case. A status other than "done"
        // or "none" on an unclaimed chest keeps the label's previous text.
        _LabelChestState.gameObject.SetActive(true);
        // The player's own claim is checked first, so a finished chest they opened reads as
        // opened.
        if (sendedChestData.HaveClaimed(PlayerData.inst.uid))
        {
            _LabelChestState.text = I2.Loc.ScriptLocalization.Get("alliance_giftbox_status_opened");
        }
        else if (sendedChestData.status == "done")
        {
            _LabelChestState.text = I2.Loc.ScriptLocalization.Get("alliance_giftbox_status_finished");
        }
        else if (sendedChestData.status == "none")
        {
            _LabelChestState.text = I2.Loc.ScriptLocalization.Get("alliance_giftbox_status_unopened");
            _LabelChestState.gameObject.SetActive(false);
            _canReceive = true;
        }
        if (_canReceive)
        {
            _buttonOpen.gameObject.SetActive(true);
            _buttonView.gameObject.SetActive(false);
        }
        else
        {
            _buttonOpen.gameObject.SetActive(false);
            _buttonView.gameObject.SetActive(true);
        }
        // Chooses one of four textures by the record's type string and by whether the local player
        // has claimed.
        if (_sendedChestData.type == "alliance")
        {
            if (sendedChestData.HaveClaimed(PlayerData.inst.uid))
                BuilderFactory.Instance.HandyBuild(_TextureChestIcon, "Texture/Alliance/alliance_activity_chest_open", null);
            else
                BuilderFactory.Instance.HandyBuild(_TextureChestIcon, "Texture/Alliance/alliance_activity_chest", null);
        }
        else
        {
            if (sendedChestData.HaveClaimed(PlayerData.inst.uid))
                BuilderFactory.Instance.HandyBuild(_TextureChestIcon, "Texture/Alliance/alliance_personal_chest_open", null);
            else
                BuilderFactory.Instance.HandyBuild(_TextureChestIcon, "Texture/Alliance/alliance_personal_chest", null);
        }

        UpdateLeftExpireTime();

        // Uses the config's chest type, not the record's type string, to hide the sender for
        // alliance chests.
        if (vaultMainInfo.Type == AllianceTreasuryVaultMainInfo.ChestType.Alliance)
        {
            _LabelSenderName.gameObject.SetActive(false);
        }
        else
        {
            _LabelSenderName.gameObject.SetActive(true);
            string senderName = sendedChestData.senderName;
            // Resolves the name the same way as PersonalChestPopup: the local player's own name,
            // then senderName, then the localized anonymous text.
            if (sendedChestData.senderUid == PlayerData.inst.uid)
            {
                senderName = PlayerData.inst.userData.userName;
            }
            else if (string.IsNullOrEmpty(sendedChestData.senderName))
            {
                senderName = I2.Loc.ScriptLocalization.Get("id_anonymous");
            }
            _LabelSenderName.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_from_sender_name", new Dictionary<string, string> { { "0", senderName } });
        }

    }

    protected void UpdateLeftExpireTime()
    {
        // The countdown is expireTime minus the current server timestamp, passed to
        // Utils.FormatTime without clamping.
        _LabelLeftValiableTime.text = I2.Loc.ScriptLocalization.GetWithPara("alliance_giftbox_expires_in_num",
            new Dictionary<string, string> { { "0", Utils.FormatTime(_sendedChestData.expireTime - NetServerTime.inst.ServerTimestamp, false, false) } }
        );
    }

    public void OnSecondTick(int delta)
    {
        // Refreshes only while the component is enabled and after SetData has given it a record.
        if (enabled && _sendedChestData != null)
            UpdateLeftExpireTime();
    }

    public void OnClicked()
    {
        if (_canReceive)
        {
            // Alliance chests also need Utils.CanOpenAllianceChest. If that fails, a toast shows
            // for 4 seconds and no request is sent.
            if (
                _sendedChestData.type == "alliance"
                && !Utils.CanOpenAllianceChest())
            {
                UIManager.inst.toast.Show(I2.Loc.ScriptLocalization.Get("exception_2200060"), null, 4.0f);
                return;
            }


            Hashtable postData = new Hashtable();
            postData.Add("uid", PlayerData.inst.uid);
            postData.Add("alliance_id", PlayerData.inst.allianceId);
            postData.Add("id", _sendedChestData.id);
            RequestManager.inst.SendRequest("TreasuryVault:claimTreasury", postData, (result, data) =>
            {
                if (result == true)
                {
                    Hashtable ht = data as Hashtable;
                    if (ht != null && ht.ContainsKey("treasure_chest_info"))
                    {
                        ht = ht["treasure_chest_info"] as Hashtable;
                        if (ht != null)
                        {
                            // Decodes into the same record object, so this row and the popup share
                            // the updated claim data.
                            _sendedChestData.Decode(ht);
                        }
                    }
                    // Unity's destroyed-object check: if the row was destroyed before the reply,
                    // SetData is skipped, but the sound and popup still go ahead.
                    if (this)
                        SetData(_sendedChestData);
                    AudioManager.Instance.StopAndPlaySound("sfx_city_vault_withdraw");
                    if (_sendedChestData.type == "alliance")
                    {
                        // A successful claim opens the popup for the chest's type with firstTime
                        // true, which shows the opening effect.
                        UIManager.inst.OpenPopup("AllianceChest/AllianceChestPopup", new AllianceChestPopup.Parameter() { sendedChestData = _sendedChestData, firstTime = true });
                    }
                    else
                    {
                        UIManager.inst.OpenPopup("AllianceChest/PersonalChestPopup", new PersonalChestPopup.Parameter() { sendedChestData = _sendedChestData, firstTime = true });
                    }


                }
            }, true);
        }
        else
        {
            // When the row cannot be claimed, the popup opens with the stored record and no
            // request is sent.
            if (_sendedChestData.type == "alliance")
            {
                UIManager.inst.OpenPopup("AllianceChest/AllianceChestPopup", new AllianceChestPopup.Parameter() { sendedChestData = _sendedChestData, firstTime = false });
            }
            else
            {
                UIManager.inst.OpenPopup("AllianceChest/PersonalChestPopup", new PersonalChestPopup.Parameter() { sendedChestData = _sendedChestData, firstTime = false });
            }
        }
    }
}
