/*
 * Shows one rally in a dialog: the owner and target cities, a wait countdown, the troop count
 * against capacity, and fifty slot bars. OnOpen stores the rally id, and OnShow then calls Setup,
 * which reads the rally from DBManager and fills the panel. Setup runs again whenever the rally
 * changes while the dialog is enabled. OnSecond drives the countdown from Oscillator's per-second
 * event and drops off once the wait ends. Slot bars call back here to unlock, join or speed up,
 * and unlocking opens an item-based or a coin-based sub-dialog.
 */
using System.Collections.Generic;
using System;
using UI;
using DB;
using UnityEngine;

public class PopupRallyDlg : UI.Dialog
{
    /// <summary>
    /// Key under which the rally id is sent in unlock-slot requests.
    /// </summary>
    public const string RALLY_ID = "rally_id";
    /// <summary>
    /// Widgets assigned in the inspector: the top group shows the owner and target cities, the
    /// bottom group the countdown and troop count, and the last two groups the item-based and
    /// coin-based unlock prompts.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        /// <summary>
        /// Number of slot bars Setup creates and fills; bars past the rally's unlocked count are
        /// shown locked.
        /// </summary>
        public const int MAX_SLOT_COUNT = 50;

        //The top part
        public UITexture ownerIcon;
        public UILabel ownerAllianceName;
        public UILabel ownerCiytName;
        public UILabel ownerCoordinateK;
        public UILabel ownerCoordinateX;
        public UILabel ownerCoordinateY;
        public UIButton BT_ownerGoto;

        public UITexture targetIcon;
        public UILabel targetAllianceName;
        public UILabel targetCityName;
        public UILabel targetCoordinateK;
        public UILabel targetCoordinateX;
        public UILabel targetCoordinateY;
        public UIButton BT_targetGoto;

        //The buttom part
        public UILabel rallyTroopsCount;
        public UISlider rallyLeftTimeSlider;
        public UILabel rallyLeftText;
        public UIButton BT_CancelRally;

        //About the rally scroll view slot
        public UIScrollView scrolView;
        public UITable rallySlotTable;
        public RallySlotBar orgRallySlot;

        public GameObject rallyUnlockSlotDlg;
        public UIButton BT_unlockForMe;
        public UILabel slotItemCount;
        public UILabel slotItemCost1;
        public UILabel slotItemCost2;
        public UITexture slotItemIcon;
        public UITexture slotItemIcon1;
        public UITexture slotItemIcon2;
        public UITexture slotItemIcon3;

