/*
 * Sets up and launches one trial battle with the player's dragon and a fixed troop list. OnOpen
 * asks for capacity info. The reply fills the unit-to-amount table and the totals, then shows the
 * dragon slot and one locked slider per configured unit. Marching sends a combat request. Its
 * reply checks the status, reports a win through the opener's callback, stores the result and
 * plays the attack show. When that show ends, ShowResult opens the war report once and discards
 * the stored result.
 */
using System;
using UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DB;

public class MerlinTrialsMarchAllocDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public int battleId;
        public Action<int> onBattleFinishCallback;
    }

    public GameObject _mask;
    public GameObject _dragonCheckImage;
    public UILabel _dragonDescription;
    public GameObject _noDragonGo;
    public GameObject _dragonGo;
    public UITexture _dragonIcon;
    public UILabel _dragonLevel;
    public IconGroup _skillGroup;

    public UITable _troopTable;
    public MerlinTrialsTroopSlider _troopTemplate;
    public UILabel _troopAmount;
    public UILabel _troopPower;

    /// <summary>
    /// The sum of the unit amounts and the power value from the capacity reply. Each keeps its
    /// previous value when the reply lacks its key.
    /// </summary>
    private long _totalCapacity;
    private long _totalPower;
    /// <summary>
    /// Maps unit id to amount. It is filled from the capacity reply and read by UpdateTroops and by
    /// the attack show.
    /// </summary>
    private readonly Hashtable _troops = new Hashtable();

    private int _battleId;
    private Action<int> onBattleFinishCallback;
    /// <summary>
    /// The combat reply, kept from OnBattleResult until the attack show ends and ShowWarReport uses
    /// it up.
    /// </summary>
    private Hashtable _battleResult;

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        Parameter tmpParam = orgParam as Parameter;
        if (tmpParam == null)
        {
            return;
        }

        _battleId = tmpParam.battleId;
        onBattleFinishCallback = tmpParam.onBattleFinishCallback;
        _troopTemplate.gameObject.SetActive(false);
        _troops.Clear();

        MerlinTrialsHelper.inst.RequestCapacityInfo(_battleId, OnReqeustCapacityCallback);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        _skillGroup.Clear();
    }

    public override void OnCloseButtonPress()
    {
        this.OnBackButtonPress();
    }

    public void OnMarchClick()
    {
        // Each press sends a new combat request, and its reply is handled by OnBattleResult.
        MerlinTrialsHelper.inst.RequestCombat(_battleId, OnBattleResult);
    }

    private void OnBattleResult(object orgData)
    {
        Hashtable hashData = orgData as Hashtable;
        if (hashData == null)
        {
            return;
        }
        if(hashData.ContainsKey("status"))
        {
            int status;
            // An unparsable status reads as 0 and lets the reply through. Any positive status
            // means the trial is not open, and handling stops here.
            int.TryParse(hashData["status"].ToString(), out status);
            if (status > 0)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_trial_not_open"));
                return;
            }
        }

        if(hashData.ContainsKey("winOrLost"))
        {
            bool winBattle = (bool)hashData["winOrLost"];
            if (winBattle)
            {
                // A win advances the stored progress and then calls the opener's callback with
                // this battle id.
                MerlinTrialsHelper.inst.UpdateLastNumber(_battleId);
                if (onBattleFinishCallback != null)
                {
                    onBattleFinishCallback(_battleId);
                }
            }
        }

        // A reply without winOrLost is still stored and shown; ShowWarReport then treats it as a
        // loss.
        _battleResult = hashData;
        ShowAnimation();
    }

    void ShowAnimation()
    {
        // Leaves this dialog before the attack show popup opens.
        UIManager.inst.BackToPreDlg(null, null);

        DragonData dragonData = PlayerData.inst.dragonData;
        int dragonLevel = 0;
        DragonData.Tendency tendency = DragonData.Tendency.normal;
        MerlinTrialsMainInfo mainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);
        MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(mainInfo.trialId);
        // The show uses level 0 and normal tendency unless the group allows a dragon and the
        // player owns one.
        if (groupInfo.useDragon > 0 && dragonData != null)
        {
            dragonLevel = dragonData.Level;
            tendency = dragonData.tendency;
        }

        AttackShowPara para = new AttackShowPara()
        {
            dragon = new DB.DragonInfo()
            {
                level = dragonLevel,
                tendency = tendency
            },
            targetAllianceCode = -1,
            targetLevel = mainInfo.cityLevel,
            targetName = mainInfo.LocName,
            troops = this._troops
        };

        // Removing before adding keeps exactly one ShowResult subscription, however many times the
        // player marches.
        AttackShowManager.Instance.onAttackShowTerminate -= ShowResult;
        AttackShowManager.Instance.onAttackShowTerminate += ShowResult;

        UIManager.inst.OpenPopup("Report/AnniversaryAttackShowPopup", new AnniversaryAttackShowPopup.Parameter() { para = para});
    }

    void ShowResult()
    {
        ShowWarReport();
    }

    void ShowWarReport()
    {
        if (_battleResult != null)
        {
            bool winBattle = false;
            if (_battleResult.ContainsKey("winOrLost"))
            {
                bool.TryParse(_battleResult["winOrLost"].ToString(), out winBattle);
            }
            if (_battleResult.ContainsKey("detail"))
            {
                // No second report is opened while one is already shown.
                if (!UIManager.inst.IsPopupExist("MerlinTrials/MerlinTrialsWarReportPopup"))
                {
                    UIManager.inst.OpenPopup("MerlinTrials/MerlinTrialsWarReportPopup", new MerlinTrialsWarReportPopup.Parameter() { winWar = winBattle, battleId = _battleId, openAfterBattle = true, mailData = _battleResult["detail"] as Hashtable });
                }
            }
            // The handler stays subscribed, so clearing the stored reply makes later attack-show
            // endings do nothing here.
            _battleResult = null;
        }
    }

    private void OnReqeustCapacityCallback(object orgData)
    {
        Hashtable hashData = orgData as Hashtable;
        if (hashData == null)
        {
            return;
        }
        if (hashData.ContainsKey("troops"))
        {
            Hashtable troops = hashData["troops"] as Hashtable;
            _totalCapacity = 0;
            IDictionaryEnumerator troopEnum = troops.GetEnumerator();
            while (troopEnum.MoveNext())
            {
                int unitId, unitAmount;
                // Keys and values must be strings holding integers; any other entry is skipped and
                // not counted. For example, {"101":"500","102":"300"} gives a total of 800.
                if (int.TryParse(troopEnum.Key as string, out unitId) && int.TryParse(troopEnum.Value as string, out unitAmount))
                {
                    Unit_StatisticsInfo unitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(unitId);
                    // OnOpen empties the table, so each unit id of the reply is added once.
                    this._troops.Add(unitInfo.ID, unitAmount);
                    _totalCapacity += unitAmount;
                }
            }
        }
        if (hashData.ContainsKey("fight"))
        {
            // A fight value that is not numeric, or that is not a string, sets the power to 0.
            long.TryParse(hashData["fight"] as string, out _totalPower);
        }
        UpdateUI();
    }

    private void UpdateUI()
    {
        // The totals are shown even when the configs below are missing.
        _troopAmount.text = _totalCapacity.ToString();
        _troopPower.text = _totalPower.ToString();

        MerlinTrialsMainInfo config = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);
        if (config == null)
        {
            return;
        }

        MerlinTrialsGroupInfo groupConfig = ConfigManager.inst.DB_MerlinTrialsGroup.Get(config.trialId);
        if (groupConfig == null)
        {
            return;
        }

        UpdateDragon(groupConfig.useDragon > 0);
        UpdateTroops(config.playerUnitId);
    }

    private void UpdateDragon(bool canUseDragon)
    {
        // The mask covers the dragon slot when the group forbids a dragon; what the slot shows
        // still depends on whether the player owns one.
        _mask.SetActive(!canUseDragon);
        _dragonCheckImage.SetActive(canUseDragon);

        DragonData dragonData = PlayerData.inst.dragonData;
        _dragonGo.SetActive(dragonData != null);
        _noDragonGo.SetActive(dragonData == null);

        if(canUseDragon)
        {
            _dragonDescription.text = Utils.XLAT("march_dragon_power_name");
        }
        else
        {
            _dragonDescription.text = Utils.XLAT("trial_challenge_no_dragon_today");
        }

        int tendency = 0;
        // Without a dragon, the icon uses tendency 0 and level 1, and the skill lookup uses the
        // player's uid.
        int level = 1;
        long dragonUid = PlayerData.inst.uid;
        if(dragonData != null)
        {
            tendency = (int)dragonData.tendency;
            level = dragonData.Level;
            dragonUid = dragonData.Uid;
        }

        //Update dragon icon
        string path = DragonUtils.GetDragonIconPath(tendency, level);
        BuilderFactory.Instance.HandyBuild(_dragonIcon, path, null, true);
        _dragonLevel.text = level.ToString();

        //Update dragon skills
        String type = "attack";
        var data = DragonUtils.GetSkillIconData(type, dragonUid, false);
        _skillGroup.CreateIcon(data);
    }

    private void UpdateTroops(int playerUnitId)
    {
        MerlinTrialsPlayerUnitInfo playerUnitInfo = ConfigManager.inst.DB_MerlinTrialsPlayerUnit.Get(playerUnitId);
        if (playerUnitInfo == null)
        {
            return;
        }
        List<UnitGroup.UnitRecord> unitList = playerUnitInfo.units.GetUnitList();
        // The table is cleared and rebuilt on each update, with one slider per unit in the
        // config's list.
        UIUtils.ClearTable(_troopTable);

        for (int i = 0, size = unitList.Count; i < size; i++)
        {
            GameObject itemObj = NGUITools.AddChild(_troopTable.gameObject, _troopTemplate.gameObject);
            itemObj.SetActive(true);
            MerlinTrialsTroopSlider troopItem = itemObj.GetComponent<MerlinTrialsTroopSlider>();
            Unit_StatisticsInfo troopUnitInfo = ConfigManager.inst.DB_Unit_Statistics.GetData(unitList[i].internalId);
            // A unit listed in the config without an amount from the server is shown with 0.
            int amount = this._troops.ContainsKey(troopUnitInfo.ID) ? (int)this._troops[troopUnitInfo.ID] : 0;
            UpdateTroopItem(troopItem, troopUnitInfo, amount);
        }
        _troopTable.Reposition();
    }

    private void UpdateTroopItem(MerlinTrialsTroopSlider troopItem, Unit_StatisticsInfo unitInfo, int amount)
    {
        // Each slider is disabled and its count equals its maximum, so the amounts shown are fixed
        // and cannot be chosen.
        troopItem.isEnable = false;
        troopItem.troopMaxCount = amount;
        troopItem.troopCount = amount;
        troopItem.troopInfo = unitInfo;
    }
}
