/*
 * Donates the boss energy item to the alliance portal, with a cooldown that can be cleared for
 * gold. OnShow stores the label colours and subscribes to portal data changes and the per-second
 * tick. It then asks the server for the cooldown and fills the reward and progress labels. A
 * donate press checks the item count first, then either offers a gold clear of the cooldown or
 * sends the donate request. Cooldown state lives in canDonate and currentCdTime: server replies
 * set both from "cool_down", and the tick sets canDonate back to true once the time runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DB;
using UI;

public class AllianceBossDonatePopup : Popup
{
    public UILabel coolDownTime;
    public UILabel coolDownDesc;
    public UILabel energyCount;
    public UILabel allianceFund;
    public UILabel allianceHonor;
    public UILabel donateEnergyCount;
    public UILabel progTextLabel;
    public UIProgressBar progressBar;

    /// <summary>
    /// Called only after a cooldown clear succeeds; it may be null.
    /// </summary>
    public System.Action OnRefreshHandler; 

    /// <summary>
    /// Stays true while the gold popup is open, so repeated presses don't open a second one;
    /// OnPopupCloseHandler and ConfirmCallback reset it.
    /// </summary>
    bool displayClearCD;
    /// <summary>
    /// The server timestamp at which the cooldown ends; the time left is this minus
    /// ServerTimestamp.
    /// </summary>
    int currentCdTime;
    Color timeTextColor;
    Color energyCountTextColor;
    /// <summary>
    /// Starts true, so until the cooldown reply arrives a press takes the donate path.
    /// </summary>
    bool canDonate = true;

	public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The original colours are kept so that labels turned red can be restored later.
        if (coolDownTime != null)
        {
            timeTextColor = coolDownTime.color;
            energyCountTextColor = donateEnergyCount.color;
        }

        AddEventHandler();
        
        UpdateDonateCooldownStatus();
        // Refreshes the cooldown text at once instead of waiting for the first tick.
        OnCooldownTextUpdate(0);
        ShowDonatePanelDetails();
        UpdateCurrentPanelDetail();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        RemoveEventHandler();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnDonateBtnPressed()
    {
        ItemStaticInfo donationItem = ConfigManager.inst.DB_Items.GetItem("item_alliance_boss_energy");
        if (donationItem != null)
        {
            ConsumableItemData localDonationItem = DBManager.inst.DB_Item.Get(donationItem.internalId);
            // A missing item record and a quantity below 1 are treated the same. The count turns
            // red, a confirmation box names the item and nothing is sent. If the item config
            // itself is missing, this check is skipped.
            if ((localDonationItem != null &&  localDonationItem.quantity < 1) || localDonationItem == null)
            {
                donateEnergyCount.color = Color.red;
                string title = I2.Loc.ScriptLocalization.Get("alliance_portal_uppercase_name");
                string description = I2.Loc.ScriptLocalization.Get("alliance_portal_items_not_enough_description");
                description = string.Format(description, donationItem.LocName); string okbuttonText = I2.Loc.ScriptLocalization.Get("id_okay");
                UIManager.inst.ShowConfirmationBox(title, description, okbuttonText);
                return;
            }
            else
            {
                donateEnergyCount.color = energyCountTextColor;
            }
        }

        // While donating is blocked, a press offers to clear the cooldown for gold instead of
        // donating.
        if (!canDonate)
        {
            if (!displayClearCD)
            {
                displayClearCD = true;

                int price = 0;
                // The seconds-per-gold price falls back to 1 when the config entry is missing.
                var unitPrice = 1;
                var priceConfig = ConfigManager.inst.DB_GameConfig.GetData("alliance_donate_cd_second_per_gold");
                if (priceConfig != null)
                {
                    unitPrice = priceConfig.ValueInt;
                }

                // left is the remaining seconds, e.g. an end time of 1000 and a server time of 940
                // give 60. It is shown in the gold popup and passed with unitPrice to
                // CalculateCost.
                var left = currentCdTime - NetServerTime.inst.ServerTimestamp;
                price = ItemBag.CalculateCost(left, unitPrice);
                var goldConsumePopup = new GoldConsumePopup.Parameter();
                goldConsumePopup.confirmButtonClickEvent = ConfirmCallback;
                // If the player lacks gold, that path closes this popup.
                goldConsumePopup.confirmButtonGoldNotEnoughClickEvent = OnCloseBtnPressed;
                goldConsumePopup.lefttime = left;
                goldConsumePopup.goldNum = price;
                goldConsumePopup.closeButtonCallbackEvent = OnPopupCloseHandler;
                goldConsumePopup.unitprice = unitPrice;

                Dictionary<string, string> para = new Dictionary<string, string>();
                para.Add("num", price.ToString());
                goldConsumePopup.description = I2.Loc.ScriptLocalization.GetWithPara("confirm_gold_spend_cooldown_instant_desc", para);

                UIManager.inst.OpenPopup("GoldConsumePopup", goldConsumePopup);
            }
        }
        else
        {
            // When not on cooldown, energy already at or above the maximum opens the boss list and
            // closes the popup. Otherwise a donate request is sent with the uid and portal id.
            // With no portal data nothing happens.
            var allianceBossLocalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
            var gameBossMaximumValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max").ValueInt;
            if (allianceBossLocalData != null)
            {
                if (allianceBossLocalData.CurrentEnergy >= gameBossMaximumValue)
                {
                    UIManager.inst.OpenDlg("Alliance/AllianceBossTrialListDlg",
                        null,
                        true,
                        true,
                        true);
                    UIManager.inst.ClosePopup(ID);
                    return;
                }
                Hashtable param = new Hashtable();
                param.Add("uid", PlayerData.inst.uid);
                param.Add("building_id", allianceBossLocalData.PortalId);
                RequestManager.inst.SendRequest("alliance:donateAllianceBoss", param, DonateCallback);
            }
        }
    }

    /// <summary>
    /// Asks the server for this player's cooldown in the portal's kingdom. "cd" becomes
    /// currentCdTime, and canDonate is true only when the can_donation timestamp is already past,
    /// e.g. 900 against a server time of 1000.
    /// </summary>
    void UpdateDonateCooldownStatus()
    {
        var localPortalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        if (localPortalData == null)
        {
            return;
        }
        Hashtable param = new Hashtable();
        param.Add("uid", PlayerData.inst.uid);
        param.Add("kingdom_id", localPortalData.WorldId);
        MessageHub.inst.GetPortByAction("alliance:loadBossCdTime").SendRequest(param, (bool ret, object data) => 
            {
                if (ret)
                {
                    Hashtable result = data as Hashtable;
                    int cd = 0;
                    int can_donation = 0;
                    if (result != null && result["cool_down"] != null)
                    {
                        DatabaseTools.UpdateData(result["cool_down"] as Hashtable, "cd", ref cd);
                        DatabaseTools.UpdateData(result["cool_down"] as Hashtable, "can_donation", ref can_donation);
                        canDonate = can_donation < NetServerTime.inst.ServerTimestamp;
                        currentCdTime = cd;
                    }
                    // The text refreshes after any successful reply, even one without "cool_down".
                    OnCooldownTextUpdate(0);
                }
            }, true);
    }

    /// <summary>
    /// Parses the cooldown the same way as UpdateDonateCooldownStatus, then checks whether the
    /// energy is now full. The progress labels refresh through OnPortalDataUpdate when the portal
    /// data change event fires.
    /// </summary>
    void DonateCallback(bool success, object result)
    {
        if (success)
        {
            Hashtable ht = null;
            ht = result as Hashtable;
            int cd = 0;
            int can_donation = 0;
            if (ht != null && ht["cool_down"] != null)
            {
                DatabaseTools.UpdateData(ht["cool_down"] as Hashtable, "cd", ref cd);
                DatabaseTools.UpdateData(ht["cool_down"] as Hashtable, "can_donation", ref can_donation);
                canDonate = can_donation < NetServerTime.inst.ServerTimestamp;
                currentCdTime = cd;
            }
            OnCooldownTextUpdate(0);

            UpdateCurrentPanelDetail();
        }
    }

    /// <summary>
    /// Opens the boss list and closes the popup only when the energy exactly equals the configured
    /// maximum.
    /// </summary>
    void UpdateCurrentPanelDetail()
    {
        var localPortalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        var gameBossMaximumValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max").ValueInt;
        if (localPortalData != null)
        {
            if (localPortalData.CurrentEnergy == gameBossMaximumValue)
            {
                UIManager.inst.OpenDlg("Alliance/AllianceBossTrialListDlg",
                        null,
                        true,
                        true,
                        true);
                UIManager.inst.ClosePopup(ID);
            }
        }
    }

    void OnPopupCloseHandler()
    {
        // The gold popup was closed without confirming, so a later press may open it again.
        displayClearCD = false;
    }
    /// <summary>
    /// Resets the flag and asks the server to clear the cooldown. On success it notifies
    /// OnRefreshHandler and reloads the cooldown from the server rather than assuming it is zero.
    /// </summary>
    void ConfirmCallback()
    {
        displayClearCD = false;
        Hashtable param = new Hashtable();
        param.Add("uid", PlayerData.inst.uid);
        RequestManager.inst.SendRequest("alliance:clearDonateBossCdTime", param, (bool arg1, object result) =>
            {
                if (arg1)
                {
                    if (OnRefreshHandler != null)
                    {
                        OnRefreshHandler();
                    }
                    UpdateDonateCooldownStatus();
                }
            });
    }

    /// <summary>
    /// Uses the portal data passed in by the change event when given, and otherwise reads it from
    /// the DB. energyCount shows the item config's Value, and the donate amount is always "1".
    /// </summary>
    void ShowDonatePanelDetails(AlliancePortalData alliancePortalData = null)
    {
        var gameBossMaximumValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max").ValueInt;
        var expectedFundValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_fund").ValueInt;
        var expectedHonorValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_honor").ValueInt;
        var itemdataConfig = ConfigManager.inst.DB_Items.GetItem("item_alliance_boss_energy");

        energyCount.text = Utils.FormatThousands(itemdataConfig != null ? itemdataConfig.Value.ToString() : "0");
        allianceFund.text = Utils.FormatThousands(expectedFundValue.ToString());
        allianceHonor.text = Utils.FormatThousands(expectedHonorValue.ToString());

        donateEnergyCount.text = "1";

        if (itemdataConfig != null)
        {
            ConsumableItemData localDonationItem = DBManager.inst.DB_Item.Get(itemdataConfig.internalId);
            if ((localDonationItem != null && localDonationItem.quantity < 1) || localDonationItem == null)
            {
                donateEnergyCount.color = Color.red;
            }
            else
            {
                donateEnergyCount.color = energyCountTextColor;
            }
        }

        var allianceBossLocalData = alliancePortalData != null ? alliancePortalData : DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        var currentDonateCount = allianceBossLocalData != null ? (int)allianceBossLocalData.CurrentEnergy : 0;

        progTextLabel.text = string.Format("{0}/{1}", Utils.FormatThousands(currentDonateCount.ToString()), Utils.FormatThousands(gameBossMaximumValue.ToString()));
        // e.g. 250 of 1000 energy gives a bar of 0.25 and the text "250/1000" with thousands
        // formatting.
        progressBar.value = (float)currentDonateCount / gameBossMaximumValue;
    }

    void OnCooldownTextUpdate(int time)
    {
        // Without both labels nothing updates, and canDonate is not reset here either.
        if (coolDownTime == null || coolDownDesc == null)
        {
            return;
        }

        var timeLeft = currentCdTime - NetServerTime.inst.ServerTimestamp;
        // With time left, the formatted countdown and its description show. At zero or below,
        // canDonate becomes true and both labels hide.
        if (timeLeft > 0)
        {
            coolDownTime.text = Utils.FormatTime(timeLeft, true);
            NGUITools.SetActive(coolDownTime.gameObject, true);
            NGUITools.SetActive(coolDownDesc.gameObject, true);
        }
        else
        {
            canDonate = true;
            NGUITools.SetActive(coolDownTime.gameObject, false);
            NGUITools.SetActive(coolDownDesc.gameObject, false);
        }
        // The countdown shows red while donating is still blocked.
        coolDownTime.color = canDonate ? timeTextColor : Color.red;
    }

    void OnPortalDataUpdate(AlliancePortalData apd)
    {
        ShowDonatePanelDetails(apd);
    }

    /// <summary>
    /// Matches RemoveEventHandler in OnHide, so each show adds exactly one subscription of each.
    /// </summary>
    void AddEventHandler()
    {
        DBManager.inst.DB_AlliancePortal.onDataChanged += OnPortalDataUpdate;
        Oscillator.Instance.secondEvent += OnCooldownTextUpdate;
    }

    void RemoveEventHandler()
    {
        DBManager.inst.DB_AlliancePortal.onDataChanged -= OnPortalDataUpdate;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnCooldownTextUpdate;
        }
    }
}
