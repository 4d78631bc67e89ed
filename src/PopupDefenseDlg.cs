/*
 * Shows one rally: the owner and target alliances and cities, a countdown until the rally starts,
 * and the reinforcement marches heading to the rally's target, with their total troops against the
 * target's embassy capacity. OnShow stores the rally id, fills the fixed labels through
 * SetupStaticInfo, asks the server for a fresh reinforce list and builds the march slots through
 * SetupDynamicInfo. After that, march and rally change events hooked in OnEnable run both setup
 * methods again, and OnSecond drives the countdown until the rally starts. Each of these paths
 * reads the rally from DB_Rally by id and closes the dialog when it is gone.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UI;
using UnityEngine;
using DB;

public class PopupDefenseDlg : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        /// <summary>
        /// Id of the rally to show; OnShow copies it into data.
        /// </summary>
        public long rallyId;
    }

    protected struct Data
    {
        public long rallyId;
    }

    [Serializable]
    protected class Panel
    {
        public UITexture ownerIcon;
        public UILabel ownerAllianceName;
        public UILabel ownerCityName;
        public UILabel ownerCityK;
        public UILabel ownerCityX;
        public UILabel ownerCityY;
        public UITexture targetIcon;
        public UILabel targetAllianceName;
        public UILabel targetCityName;
        public UILabel targetCityK;
        public UILabel targetCityX;
        public UILabel targetCityY;
        public UILabel reinforceTroopsCount;
        public UISlider rallyLeftTimeSlider;
        public UILabel rallyLeftTimeText;
        public UIButton BT_Reinforce;

        public UIScrollView scrolView;
        public UITable defenseSlotTable;
        public DefenseSlotBar orgDefenseSlot;
    }

    private int _rallyWaitStartTime;
    private int _rallyWaitEndTime;

    /// <summary>
    /// One bar per list position, created on demand and reused across refreshes; bars beyond the
    /// visible marches are hidden, not destroyed.
    /// </summary>
    [HideInInspector]
    public List<DefenseSlotBar> slots = new List<DefenseSlotBar>();

    /// <summary>
    /// True while OnSecond is subscribed to the oscillator's second event; it keeps the handler
    /// from being added twice and tells OnEnable and OnDisable whether to add it back or remove it.
    /// </summary>
    private bool secondFlag = false;

    private Data data;

    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Static, so every instance shares one table; OnShow overwrites both keys before each request.
    /// </summary>
    private static Hashtable reinforceParam = new Hashtable();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        PopupDefenseDlg.Parameter parameter = orgParam as PopupDefenseDlg.Parameter;

        // Without a Parameter nothing is filled or requested.
        if (parameter == null)
        {
            return;
        }
        data.rallyId = parameter.rallyId;

        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);

        // Also starts the second tick that drives the countdown.
        SetupStaticInfo();
        if (rallyData == null)
        {
            return;
        }
        //send protocol to fetch latest reinforce list
        reinforceParam["uid"] = PlayerData.inst.uid;
        // Read after the null check above; SetupStaticInfo closes the dialog on a missing
        // rally.
        reinforceParam["opp_uid"] = rallyData.targetUid;
        // The request is sent without a callback; SetupDynamicInfo below draws from whatever march
        // data is already stored.
        MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(reinforceParam);
        SetupDynamicInfo();
    }

    /// <summary>
    /// Fills the labels that don't change while the rally exists; an alliance or city missing from
    /// the local DB leaves its labels unchanged.
    /// </summary>
    public void SetupStaticInfo()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);

        if (rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }

        AllianceData allianceData = GameEngine.Instance.DBManager.DB_Alliance.Get(rallyData.ownerAllianceId);
        if (allianceData != null)
        {
            panel.ownerAllianceName.text = allianceData.allianceFullName;
        }

        CityData cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.ownerCityId);
        if (cityData != null)
        {
            panel.ownerCityName.text = cityData.cityName;
            panel.ownerCityK.text = cityData.cityLocation.K.ToString();
            panel.ownerCityX.text = cityData.cityLocation.X.ToString();
            panel.ownerCityY.text = cityData.cityLocation.Y.ToString();
        }

        allianceData = GameEngine.Instance.DBManager.DB_Alliance.Get(rallyData.targetAllianceId);
        if (allianceData != null)
        {
            panel.targetAllianceName.text = allianceData.allianceFullName;
        }
        
        cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.targetCityId);
        if (cityData != null)
        {
            panel.targetCityName.text = cityData.cityName;
            panel.targetCityK.text = cityData.cityLocation.K.ToString();
            panel.targetCityX.text = cityData.cityLocation.X.ToString();
            panel.targetCityY.text = cityData.cityLocation.Y.ToString();
        }
        // Subscribes only once; secondFlag stops the repeated calls from OnFreshMarch and
        // OnFreshRally from adding the handler again.
        if (!secondFlag)
        {
            Oscillator.Instance.secondEvent += OnSecond;
            secondFlag = true;
        }
    }

    /// <summary>
    /// Chooses which reinforce marches to list and whether the player may reinforce, then lays the
    /// marches out in slots and totals the troops already reinforcing.
    /// </summary>
    public void SetupDynamicInfo()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);

        if (rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }
        List<long> marchList = null;
        if (rallyData.targetUid == PlayerData.inst.uid)
        {
            // The player can't reinforce a rally aimed at themselves, so the button is turned off.
            panel.BT_Reinforce.isEnabled = false;
            //if target is player,only show march toward this rally
            marchList = DBManager.inst.DB_March.GetTargetListByType(MarchData.MarchType.reinforce);
        }
        else
        {
            bool can_Reinforce = true; //whether current player has reinforced his ally player
            //show march toward this rally,and also the march toward the same player although his/her rally if the marches are reinforcing 
            marchList = new List<long>();
            // The player's own reinforce marches to the same target block the button while
            // marching or reinforcing, but only the reinforcing ones are listed.
            List<long> ownerMarchList = DBManager.inst.DB_March.GetOwnerListByType(MarchData.MarchType.reinforce);
            for (int i = 0; i < ownerMarchList.Count; ++i)
            {
                MarchData march = DBManager.inst.DB_March.Get(ownerMarchList[i]);
                if (march != null && march.targetUid == rallyData.targetUid && (march.state == MarchData.MarchState.marching || march.state == MarchData.MarchState.reinforcing))
                {
                    can_Reinforce = false;
                    if (march.state == MarchData.MarchState.reinforcing)
                    {
                        marchList.Add(march.marchId);
                    }
                }
            }
            // Other players' reinforce marches to the target are listed in any state, and the
            // display loop below drops those that are neither marching nor reinforcing; one owned
            // by the player also blocks the button.
            for (int i = 0; i < DBManager.inst.DB_March.othersMarch.Count; ++i)
            {
                MarchData march = DBManager.inst.DB_March.Get(DBManager.inst.DB_March.othersMarch[i]);
                if (march != null && march.type == MarchData.MarchType.reinforce && march.targetUid == rallyData.targetUid)
                {
                    marchList.Add(march.marchId);
                    if(march.ownerUid == PlayerData.inst.uid)
                    {
                        can_Reinforce = false;
                    }
                }
            }
            panel.BT_Reinforce.isEnabled = can_Reinforce;
        }

        // Only a null list stops here; an empty list still hides every slot and shows a total of
        // 0.
        if(marchList == null)
        {
            return;
        }

        //create new defense slot if needed
        for (int i = slots.Count; i < marchList.Count; ++i)
        {
            // Adds bars only for list positions that have none, so after this loop slots.Count is
            // at least marchList.Count and slots[slotIndex] below stays in range.
            GameObject go = NGUITools.AddChild(panel.defenseSlotTable.gameObject, panel.orgDefenseSlot.gameObject);
            // Names start at "100", so up to i = 899 each name has three digits and their text
            // order matches the order of i.
            go.name = string.Format("{0}", 100 + i);
            go.SetActive(false);

            // Starting offset of 350 per row; the table lays them out again when repositionNow is
            // set at the end.
            go.transform.localPosition = new Vector3(0, -350 * i, 0);

            DefenseSlotBar defenseSlotBar = go.GetComponent<DefenseSlotBar>();

            defenseSlotBar.Setup(i + 1, data.rallyId);

            slots.Add(defenseSlotBar);
        }

        //show march,hide unused slot
        long totalReinforceCount = 0;
        // slotIndex packs the visible marches into the first bars, e.g. a list whose second march
        // is in any other state puts the first and third marches in slots 0 and 1 and hides the
        // rest.
        int slotIndex = 0;
        for (int i = 0; i < marchList.Count; ++i)
        {
            MarchData metadata = DBManager.inst.DB_March.Get(marchList[i]);
            if (metadata.state == MarchData.MarchState.marching || metadata.state == MarchData.MarchState.reinforcing)
            {
                slots[slotIndex].gameObject.SetActive(true);
                // The bar gets the march's list position i, not slotIndex, together with its march
                // id.
                slots[slotIndex].Setup(i,marchList[i]);
                ++slotIndex;

                if (metadata.state == MarchData.MarchState.reinforcing)
                {
                    // Only reinforcing marches add to the total; marching ones get a bar but add
                    // nothing.
                    totalReinforceCount += metadata.troopsInfo.totalCount;
                }
            }
        }
        for (int i = slotIndex; i < slots.Count; ++i)
        {
            slots[i].gameObject.SetActive(false);
        }
        // Returns the scroll view to its start after the bars change.
        panel.scrolView.ResetPosition();

        // The capacity is the embassy benefit of the rally target's city, shown as
        // "reinforcing/capacity", e.g. "1,200/5,000".
        CityData targetCity = GameEngine.Instance.DBManager.DB_City.Get(rallyData.targetCityId);
        if (targetCity != null)
        {
            // The capacity comes from the embassy config at the target city's embassy level;
            // Benefit_Value_1 is truncated to int for display.
            BuildingInfo embassy = ConfigManager.inst.DB_Building.GetData("embassy",targetCity.buildings.level_embassy);

            panel.reinforceTroopsCount.text = string.Format("{0}/{1}",Utils.ConvertNumberToNormalString(totalReinforceCount), Utils.ConvertNumberToNormalString((int)(embassy.Benefit_Value_1)));
        }

        // Asks the UITable to lay out the active bars again.
        panel.defenseSlotTable.repositionNow = true;
    }
    /// <summary>
    /// Updates the countdown on each tick and unsubscribes itself once the wait has ended.
    /// </summary>
    public void OnSecond(int serverTime)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);

        if (rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }
        if (rallyData.waitTimeDuration.endTime > serverTime)
        {
            // The remaining time is endTime minus serverTime, in the units FormatTime takes.
            panel.rallyLeftTimeText.text = Utils.FormatTime(rallyData.waitTimeDuration.endTime - serverTime, false, false);
      

            // When start and end times are equal the slider is left as it is.
            if (rallyData.waitTimeDuration.endTime != rallyData.waitTimeDuration.startTime)
            {
                // The slider shows the elapsed share: with 150 left and an oneOverTimeDuration of
                // 1/600 it is 1 - 0.25 = 0.75.
                panel.rallyLeftTimeSlider.value = 1.0f - Mathf.Clamp01((rallyData.waitTimeDuration.endTime - serverTime) * rallyData.waitTimeDuration.oneOverTimeDuration);
            }
            // Subscribes again if OnSecond was called directly while unsubscribed and the wait is
            // still running.
            if (!secondFlag)
            {
                Oscillator.Instance.secondEvent += OnSecond;
                secondFlag = true;
            }
        }
        else
        {
            // Once serverTime reaches endTime, the text and the full slider stay as set here
            // because no further ticks arrive.
            panel.rallyLeftTimeText.text = "Rally Started!";
            panel.rallyLeftTimeSlider.value = 1f;

            if(secondFlag)
            {
                if (Oscillator.IsAvailable)
                {
                    Oscillator.Instance.secondEvent -= OnSecond;
                }
                secondFlag = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds only for reinforce marches aimed at the rally's target player; other march changes
    /// are ignored.
    /// </summary>
    public void OnFreshMarch(long marchId)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
        if (marchData != null && rallyData != null)
        {
            if (marchData.type == MarchData.MarchType.reinforce &&
                marchData.targetUid == rallyData.targetUid)
            {
                SetupStaticInfo();
                SetupDynamicInfo();
            }                
        }
    }
    public void OnFreshRally(long rallyId)
    {
        // Rebuilds only when the changed rally is the one shown.
        if(rallyId == data.rallyId)
        {
            SetupStaticInfo();
            SetupDynamicInfo();
        }                
    }

    //listen events
    public void OnEnable()
    {
        // Hooked on enable and unhooked on disable, so a disabled dialog gets no change events.
        DBManager.inst.DB_March.onDataChanged += OnFreshMarch;
        DBManager.inst.DB_Rally.onRallyDataChanged += OnFreshRally;

        // Adds the tick back only if it was running when OnDisable removed it.
        if (secondFlag)
        {
            Oscillator.Instance.secondEvent += OnSecond;
        }        
    }

    public void OnDisable()
    {
        DBManager.inst.DB_March.onDataChanged -= OnFreshMarch;
        DBManager.inst.DB_Rally.onRallyDataChanged -= OnFreshRally;

        // secondFlag stays set so that OnEnable can add the handler back.
        if (secondFlag && Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    public void OnReinforceButtonClick()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);

        if(rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }

        CityData city = DBManager.inst.DB_City.Get(rallyData.targetCityId);

        if (city == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }
        // Reinforcements go to the rally target's city location; a missing rally or city closes
        // the dialog instead.
        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter() { marchType = MarchAllocDlg.MarchType.reinforce, location= city.cityLocation },
            true, true, true);
    }

    public void OnOwnerCityGotoButtonClick()
    {        
        // The dialog closes before any check, so a refused jump leaves only the toast.
        UIManager.inst.CloseDlg();

        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
        if (rallyData != null)
        {
            CityData city = DBManager.inst.DB_City.Get(rallyData.ownerCityId);
            if (city != null)
            {
                // A city in a kingdom that CanGotoTarget refuses gets the toast and no map move.
                if (!MapUtils.CanGotoTarget(city.cityLocation.K))
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
                    return;
                }
            }
            else
            {
                return;
            }
            // In PVP mode the map jumps at once; from the city view the city camera is turned off,
            // the game switches to PVP mode and the location is stored in
            // PVPMap.PendingGotoRequest.
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
            {
                PVPSystem.Instance.Map.GotoLocation(DBManager.inst.DB_City.Get(rallyData.ownerCityId).cityLocation, false);
            }
            else
            {
                UIManager.inst.cityCamera.gameObject.SetActive(false);
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPMap.PendingGotoRequest = DBManager.inst.DB_City.Get(rallyData.ownerCityId).cityLocation;
            }
        }
    }
    /// <summary>
    /// Same steps as OnOwnerCityGotoButtonClick, applied to the rally's target city.
    /// </summary>
    public void OnTargetCityGotoButtonClick()
    {
        UIManager.inst.CloseDlg();

        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
        if (rallyData != null)
        {
            CityData city = DBManager.inst.DB_City.Get(rallyData.targetCityId);
            if (city != null)
            {
                if (!MapUtils.CanGotoTarget(city.cityLocation.K))
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4f, true);
                    return;
                }
            }
            else
            {
                return;
            }
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
            {
                PVPSystem.Instance.Map.GotoLocation(DBManager.inst.DB_City.Get(rallyData.targetCityId).cityLocation, false);
            }
            else
            {
                UIManager.inst.cityCamera.gameObject.SetActive(false);
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
                PVPMap.PendingGotoRequest = DBManager.inst.DB_City.Get(rallyData.targetCityId).cityLocation;
            }
        }
    }


    /// <summary>
    /// clickhandler
    /// </summary>
    public void OnBackButtonClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    /// <summary>
    /// clickhandler
    /// </summary>
    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }
}
