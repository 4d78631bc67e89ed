/*
 * Draws one row of the vault dialog for a single slot config entry. SetData stores the entry,
 * subscribes to the per-second tick and draws. ClearData unsubscribes and resets the row so its
 * pooled object can be reused. UpdateUI fills labels from config, then enables at most one state
 * node based on the player's TreasuryData and the slot's VaultLockInfo entry. Pressing the row
 * opens either an unlock confirmation or the deposit/withdraw popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;
using I2.Loc;

public class VaultSlotItemRenderer : MonoBehaviour {

    public UILabel dayDepositTime;
    public UILabel interestCount;
    public UITexture dayDepositTexture;

    public UIProgressBar depositingProgressSlider;
    public UILabel depositingProgressValue;
    public UILabel dayDepositValue;

    public GameObject depositingEffect;

    public GameObject tapToUnlockRootNode;
    public GameObject tapToDepositRootNode;
    public GameObject depositingRootNode;
    public GameObject cantDepositRootNode;
    public GameObject withdrawRootNode;

    private TreasuryInfo treasuryInfo;    

    /// <summary>
    /// True after the first draw following SetData, so the duration texture is built only once per
    /// SetData.
    /// </summary>
    private bool initialized = false;

    public void SetData(TreasuryInfo treasuryInfo)
    {
        this.treasuryInfo = treasuryInfo;

        // Each SetData adds a handler, so ClearData must run before the object is given new data;
        // VaultDlg does this when clearing.
        AddEventHandler();

        this.UpdateUI();

        this.initialized = true;
    }

    private void UpdateUI()
    {
        if(this.treasuryInfo == null)
        {
            return;
        }

        // All state nodes and the effect are hidden first; the checks below turn on at most one
        // node.
        NGUITools.SetActive(this.depositingEffect, false);

        NGUITools.SetActive(this.tapToUnlockRootNode, false);
        NGUITools.SetActive(this.tapToDepositRootNode, false);
        NGUITools.SetActive(this.depositingRootNode, false);
        NGUITools.SetActive(this.cantDepositRootNode, false);
        NGUITools.SetActive(this.withdrawRootNode, false);

        Dictionary<string, string> _params = new Dictionary<string, string>();
        _params.Add("1", this.treasuryInfo.duration.ToString());

        TreasuryData treasuryData = DBManager.inst.DB_Treasury.GetTreasuryData();

        // A duration above 1 uses the plural key, so 7 gives the plural text and 1 the singular.
        if (treasuryInfo.duration > 1)
        {
            this.dayDepositTime.text = ScriptLocalization.GetWithPara("vault_deposit_duration_plural", _params);

        }
        else
        {
            this.dayDepositTime.text = ScriptLocalization.GetWithPara("vault_deposit_duration", _params);
        }

        this.interestCount.text = (this.treasuryInfo.interests * 100) + "%";
        this.dayDepositValue.text = this.treasuryInfo.duration.ToString();
        if (!this.initialized)
        {
            BuilderFactory.Instance.HandyBuild(this.dayDepositTexture, "Texture/Vault/icon_vault_duration", null, true, false, string.Empty);
        }

        // Labels and texture are set even without data, but every state node stays hidden.
        if (treasuryData == null)
        {
            return;
        }

        if (treasuryData.SlotId != 0)   // already deposited
        {
            if (treasuryData.SlotId == this.treasuryInfo.internalId)    // this deposit
            {
                // progress
                int total = treasuryData.EndTime - treasuryData.StartTime;
                int valueLeft = treasuryData.EndTime - NetServerTime.inst.ServerTimestamp;
                int valueRight = NetServerTime.inst.ServerTimestamp - treasuryData.StartTime;
                if (total > 0 && valueLeft > 0) // going
                {
                    this.depositingProgressSlider.value = (float)(valueRight) / (float)(total);
                    this.depositingProgressValue.text = Utils.FormatTime(valueLeft, true, false);

                    NGUITools.SetActive(this.depositingEffect, true);
                    
                    NGUITools.SetActive(this.depositingRootNode, true);
                }
                else    // finished
                {
                    NGUITools.SetActive(this.withdrawRootNode, true);
                }
            }
            else    // other deposit
            {
                // While another slot is depositing, a false entry shows the can't-deposit node. A
                // true entry shows the unlock node only when unlockType is 1, and otherwise no
                // node at all.
                if (!treasuryData.VaultLockInfo[this.treasuryInfo.internalId])
                {
                    NGUITools.SetActive(this.cantDepositRootNode, true);
                }
                else if (this.treasuryInfo.unlockType == 1)
                {
                    NGUITools.SetActive(this.tapToUnlockRootNode, true);
                }
            }
        }
        else    // haven't deposited
        {
            // With no deposit anywhere, a false entry shows tap-to-deposit and a true entry shows
            // tap-to-unlock.
            if (!treasuryData.VaultLockInfo[this.treasuryInfo.internalId])
            {
                NGUITools.SetActive(this.tapToDepositRootNode, true);
            }
            else
            {
                NGUITools.SetActive(this.tapToUnlockRootNode, true);
            }
            
        }
    }
      

    public void OnVaultSlotPressed()
    {
        TreasuryData treasuryData = DBManager.inst.DB_Treasury.GetTreasuryData();
        if (treasuryData == null || this.treasuryInfo == null)
        {
            return;
        }

        // A true entry opens the unlock confirmation for this slot id; a false entry opens the
        // deposit/withdraw popup.
        if (treasuryData.VaultLockInfo[this.treasuryInfo.internalId])
        {
            VaultConfirmationPopup.Parameter param = new VaultConfirmationPopup.Parameter();
            param.slotId = this.treasuryInfo.internalId;
            param.confirmType = VaultConfirmationPopup.ConfirmType.TO_UNLOCK;                
            UIManager.inst.OpenPopup("Vault/VaultConfirmationPopup", param);
        }
        else
        {
            VaultDepositWithdrawPopup.Parameter param = new VaultDepositWithdrawPopup.Parameter();
            param.slotId = this.treasuryInfo.internalId;
            
            UIManager.inst.OpenPopup("Vault/VaultDepositWithdrawPopup", param);
        }       
    }

    public void ClearData()
    {
        RemoveEventHandler();
        StopCoroutine(VaultFunHelper.Instance.BreathingEffect(this.depositingProgressSlider));

        // Reset so the next SetData builds the texture again.
        this.initialized = false;
    }
    
    #region Event handler
    private void OnSecondEventHandler(int time)
    {
        this.UpdateUI();
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecondEventHandler;
    }

    private void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecondEventHandler;
        }
    }
    #endregion
}
