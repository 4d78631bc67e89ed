/*
 * Lets the player spend mana elixir items to raise the power of the alliance's current power-up
 * skill. A progress bar picks how many elixirs to use. The count is capped by the elixirs owned
 * and by how many are needed to reach the skill's MaxDonation. Each change of the bar or of the
 * skill's magic data redraws current and target power. Using requires alliance membership longer
 * than a configured cooldown; the popup then sends a consume-item request and closes on success.
 * It also closes when there is no current power-up skill.
 */
using System;
using DB;
using UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpPopup : Popup
{
    [SerializeField]
    protected UILabel m_labelPower;
    [SerializeField]
    protected UISlider m_sliderPowerCurrent;
    [SerializeField]
    protected UISlider m_sliderPowerTarget;


    [SerializeField]
    protected StandardProgressBar m_progressBar;
    [SerializeField]
    protected Icon m_itemIcon;

    [SerializeField]
    protected UIButton m_buttonPowerUp;

    /// <summary>
    /// Cached item config, filled on the first read of ElixirItemInfo.
    /// </summary>
    protected ItemStaticInfo _ElixirItemInfo;
    
    protected DB.AllianceMagicData CurrentPowerUpMagicData
    {
        get
        {
            return DBManager.inst.DB_AllianceMagic.GetCurrentPowerUpSkill();
        }
    }

    protected int CurrentSelectCount
    {
        get
        {
            return m_progressBar.CurrentCount;
        }
    }

    protected int ElixirCount
    {
        get
        {
            var item = DBManager.inst.DB_Item.Get(ElixirItemInfo.internalId);
            if (item != null)
            {
                return item.quantity;
            }
            return 0;
        }
    }    

    /// <summary>
    /// Counts the elixirs needed to reach MaxPower, rounded up, then limits the count by elixirs
    /// owned. For example, with max 1000, current 250 and 100 per elixir, 750/100 truncates to 7.
    /// Since 7*100+250 = 950 &lt; 1000, the count becomes 8, and owning 5 gives 5.
    /// </summary>
    protected int MaxSelectCount
    {
        get
        {
            var count = (int)((MaxPower - CurrentPower) / PowerAddedPerElixir);
            if (count * PowerAddedPerElixir + CurrentPower < MaxPower)
            {
                count++;
            }
            return Mathf.Min(ElixirCount, count);
        }
    }

    protected int MaxPower
    {
        get
        {
            if (CurrentPowerUpMagicData != null)
            {
                var magic = ConfigManager.inst.DB_TempleSkill.GetById(CurrentPowerUpMagicData.ConfigId);
                if (magic != null)
                {
                    return magic.MaxDonation;
                }
            }
            return 0;
        }
    }

    protected int CurrentPower
    {
        get
        {
            if (CurrentPowerUpMagicData != null)
            {
                return CurrentPowerUpMagicData.Donation;
            }
            return 0;
        }
    }

    /// <summary>
    /// Power after using the selected elixirs, truncated to int. For example, 250 + 3*100 = 550.
    /// </summary>
    protected int TargetPower
    {
        get
        {
            return (int) (CurrentPower + CurrentSelectCount * PowerAddedPerElixir);
        }
    }

    /// <summary>
    /// Power added per elixir is the Value of the elixir item config.
    /// </summary>
    protected float PowerAddedPerElixir
    {
        get
        {
            return ElixirItemInfo.Value;
        }
    }

    /// <summary>
    /// Hours a player must have been an alliance member before donating, or 0 when the config key
    /// is missing.
    /// </summary>
    protected double CdInHours
    {
        get
        {
            var config = ConfigManager.inst.DB_GameConfig.GetData("alliance_temple_mana_donation_join_cd");
            if (config != null)
            {
                return config.Value;
            }
            return 0;
        }
    }
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // The selection is reset on every show, and UpdateUI below sets the bar's range.
        m_progressBar.CurrentCount = 0;
        m_progressBar.onValueChanged += OnSelectCountChanged;
        DBManager.inst.DB_AllianceMagic.onDataChanged += OnMagicDataChanged;
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        DBManager.inst.DB_AllianceMagic.onDataChanged -= OnMagicDataChanged;
    }

    protected void OnMagicDataChanged(DB.AllianceMagicData magicData)
    {
        // Losing the current power-up skill closes the popup. Changes to other magic records are
        // ignored.
        var powerUpData = CurrentPowerUpMagicData;
        if (powerUpData == null)
        {
            OnCloseButtonClicked();
            return;
        }
        if (powerUpData.MagicId == magicData.MagicId)
        {
            UpdateUI();
        }
    }
    public ItemStaticInfo ElixirItemInfo
    {
        get
        {
            if (_ElixirItemInfo == null)
            {
                _ElixirItemInfo = ConfigManager.inst.DB_Items.GetItem("item_alliance_temple_mana");
            }
            return _ElixirItemInfo;
        }
    }

    protected void UpdateUI()
    {
        // The label shows target/max with current power as a percentage, for example
        // 550/1000(25.00%) when current power is 250.
        m_labelPower.text = string.Format("{0}/{1}({2:0.00%})", TargetPower, MaxPower, (float)CurrentPower / MaxPower);
        m_sliderPowerCurrent.value = (float)CurrentPower / MaxPower;
        m_sliderPowerTarget.value = (float)TargetPower / MaxPower;

        var paras = new Dictionary<string, string>();
        paras.Add("0", PowerAddedPerElixir.ToString());
        paras.Add("1", CdInHours.ToString());
        var desc = I2.Loc.ScriptLocalization.GetWithPara("alliance_altar_spell_power_up_desc", paras, true);

        m_itemIcon.SetData(ElixirItemInfo.ImagePath, new string[] { ElixirItemInfo.LocName, desc, ElixirCount.ToString() });
        // The bar is re-initialised with MaxSelectCount as its maximum and its count clamped to
        // that. A selection that no longer fits shrinks when owned elixirs drop or power rises.
        m_progressBar.Init(Math.Min(CurrentSelectCount, MaxSelectCount), MaxSelectCount);
        // Nothing can be used until at least one elixir is selected.
        m_buttonPowerUp.isEnabled = CurrentSelectCount > 0;
    }

    protected void OnSelectCountChanged(int count)
    {
        UpdateUI();
    }

    public void OnUseButtonClicked()
    {
        if (CurrentPowerUpMagicData == null)
        {
            return;
        }
        if (PlayerData.inst.allianceData == null)
        {
            return;
        }
        var joinMemberData = PlayerData.inst.allianceData.members.Get(PlayerData.inst.uid);
        if (joinMemberData == null)
        {
            return;
        }
        // Membership age is the number of seconds since joinTime, compared with CdInHours
        // converted to seconds.
        var currentTime = NetServerTime.inst.ServerTimestamp;
        var duration = currentTime - (int) joinMemberData.joinTime;
        var cd = (int) (CdInHours*60*60);
        if (duration <= cd)
        {
            var strParas = new Dictionary<string, string>();
            // The remaining wait is shown in whole minutes plus one. For example, with a 24 h
            // cooldown and 90 s left, 90/60 + 1 = 2.
            strParas.Add("0", ((cd - duration)/60 + 1).ToString());
            var toast = I2.Loc.ScriptLocalization.GetWithPara("toast_wait_time_remaining", strParas, true);
            UIManager.inst.toast.Show(toast, null, 4, true);
            return;
        }
        if (CurrentSelectCount > 0)
        {
            var hash = new Hashtable();
            hash.Add("uid", PlayerData.inst.uid);
            hash.Add("item_id", ElixirItemInfo.internalId);
            hash.Add("city_id", PlayerData.inst.cityId);
            hash.Add("amount", this.CurrentSelectCount);
            hash.Add("magic_id", CurrentPowerUpMagicData.MagicId);
            // The request names the target magic, the elixir item and the amount, and the reply
            // goes to OnPowerUpCallback.
            MessageHub.inst.GetPortByAction("Item:useConsumableItem").SendRequest(hash, OnPowerUpCallback, true);
        }
    }

    /// <summary>
    /// Closes only on success; after a failed request the popup stays open with its selection.
    /// </summary>
    protected void OnPowerUpCallback(bool result, object data)
    {
        if (result)
        {
            OnCloseButtonClicked();
        }
    }

    protected void OnUseCallback(bool result, object data)
    {
        if (result)
        {

        }
    }
    public void OnCloseButtonClicked()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
}
