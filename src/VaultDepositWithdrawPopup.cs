/*
 * Shows one vault slot either as a gold deposit picker or as the player's running deposit with a
 * withdraw option. OnShow reads the slot's config row and sets the pickable range from the slot
 * limits and the player's gold. It then subscribes to a per-second tick, user data updates and
 * treasury data updates, and draws through UpdateUI; OnHide unsubscribes. UpdateUI chooses one
 * node layout from the player's single TreasuryData record, then refreshes the header and amount
 * fields. The picked amount lives in pickedGoldAmount and is kept in step with the slider, the
 * plus/minus tween proxy and the typed input.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class VaultDepositWithdrawPopup : Popup {

    public class Parameter : Popup.PopupParameter
    {
        /// <summary>
        /// Config id of the slot, passed to DB_Treasury.Get and compared with TreasuryData.SlotId.
        /// </summary>
        public int slotId;
    }

    public GameObject progressRootNode;
    public GameObject depositRootNode;
    public GameObject cantDepositRootNode;
    public GameObject withdrawRootNode;
    public GameObject oneButtonRootNode;
    public GameObject twoButtonRootNode;

    public UILabel titleText;
    public UILabel durationText;
    public UILabel interestText;

    public UILabel depositMinDesc;
    public UILabel depositMaxDesc;
    public UILabel depositMinAmount;
    public UILabel depositMaxAmount;

    public UIProgressBar progressSlider;
    public UILabel progressValue;

    public UIProgressBar depositProgressSlider;
    public UILabel depositValueText;

    public UILabel withdrawButtonText;
    public UIButton depositButton;

    public UIInput depositGoldAmount;
    public UILabel depositGoldAmountText;

    private int slotId = 0;
    /// <summary>
    /// Upper end of the pickable range: the smaller of the slot's maxGoldCount and the player's
    /// current gold.
    /// </summary>
    private int maxGoldAmount = 0;
    private int minGoldAmount = 0;
    /// <summary>
    /// Amount that SaveGold sends; written by the slider handlers, the typed input and the limit
    /// recalculations.
    /// </summary>
    private int pickedGoldAmount = 0;
    private TreasuryInfo treasuryInfo = null;
    
    /// <summary>
    /// Tween helper that moves the deposit slider while a plus or minus button is held; its MaxSize
    /// is kept equal to the width of the range.
    /// </summary>
    private ProgressBarTweenProxy proxy = new ProgressBarTweenProxy();
    /// <summary>
    /// False while a plus/minus tween is running, so the typed-input handler does not write the
    /// slider value during the tween.
    /// </summary>
    private bool autoFix = true;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // When the parameter is not of this type, the slotId from the previous show is kept.
        Parameter data = orgParam as Parameter;
        if(data != null)
        {
            this.slotId = data.slotId;
        }

        // Without a config row this returns before subscribing, so UpdateUI never runs for this
        // show.
        this.treasuryInfo = ConfigManager.inst.DB_Treasury.Get(this.slotId);
        if(this.treasuryInfo == null)
        {
            return;
        }

        // Example: maxGoldCount 5000 and 3000 gold give a max of 3000; with 8000 gold the max is
        // 5000.
        this.maxGoldAmount = (int)Mathf.Min((float)treasuryInfo.maxGoldCount, (float)(PlayerData.inst.userData.currency.gold));
        this.minGoldAmount = (int)this.treasuryInfo.minGoldCount;

        this.proxy.MaxSize = this.maxGoldAmount - this.minGoldAmount;
        this.depositProgressSlider.value = 0;
        // The initial pick is the slot minimum, or all of the player's gold when they have less.
        // With min 1000 and 400 gold, the pick is 400.
        this.pickedGoldAmount = (int)Mathf.Min((float)this.treasuryInfo.minGoldCount, (float)(PlayerData.inst.userData.currency.gold));

        // Handlers are attached before the first draw so tick and data updates keep the popup
        // current from here on.
        AddEventHandler();

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        RemoveEventHandler();
        StopCoroutine(VaultFunHelper.Instance.BreathingEffect(progressSlider));
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    public void OnWithdrawBtnPressed()
    {
        TreasuryData treasuryData = DBManager.inst.DB_Treasury.GetTreasuryData();
        if(treasuryData == null)
        {
            return;
        }

        // already deposited and can interrupt
        if(treasuryData.SlotId != 0 && treasuryData.SlotId == this.slotId)
        {
            // Example: EndTime 2000 and server time 1900 leave 100 seconds, so an early withdrawal
            // needs confirmation. Otherwise gold is drawn directly with the collect effect.
            int intervalTime = treasuryData.EndTime - NetServerTime.inst.ServerTimestamp;           
            if(intervalTime > 0)    // can interrupt   
            {
                VaultConfirmationPopup.Parameter data = new VaultConfirmationPopup.Parameter();
                data.confirmType = VaultConfirmationPopup.ConfirmType.TO_WITHDRAW_WITHOUT_INTEREST;
                UIManager.inst.OpenPopup("Vault/VaultConfirmationPopup", data);
            }
            else    // expired
            {
                VaultFunHelper.Instance.DrawGold();
            }
        }
    }

    public void OnEarnBtnPressed()
    {
        // Opens the store and closes this popup; several handlers below use this when the player's
        // gold is under the slot minimum.
        Utils.ShowIAPStore();
        OnCloseBtnPressed();
    }

    public void OnDepositBtnPressed()
    {
        if(this.treasuryInfo == null)
        {
            return;
        }

        // Gold below minGoldCount opens the earn confirmation instead of sending a deposit.
        if(!this.isCurrencyEnough())
        {
            VaultConfirmationPopup.Parameter data = new VaultConfirmationPopup.Parameter();
            data.confirmType = VaultConfirmationPopup.ConfirmType.TO_EARN;
            UIManager.inst.OpenPopup("Vault/VaultConfirmationPopup", data);
        }
        else
        {
            // Sends pickedGoldAmount as it stands.
            VaultFunHelper.Instance.SaveGold(slotId, pickedGoldAmount);
        }
    }

    /// <summary>
    /// Show default state
    /// </summary>
    private void ShowDefaultContent()
    {
        if(this.treasuryInfo == null)
        {
            return;
        }

        this.maxGoldAmount = (int)Mathf.Min((float)treasuryInfo.maxGoldCount, (float)(PlayerData.inst.userData.currency.gold));
        this.minGoldAmount = (int)this.treasuryInfo.minGoldCount;

        this.proxy.MaxSize = this.maxGoldAmount - this.minGoldAmount;
        // Recomputes the range after the player's data changes. Unlike OnShow, it leaves the
        // deposit slider value as it is.
        this.pickedGoldAmount = (int)Mathf.Min((float)minGoldAmount, (float)(PlayerData.inst.userData.currency.gold));

        UpdateUI();
    }

    /// <summary>
    /// Clear display status
    /// </summary>
    private void ClearStatus()
    {
        // Every layout node is hidden first so UpdateUI turns on only the nodes for the current
        // state.
        NGUITools.SetActive(this.progressRootNode, false);
        NGUITools.SetActive(this.depositRootNode, false);
        NGUITools.SetActive(this.cantDepositRootNode, false);
        NGUITools.SetActive(this.withdrawRootNode, false);        
        NGUITools.SetActive(this.oneButtonRootNode, false);
        NGUITools.SetActive(this.twoButtonRootNode, false);
    }

    /// <summary>
    /// Update whole ui
    /// </summary>
    private void UpdateUI()
    {
        ClearStatus();

        TreasuryData treasuryData = DBManager.inst.DB_Treasury.GetTreasuryData();
        // This check runs after ClearStatus, so with no data the popup shows none of the layouts.
        if(treasuryData == null || this.treasuryInfo == null)
        {
            return;
        }

        // deposited
        if(treasuryData.SlotId != 0)
        {
            // this slot
            if (treasuryData.SlotId == this.slotId)
            {
                // progress
                int total = treasuryData.EndTime - treasuryData.StartTime;
                int valueLeft = treasuryData.EndTime - NetServerTime.inst.ServerTimestamp;
                int valueRight = NetServerTime.inst.ServerTimestamp - treasuryData.StartTime;
                // When no time is left, or the span is not positive, the finished layout with the
                // normal withdraw label is shown.
                if (total > 0 && valueLeft > 0) // going
                {
                    this.progressSlider.value = (float)(valueRight) / (float)(total);
                    this.progressValue.text = Utils.FormatTime(valueLeft, true, false);
                    this.withdrawButtonText.text = Utils.XLAT("vault_withdraw_early_button");
                    NGUITools.SetActive(this.progressRootNode, true);
                }
                else    // finished
                {
                    this.withdrawButtonText.text = Utils.XLAT("vault_withdraw_button");
                    NGUITools.SetActive(this.withdrawRootNode, true);
                }

                depositMinDesc.text = Utils.XLAT("vault_current_investment_amount");
                depositMaxDesc.text = Utils.XLAT("vault_expected_withdrawal_amount");
                this.SetNumericText(depositMinAmount, "id_num_gold", treasuryData.GoldCount.ToString());
                // Expected payout is principal times one plus the interest fraction, rounded: 1000
                // gold at 0.1 shows 1100.
                this.SetNumericText(depositMaxAmount, "id_num_gold", Mathf.RoundToInt((treasuryData.GoldCount) * (1 + treasuryInfo.interests)).ToString());

                NGUITools.SetActive(this.oneButtonRootNode, true);
            }
            else    // others
            {
                // Another slot holds the deposit, so the limits are shown but depositing is
                // disabled.
                depositMinDesc.text = Utils.XLAT("vault_deposit_min");
                depositMaxDesc.text = Utils.XLAT("vault_deposit_max");
                this.SetNumericText(depositMinAmount, "id_num_gold", this.treasuryInfo.minGoldCount.ToString());
                this.SetNumericText(depositMaxAmount, "id_num_gold", this.treasuryInfo.maxGoldCount.ToString());

                depositButton.isEnabled = false;
                NGUITools.SetActive(this.cantDepositRootNode, true);
                NGUITools.SetActive(this.twoButtonRootNode, true);
            }
        }
        else    // haven't deposited
        {            
            depositMinDesc.text = Utils.XLAT("vault_deposit_min");
            depositMaxDesc.text = Utils.XLAT("vault_deposit_max");
            this.SetNumericText(depositMinAmount, "id_num_gold", this.treasuryInfo.minGoldCount.ToString());
            this.SetNumericText(depositMaxAmount, "id_num_gold", this.treasuryInfo.maxGoldCount.ToString());

            // Disabled only when the player has no gold and is below the minimum. With some gold
            // but under the minimum, the button stays enabled and pressing it opens the earn
            // confirmation.
            if(!this.isCurrencyEnough() && PlayerData.inst.userData.currency.gold == 0)
            {
                depositButton.isEnabled = false;
            }
            else
            {
                depositButton.isEnabled = true;
            }

            NGUITools.SetActive(this.depositRootNode, true); 
            NGUITools.SetActive(this.twoButtonRootNode, true);
        }     
        

        // The header and the picker fields are refreshed for every layout that reaches this point.
        UpdatePanelContent();

        UpdateSliderContent();
    }

    /// <summary>
    /// set numeric text
    /// </summary>
    /// <param name="label"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    private void SetNumericText(UILabel label, string key, string value)
    {
        // The localized text takes a parameter named "1", filled with the value formatted with
        // thousands separators.
        Dictionary<string, string> _params = new Dictionary<string, string>();
        _params.Add("1", Utils.FormatThousands(value));     
        label.text = ScriptLocalization.GetWithPara(key, _params);
    }

    /// <summary>
    /// Update top panel content
    /// </summary>
    private void UpdatePanelContent()
    {
        Dictionary<string, string> _params = new Dictionary<string, string>();
        _params.Add("1", this.treasuryInfo.duration.ToString());

        // A duration of 7 uses the plural keys; a duration of 1 or less uses the singular ones.
        if (treasuryInfo.duration > 1)
        {
            this.titleText.text = ScriptLocalization.GetWithPara("vault_deposit_duration_plural", _params);
            this.durationText.text = ScriptLocalization.GetWithPara("id_num_days", _params);
        }
        else
        {
            this.titleText.text = ScriptLocalization.GetWithPara("vault_deposit_duration", _params);
            this.durationText.text = ScriptLocalization.GetWithPara("id_num_day", _params);
        }

        // interests holds a fraction and is shown multiplied by 100 with a percent sign.
        this.interestText.text = (this.treasuryInfo.interests * 100) + "%";
    }
    
    #region 
    /// <summary>
    /// Runs every tick and redraws the whole popup so the countdown and the progress bar advance.
    /// </summary>
    private void OnSecondEventHandler(int time)
    {
        UpdateUI();
    }

    private void OnTreasuryDataUpdated(TreasuryData treasuryData)
    {
        UpdateUI();
    }

    /// <summary>
    /// Events for other users are ignored. For the current player the gold may have changed, so the
    /// range and the pick are recomputed.
    /// </summary>
    private void OnUserDataUpdate(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            ShowDefaultContent();
        }
    }

    private void OnSliderDragFinish()
    {
        // Below the minimum a drag sends the player to the store and closes the popup.
        if (!this.isCurrencyEnough())
        {
            OnEarnBtnPressed();
            return;
        }

        // Maps slider 0..1 onto min..max: with min 1000, max 3000 and value 0.25, the pick is
        // 1500.
        int newValue = Mathf.RoundToInt(((this.maxGoldAmount - this.minGoldAmount)) * this.depositProgressSlider.value + this.minGoldAmount);
        if (newValue != this.pickedGoldAmount)
        {
            this.pickedGoldAmount = newValue;
            this.pickedGoldAmount = Mathf.Clamp(this.pickedGoldAmount, this.minGoldAmount, this.maxGoldAmount);
            UpdateSliderContent();
        }
    }
    #endregion

    #region Event handler
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
        DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;

        this.depositProgressSlider.onDragFinished += OnSliderDragFinish;

        DBManager.inst.DB_Treasury.onDataUpdate += OnTreasuryDataUpdated;
    }

    private void RemoveEventHandler()
    {
        // Checked first so the unsubscribe is skipped when the oscillator is not available.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }
        DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;

        this.depositProgressSlider.onDragFinished -= OnSliderDragFinish;

        DBManager.inst.DB_Treasury.onDataUpdate -= OnTreasuryDataUpdated;
    }
    #endregion

    #region Slider related method
    /// <summary>
    /// Update progress slider's position
    /// </summary>
    private void UpdateSliderContent()
    {
        this.depositGoldAmount.value = this.pickedGoldAmount.ToString();
        this.depositGoldAmountText.text = this.pickedGoldAmount.ToString();

        // The slider is usable only when gold is strictly above the minimum. At or below it, the
        // slider is reset to 0 and disabled.
        if(PlayerData.inst.userData.currency.gold > this.treasuryInfo.minGoldCount)
        {
            this.depositProgressSlider.enabled = true;
        }
        else
        {
            this.depositProgressSlider.value = 0;
            this.depositProgressSlider.enabled = false;
        }
    }

    /// <summary>
    /// Whether player has enough gold to deposit
    /// </summary>
    /// <returns></returns>
    private bool isCurrencyEnough()
    {
        // True when gold is at least minGoldCount; 1000 gold against a minimum of 1000 counts as
        // enough.
        if (PlayerData.inst.userData.currency.gold < treasuryInfo.minGoldCount)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Unlike the drag-finish handler, this also moves the slider back to the clamped pick. With a
    /// range of 2000, a value of 0.2503 gives 1500.6, which rounds to 1501, so the slider is set to
    /// 0.2505.
    /// </summary>
    public void OnSliderValueChanged()
    {
        int newValue = Mathf.RoundToInt(((this.maxGoldAmount - this.minGoldAmount)) * this.depositProgressSlider.value + this.minGoldAmount);
        if (newValue != this.pickedGoldAmount)
        {
            this.pickedGoldAmount = newValue;
            this.pickedGoldAmount = Mathf.Clamp(this.pickedGoldAmount, this.minGoldAmount, this.maxGoldAmount);
            this.depositProgressSlider.value = (float)(this.pickedGoldAmount - this.minGoldAmount) / (float)(this.maxGoldAmount - this.minGoldAmount);
            UpdateSliderContent();
        }
    }

    public void OnSliderSubtractBtnDown()
    {
        if (!this.isCurrencyEnough())
        {
            this.OnEarnBtnPressed();           
        }
        else
        {
            // The minus button does nothing when the pick already equals the slot's configured
            // minimum.
            if (treasuryInfo != null && this.pickedGoldAmount == this.treasuryInfo.minGoldCount)
            {
                // do nothing
            }
            else
            {
                this.autoFix = false;

                proxy.Slider = this.depositProgressSlider;
                // The minus button plays the proxy with a first argument of -1, the plus button
                // with 1.
                proxy.Play(-1, -1);
            }
        }
    }

    public void OnSliderSubtractBtnUp()
    {       
        // Stops and refreshes only when a tween was started, which is when autoFix was cleared.
        if (this.isCurrencyEnough() && !this.autoFix)
        {
            this.autoFix = true;

            proxy.Stop();
            UpdateSliderContent();
        }   
    }

    public void OnSliderPlusBtnDown()
    {
        // Plus works only when gold is strictly above the minimum. Below the minimum it opens the
        // store; at exactly the minimum it does nothing.
        if(PlayerData.inst.userData.currency.gold > this.treasuryInfo.minGoldCount)
        {
            this.autoFix = false;

            proxy.Slider = this.depositProgressSlider;
            proxy.Play(1, -1);
        }
        else
        {
            if (!this.isCurrencyEnough())
            {
                this.OnEarnBtnPressed();
            }
        }
    }

    public void OnSliderPlusBtnUp()
    {
        if(PlayerData.inst.userData.currency.gold > this.treasuryInfo.minGoldCount)
        {
            this.autoFix = true;

            proxy.Stop();
            UpdateSliderContent();
        }     
    }

    public void OnProgressSelectBtnPressed()
    {
        // Tapping the picker area while under the minimum sends the player to the store.
        if(!this.isCurrencyEnough())
        {
            this.OnEarnBtnPressed();
        }            
    }

    public void OnDepositGoldAmountInputChange()
    {
        // While the input has focus and gold is under the minimum, the popup goes to the store and
        // drops focus before any parsing.
        if(this.depositGoldAmount.isSelected && !this.isCurrencyEnough())
        {
            this.OnEarnBtnPressed();
            this.depositGoldAmount.isSelected = false;
            return;
        }

        int newValue = 0;

        try
        {
            // Text that is not a number becomes 0, and a number too large for int becomes
            // Int32.MaxValue. Example: "99999999999" with max 3000 ends as 3000.
            newValue = Convert.ToInt32(this.depositGoldAmount.value);
        }
        catch (FormatException)
        {
            newValue = 0;
        }
        catch (OverflowException)
        {
            newValue = Int32.MaxValue;
        }
        finally
        {
            // The lower bound here is 0, so typing 500 with min 1000 and max 3000 keeps a pick of
            // 500.
            this.pickedGoldAmount = Mathf.Clamp(newValue, 0, this.maxGoldAmount);
            // The slider is moved only when no plus/minus tween is driving it.
            if(autoFix)
            {
                this.depositProgressSlider.value = (float)(this.pickedGoldAmount - this.minGoldAmount) / (float)(this.maxGoldAmount - this.minGoldAmount);
            }            
            UpdateSliderContent();
        }
    }
    #endregion
}