        public GameObject rallyUnlockSlotWithCoinDlg;
        public UIButton BT_unlockForMeWithCoin;
        public UILabel slotItemCountWithCoin;
        public UILabel unlockSlotWithCoinWarningLabel;
        public UILabel unlockCostWithCoin1;
        public UILabel unlockCostWithCoin2;
    }

    protected class Data
    {
        public long rally_Id;
        public long troopsCount;

        public int slotUnlockCount;
        public int slotLockCount;

        //no use
        public List<RallySlotInfo> slotJoinedList = new List<RallySlotInfo>();
        public List<RallySlotInfo> slotUnlockList = new List<RallySlotInfo>();
        public int rallyWaitStartTime;
        public int rallyWaitEndTime;

        public long uid;
        public long cityId;
        public long allianceId;

        public long oppUid;
        public long oppCityId;
        public long oppAllianceId;
    }

    public class Parameter : UI.Dialog.DialogParameter
    {
        /// <summary>
        /// Picks the RallyData that the dialog shows.
        /// </summary>
        public long rallyId;
    }

    /// <summary>
    /// Wait window copied from the rally in Setup. OnSecond refreshes only the end time, so the
    /// start time stays as of the last Setup.
    /// </summary>
    private int _rallyWaitStartTime;
    private int _rallyWaitEndTime;
    /// <summary>
    /// True while OnSecond is subscribed to Oscillator.secondEvent; OnEnable and OnDisable use it
    /// to add or remove the handler again when the dialog is toggled.
    /// </summary>
    private bool secondFlag = false;
    /// <summary>
    /// Stays -1 until OnOpen supplies the id from its Parameter; every lookup in this class uses
    /// it.
    /// </summary>
    private long _rallyId = -1;

    [SerializeField]
    private Panel panel;
    /// <summary>
    /// Bars are created once and reused by later Setup calls; after the first Setup the list holds
    /// MAX_SLOT_COUNT bars.
    /// </summary>
    public List<RallySlotBar> slots = new List<RallySlotBar>();

    public PopupRallyDlg()
    {
    }

    /// <summary>
    /// Rebuilds the whole panel from the current RallyData, looked up by _rallyId, and closes the
    /// dialog if that rally no longer exists.
    /// </summary>
    private void Setup(long rallyId)
    {
        // Loads the commission item icon into the three widgets of the item sub-dialog.
        SetItemIcons();

        RallyData rallyData = DBManager.inst.DB_Rally.Get(_rallyId);

        if (rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }

        //ownerData
        {
            AllianceData allianceData = GameEngine.Instance.DBManager.DB_Alliance.Get(rallyData.ownerAllianceId);
            if (allianceData != null)
            {
                panel.ownerAllianceName.text = allianceData.allianceFullName;
            }

            CityData cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.ownerCityId);
            if (cityData != null)
            {
                panel.ownerCiytName.text = cityData.cityName;
                panel.ownerCoordinateK.text = cityData.cityLocation.K.ToString();
                panel.ownerCoordinateX.text = cityData.cityLocation.X.ToString();
                panel.ownerCoordinateY.text = cityData.cityLocation.Y.ToString();
            }
            // Capacity comes from the owner city's hall-of-war level; it is only read when the
            // owner city is known.
            BuildingInfo building = cityData != null ? ConfigManager.inst.DB_Building.GetData("war_rally", cityData.buildings.level_hallOfWar) : null;

            //targetData
            {
                allianceData = GameEngine.Instance.DBManager.DB_Alliance.Get(rallyData.targetAllianceId);
                if (allianceData != null)
                {
                    panel.targetAllianceName.text = allianceData.allianceFullName;
                }

                cityData = GameEngine.Instance.DBManager.DB_City.Get(rallyData.targetCityId);
                if (cityData != null)
                {
                    panel.targetCityName.text = cityData.cityName;
                    panel.targetCoordinateK.text = cityData.cityLocation.K.ToString();
                    panel.targetCoordinateX.text = cityData.cityLocation.X.ToString();
                    panel.targetCoordinateY.text = cityData.cityLocation.Y.ToString();
                }
            }

            //bottomData
            _rallyWaitStartTime = rallyData.waitTimeDuration.startTime;
            _rallyWaitEndTime = rallyData.waitTimeDuration.endTime;
            // The capacity label is set only when the building config is found. Both numbers are
            // cast to int and formatted as "current/capacity".
            if (building != null)
            {
                panel.rallyTroopsCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString((int)rallyData.totalTroopsCount), Utils.ConvertNumberToNormalString((int)building.Benefit_Value_1));
            }
            // Runs one countdown step at once, so the text and slider are right before the first
            // tick; this also subscribes to the per-second event while the wait is still running.
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }

        //slotList
        if (slots.Count < PopupRallyDlg.Panel.MAX_SLOT_COUNT)
        {
            // Only bars missing from the list are created, so later Setup calls skip this loop.
            // Each clone of orgRallySlot starts locked and gets its handlers attached once.
            for (int i = slots.Count; i < PopupRallyDlg.Panel.MAX_SLOT_COUNT; ++i)
            {
                {
                    GameObject go = NGUITools.AddChild(panel.rallySlotTable.gameObject, panel.orgRallySlot.gameObject);
                    // Names below ten are zero-padded, e.g. i = 7 gives "07" and i = 23 gives
                    // "23", so names sort in slot order.
                    go.name = string.Format("{0}{1}", i < 10 ? "0" : string.Empty, i);
                    go.SetActive(true);
                    // Bars are first stacked 350 units apart; the table reposition at the end of
                    // Setup lays them out again.
                    go.transform.localPosition = new Vector3(0, -350 * i, 0);

                    RallySlotBar bar = go.GetComponent<RallySlotBar>();
                    bar.Setup(i + 1, RallySlotInfo.LockedSlot(), _rallyId);
                    bar.onUnlockSlotClick += OnUnlockSlotClick;
                    bar.onJoinSlotClick += OnJoinButtonClick;
                    bar.onSpeedUpClick += OnSpeedUpButtonClick;

                    slots.Add(bar);
                }
            }
        }

        //Setup the slot
        int index = 0;

        //Setup OwenSlot
        panel.scrolView.ResetPosition();
        // Slot 1 always holds the owner's joined entry, looked up by ownerUid in slotsInfo_joined.
        slots[index].Setup(index + 1, rallyData.slotsInfo_joined[rallyData.ownerUid], _rallyId);
        index++;

        //Setup JoinedSlot
        foreach (RallySlotInfo slotInfo in rallyData.slotsInfo_joined.Values)
        {
            // The owner already fills slot 1, so the owner's entry is skipped here. Other joined
            // players take the next bars in the order the dictionary yields them.
            if (slotInfo.uid != rallyData.ownerUid)
            {
                slots[index].Setup(index + 1, slotInfo, _rallyId);
                index++;
            }
        }

        //UnLockedSlot
        foreach (RallySlotInfo slotInfo in rallyData.slotsInfo_unlockForUser.Values)
        {
            // Slots unlocked for a particular user follow the joined players.
            slots[index].Setup(index + 1, slotInfo, _rallyId);
            index++;
        }

        //UnUnlockSlot
        for (int i = index; i < rallyData.unlockSlotNumber; i++)
        {
            // The remaining bars up to unlockSlotNumber are open but empty. E.g. 3 joined players,
            // 1 user-unlocked slot and unlockSlotNumber 6 leave bars 5 and 6 open.
            slots[i].Setup(i + 1, RallySlotInfo.UnlockedSlot(), _rallyId);
        }

        //LockedSlot
        for (int i = rallyData.unlockSlotNumber; i < PopupRallyDlg.Panel.MAX_SLOT_COUNT; i++)
        {
            // Every bar from unlockSlotNumber up to 49 is reset to locked, which overwrites
            // whatever an earlier Setup left there.
            slots[i].Setup(i + 1, RallySlotInfo.LockedSlot(), _rallyId);
        }

        // Requests DelayRepsoition by name, so the table is laid out after every bar has been
        // configured.
        StartCoroutine("DelayRepsoition", 0.1f);
    }
    void DelayRepsoition()
    {
        // Makes the UITable reposition its children on its next update.
        panel.rallySlotTable.repositionNow = true;
    }

    /// <summary>
    /// Closes the dialog, then moves the map to the owner's city. It returns without moving if the
    /// city isn't in the local DB, and shows a toast if MapUtils reports that the city's kingdom
    /// can't be reached. Outside PVP mode it hides the city camera, switches to PVP mode and stores
    /// the location in PVPMap.PendingGotoRequest instead of calling GotoLocation.
    /// </summary>
    public void OnGotoOwnerClick()
    {
        UIManager.inst.CloseDlg();

        RallyData rallyData = DBManager.inst.DB_Rally.Get(_rallyId);
        if (rallyData != null)
        {
            CityData city = DBManager.inst.DB_City.Get(rallyData.ownerCityId);
            if (city != null)
            {
                if (!MapUtils.CanGotoTarget(city.cityLocation.K))
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4.0f);
                    return;
                }
            }
            else
            {
                return;
            }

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
    /// Goto the target location of the rally.
    /// </summary>
    public void OnGotoTargetClick()
    {
        UIManager.inst.CloseDlg();

        RallyData rallyData = DBManager.inst.DB_Rally.Get(_rallyId);
        if (rallyData != null)
        {
            // Follows the same steps as OnGotoOwnerClick, using targetCityId.
            CityData city = DBManager.inst.DB_City.Get(rallyData.targetCityId);
            if (city != null)
            {
                if (!MapUtils.CanGotoTarget(city.cityLocation.K))
                {
                    UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"), null, 4.0f);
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
    /// Opens the unlock prompt for the next slot. unlockedCount is that slot's number, worked out
    /// from lockSlotNumber: with 45 locked slots it is 50 - 45 + 1 = 6. Values of 3 or less, or 50
    /// and up, return without a prompt.
    /// </summary>
    public void OnUnlockSlotClick()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(_rallyId);
        int unlockedCount = PopupRallyDlg.Panel.MAX_SLOT_COUNT - rallyData.lockSlotNumber + 1;

        if (unlockedCount <= 3 || unlockedCount >= PopupRallyDlg.Panel.MAX_SLOT_COUNT)
        {
            return;
        }

        if (ConfigManager.inst.DB_RallySlot != null)
        {
            // The item id and the item count needed for that slot come from the rally-slot config;
            // an item id of 0 shows no prompt.
            int itemInternalId = ConfigManager.inst.DB_RallySlot.GetItemRequrieInternal(unlockedCount);
            int itemUnlockCost = ConfigManager.inst.DB_RallySlot.GetItemRequireCount(unlockedCount);

            if (itemInternalId != 0)
            {
                int itemCount = ItemBag.Instance.GetItemCountByShopID(itemInternalId);
                ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(itemInternalId);

                if (info != null)
                {
                    int perCoinPrice = info.Price;

                    //Use the scal to unlock the slot
                    if (itemCount >= itemUnlockCost)
                    {
                        panel.rallyUnlockSlotDlg.SetActive(true);
                        SetItemIcons();
                        // The unlock button is disabled once the player has joined this rally.
                        panel.BT_unlockForMe.isEnabled = !rallyData.isJoined;
                        panel.slotItemCount.text = itemCount.ToString();
                        panel.slotItemCost1.text = itemUnlockCost.ToString();
                        panel.slotItemCost2.text = itemUnlockCost.ToString();
                    }
                    //Can only use coin to unlock the slot
                    else
                    {
                        panel.rallyUnlockSlotWithCoinDlg.SetActive(true);
                        panel.BT_unlockForMeWithCoin.isEnabled = !rallyData.isJoined;
                        panel.slotItemCountWithCoin.text = itemCount.ToString();
                        panel.unlockSlotWithCoinWarningLabel.text = string.Format("{0} War Commission is needed to unlock this slot", itemUnlockCost);
                        // The coin price covers only the missing items: needing 5, holding 2, at a
                        // price of 100, gives (5 - 2) * 100 = 300.
                        panel.unlockCostWithCoin1.text = ((itemUnlockCost - itemCount) * perCoinPrice).ToString();
                        panel.unlockCostWithCoin2.text = ((itemUnlockCost - itemCount) * perCoinPrice).ToString();
                        SetItemIcons(1);
                    }
                }
            }
        }
        else
        {
            //Query the backup data
            D.error("The rally_slots files is not exist or decode failed");
            // Without the config, the dialog is picked by whether any commission item is held, and
            // the cost labels are left as they were.
            if (ItemBag.Instance.GetItemCountByShopID("shopitem_commission") > 0)
            {
                panel.rallyUnlockSlotDlg.SetActive(true);
                panel.BT_unlockForMe.isEnabled = !rallyData.isJoined;
                panel.slotItemCount.text = ItemBag.Instance.GetItemCountByShopID("shopitem_commission").ToString();
                SetItemIcons(0);
            }
            else
            {
                panel.rallyUnlockSlotWithCoinDlg.SetActive(true);
                panel.BT_unlockForMeWithCoin.isEnabled = !rallyData.isJoined;
                panel.slotItemCountWithCoin.text = ItemBag.Instance.GetItemCountByShopID("shopitem_commission").ToString();
                SetItemIcons(1);
            }
        }
    }

    /// <summary>
    /// view 0 fills the three icons of the item sub-dialog; any other value fills the single icon
    /// of the coin sub-dialog. Both use the commission item's image from the shop config.
    /// </summary>
    private void SetItemIcons(int view = 0)
    {
        ShopStaticInfo info = ConfigManager.inst.DB_Shop.GetShopData("shopitem_commission");
        string icon = "Texture/ItemIcons/" + info.Image;
        if (view == 0)
        {
            BuilderFactory.Instance.HandyBuild(panel.slotItemIcon, icon, null);
            BuilderFactory.Instance.HandyBuild(panel.slotItemIcon1, icon, null);
            BuilderFactory.Instance.HandyBuild(panel.slotItemIcon2, icon, null);
        }
        else
        {
            BuilderFactory.Instance.HandyBuild(panel.slotItemIcon3, icon, null);
        }
    }

    private void ReleaseItemIcons()
    {
        // Releases all four icon textures whichever view was built; each sub-dialog close path
        // calls this.
        BuilderFactory.Instance.Release(panel.slotItemIcon);
        BuilderFactory.Instance.Release(panel.slotItemIcon1);
        BuilderFactory.Instance.Release(panel.slotItemIcon2);
        BuilderFactory.Instance.Release(panel.slotItemIcon3);
    }

    public void OnUnlockSlotCloseClick()
    {
        panel.rallyUnlockSlotDlg.SetActive(false);
        ReleaseItemIcons();
    }
    public void OnUnlockSlotWithCoinCloseClick()
    {
        panel.rallyUnlockSlotWithCoinDlg.SetActive(false);
        ReleaseItemIcons();
    }

    public void UnlockSlotForMe()
    {
        // Asks the server to unlock a slot with private set to true. No callback is passed, so no
        // reply is handled here. Both sub-dialogs close afterwards.
        MessageHub.inst.GetPortByAction("Rally:unlockSlot").SendRequest(
            Utils.Hash("uid", PlayerData.inst.uid, 
                            "alliance_id", PlayerData.inst.allianceId,
                            RALLY_ID, _rallyId,
                            "private", true),
            null, true);
        panel.rallyUnlockSlotDlg.SetActive(false);
        panel.rallyUnlockSlotWithCoinDlg.SetActive(false);
        ReleaseItemIcons();
    }
    public void UnlockSlot()
    {
        // Sends the same request as UnlockSlotForMe, but with private set to false.
        MessageHub.inst.GetPortByAction("Rally:unlockSlot").SendRequest(
            Utils.Hash("uid", PlayerData.inst.uid,
                            "alliance_id", PlayerData.inst.allianceId,
                            RALLY_ID, _rallyId,
                            "private", false),
            null, true);
        panel.rallyUnlockSlotDlg.SetActive(false);
        panel.rallyUnlockSlotWithCoinDlg.SetActive(false);
        ReleaseItemIcons();
    }

    public void OnJoinButtonClick()
    {
        // Opens MarchAllocDlg as a join-rally march toward the owner's city.
        RallyData rallyData = GameEngine.Instance.DBManager.DB_Rally.Get(_rallyId);
        CityData city = DBManager.inst.DB_City.Get(rallyData.ownerCityId);
        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter()
        {
            marchType = MarchAllocDlg.MarchType.joinRally,
            location = city.cityLocation,
            rallyId = _rallyId
        }, true, true, true);
    }

    public void OnSpeedUpButtonClick(long inMarchId)
    {
        // Opens the speed-up popup for the march whose id the slot bar passed in.
        UIManager.inst.OpenPopup("MarchSpeedUpPopup", new MarchSpeedUpPopup.Parameter()
        {
            marchData = DBManager.inst.DB_March.Get(inMarchId)
        });
    }
    public void OnCancelRallyClick()
    {
        
        // Asks for confirmation first. Only the right button cancels the rally through marchSystem
        // and closes this dialog.
        UIManager.inst.OpenPopup(
            "DoubleButtonPopup",
            new DoubleButtonPopup.Parameter
                {
                    title = "Warning",
                    description = "Are you sure you want cancel the rally?",
                    leftButtonClickEvent = null,
                    rightButtonClickEvent = () =>
                        {
                            GameEngine.Instance.marchSystem.CancelRally(_rallyId);
                            UIManager.inst.CloseDlg();
                        }
                }
            );
    }
    public void OnCloseButtonClick()
    {
        UIManager.inst.CloseDlg();
    }
    public void OnBackButtonClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnRallyDataChanged(long rallyId)
    {
        // Ignores events about other rallies and rebuilds the panel for this one.
        if (rallyId == _rallyId)
        {
            Setup(_rallyId);
        }
    }

    public void OnRallyStateChanged(long rallyId)
    {
        // OnEnable subscribes this handler, so it does the rebuilding when the rally changes.
        if (rallyId == _rallyId)
        {
            Setup(_rallyId);
        }
    }

    public void OnSecond(int serverTime)
    {
        // Called once from Setup and then each second while subscribed. It closes the dialog once
        // the rally is gone from the DB.
        RallyData rallyData = DBManager.inst.DB_Rally.Get(_rallyId);
        if (rallyData == null)
        {
            UIManager.inst.CloseDlg();
            return;
        }

        _rallyWaitEndTime = rallyData.waitTimeDuration.endTime;

        // Only the rally owner sees an enabled cancel button.
        if (rallyData.ownerUid == PlayerData.inst.uid)
        {
            panel.BT_CancelRally.gameObject.SetActive(true);
            panel.BT_CancelRally.isEnabled = true;
        }
        else
        {
            panel.BT_CancelRally.gameObject.SetActive(false);
            panel.BT_CancelRally.isEnabled = false;
        }

        // While waiting, the text shows the time left and the slider shows the elapsed fraction.
        // E.g. start 1000, end 1300, now 1100: 1 - 200/300 ≈ 0.33. If start equals end, the slider
        // is not updated, which avoids dividing by zero.
        if (_rallyWaitEndTime > serverTime)
        {
            panel.rallyLeftText.text = Utils.FormatTime(_rallyWaitEndTime - serverTime);
            if (_rallyWaitEndTime != _rallyWaitStartTime)
            {
                panel.rallyLeftTimeSlider.value = 1.0f - Mathf.Clamp01((float)(_rallyWaitEndTime - serverTime) / (_rallyWaitEndTime - _rallyWaitStartTime));
            }

            // The flag keeps the handler from being added twice.
            if (!secondFlag)
            {
                Oscillator.Instance.secondEvent += OnSecond;
                secondFlag = true;
            }
        }
        else
        {
            // Once the wait is over, the countdown stops: the slider is full and the handler is
            // removed, if Oscillator still exists.
            panel.rallyLeftText.text = "Rallied";
            panel.rallyLeftTimeSlider.value = 1.0f;

            if(secondFlag)
            {
                if (Oscillator.IsAvailable)
                    Oscillator.Instance.secondEvent -= OnSecond;
                secondFlag = false;
            }
        }
    }

    /// <summary>
    /// Re-adds the per-second handler if the countdown was running when the dialog was disabled.
    /// The cancel button stays disabled until OnSecond next checks ownership.
    /// </summary>
    public void OnEnable()
    {
        if (DBManager.inst != null)
        {
            DBManager.inst.DB_Rally.onRallyDataChanged += OnRallyStateChanged;
        }

        if (secondFlag)
        {
            Oscillator.Instance.secondEvent += OnSecond;
        }

        if (panel.BT_CancelRally != null)
        {
            panel.BT_CancelRally.isEnabled = false;
        }
    }

    public void OnDisable()
    {
        if (DBManager.inst != null)
        {
            DBManager.inst.DB_Rally.onRallyDataChanged -= OnRallyStateChanged;
        }

        // secondFlag is left as it is, so OnEnable can subscribe again.
        if (secondFlag && Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Expects orgParam to be a PopupRallyDlg.Parameter; for any other type the cast yields null.
    /// </summary>
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter parameter = orgParam as Parameter;
        _rallyId = parameter.rallyId;
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Setup(_rallyId);
        // Both unlock sub-dialogs are hidden, so each showing starts with no prompt open.
        panel.rallyUnlockSlotDlg.SetActive(false);
        panel.rallyUnlockSlotWithCoinDlg.SetActive(false);
    }
}
