/*
 * Drives the free timed chest in the city and the promotion shown beside it.
 * TimerChestAnimControler tracks the chest's arrive and leave states, changing them only in city
 * mode. TimerChestManager must be Init'ed first: it builds the shared popupParam, normalized
 * per-option rates and a weighted list of store package groups. OpenTimerChestPopup picks a
 * promotion, fetches the pending gift and opens TimerChestPopup; ClaimChest claims it and reloads
 * the refresh time. While the player is in a store dialog reached from the popup, popupHiding
 * polls each frame to point that dialog's back button at ReturnToTimerChest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;

public class TimerChestAnimControler
{
    public enum State
    {
        left = 1, // assume ensure enum != 0, because '&' using
        coming = 1 << 1,
        arrived = 1 << 2,
        leaving = 1 << 3,
    }
    public const int TIME_CHEST_ANIM_TIME = 10;
    public Animator animator;
    /// <summary>
    /// Mask of the states in which the chest is on screen; test a state with &amp; against it.
    /// </summary>
    public State STATE_DISPLAYING = State.arrived | State.leaving;
    public State state
    {
        get;
        private set;
    }
    public void Init(State newState)
    {
        state = newState;
    }
    /// <summary>
    /// Each transition is ignored outside city mode, so state then keeps its last value.
    /// </summary>
    public void Left()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            return;
        state = State.left;
    }

    public void Coming()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            return;
        state = State.coming;
        // Runs on GameEngine, since this controller is not a MonoBehaviour; moves to arrived once
        // the animation time has passed.
        GameEngine.Instance.StartCoroutine(ArriveAfterAnim());
    }

    private IEnumerator ArriveAfterAnim()
    {
        // If the game left city mode during the wait, Arrived is ignored and the state stays
        // coming.
        yield return new WaitForSeconds(TIME_CHEST_ANIM_TIME);
        Arrived();
    }

    public void Leaving()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            return;
        state = State.leaving;
    }
    public void Arrived()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
            return;
        state = State.arrived;
    }
}
public class TimerChestManager : MonoBehaviour
{
    public class Data
    {
        public int refreshCount;
        public int updateTime;
    }

    /// <summary>
    /// Raised after every claim response, successful or not, with the newly read refresh time.
    /// </summary>
    public event System.Action<int> OnRefreshTimeChange;
    public const string MonthCardCode = "month_card";
    public const string IAPCode = "iap_package";
    public const string ArtifactLimitCode = "artifact_limit";

    public TimerChestAnimControler ct_anim;
    private int _refreshTime;
    private TimerChestPopup.Parameter popupParam;
    private bool hasListenGrabDataChange;
    /// <summary>
    /// The order here fixes the indexes stored in grabCodeSeletionsMap.
    /// </summary>
    private readonly string[] TimeChestDisplaySelections = { MonthCardCode, IAPCode, ArtifactLimitCode };

    /// <summary>
    /// Parallel to selectionsRate: entry i is the index in TimeChestDisplaySelections of the option
    /// whose normalized rate is selectionsRate[i].
    /// </summary>
    private int[] grabCodeSeletionsMap;
    private double[] selectionsRate;
    /// <summary>
    /// Each package group id repeated as many times as its weight, so a uniform index pick is a
    /// weighted pick.
    /// </summary>
    private string[] packageGroupIDsMap;
    /// <summary>
    /// True once the pending gift has been fetched and shown; cleared by claims and resets so the
    /// next open fetches again.
    /// </summary>
    private bool _giftUpdated;
    private bool _popupHiding;
    private bool hasSetEvent;

    /// <summary>
    /// Dialog name that waitingPopupShow looks for; set by TimerChestPopup before popupHiding turns
    /// true.
    /// </summary>
    public string openingDialog;

    private Data data;

    public int refreshTime
    {
        get
        {
            return _refreshTime;
        }
        private set
        {
            if (_refreshTime != value)
            {
                _refreshTime = value;
            }
        }
    }

    public void refreshChest()
    {
        refreshTime = DB.DBManager.inst.DB_Local_TimerChest.chestUpdateTime;
    }

    /// <summary>
    /// Seconds until the next refresh, floored at zero. Example: refreshTime 1000 and server time
    /// 940 give 60; server time 1200 gives 0.
    /// </summary>
    public int leftTime
    {
        get
        {
            return (refreshTime > NetServerTime.inst.ServerTimestamp) ? refreshTime - NetServerTime.inst.ServerTimestamp : 0;
        }
    }

    public bool popupHiding
    {
        get
        {
            return _popupHiding;
        }
        // Turning true resets hasSetEvent and starts polling waitingPopupShow each frame; turning
        // false stops it. The equality check keeps the handler from being added twice.
        set
        {
            if (_popupHiding != value)
            {
                _popupHiding = value;
                if (value)
                {
                    hasSetEvent = false;
                    Oscillator.Instance.updateEvent += waitingPopupShow;
                }
                else
                {
                    Oscillator.Instance.updateEvent -= waitingPopupShow;
                }
            }
        }
    }

    public void waitingPopupShow(double time)
    {
        // Rewires the back button once per visit; hasSetEvent goes false when another dialog is on
        // top, so coming back to the store dialog rewires it again.
        if (UIManager.inst.IsTheCurrentDialog(openingDialog) && !hasSetEvent)
        {
            Dialog dlg = UIManager.inst.GetDlg<Dialog>(openingDialog);
            if (dlg == null)
            {
                Debug.Log(openingDialog);
                return;
            }
            UIButton btnBack = dlg.uiManagerPanel.BT_Back;
            if (btnBack != null)
            {
                btnBack.gameObject.SetActive(true);
                btnBack.onClick.Clear();
                // The handler is found by method name, so ReturnToTimerChest must keep that name.
                btnBack.onClick.Add(new EventDelegate(this, "ReturnToTimerChest"));
            }
            hasSetEvent = true;
        }
        else if (!UIManager.inst.IsTheCurrentDialog(openingDialog) && hasSetEvent)
        {

            hasSetEvent = false;
        }

        // Once every dialog is closed, polling stops.
        if (UIManager.inst.IsDialogClear)
        {
            popupHiding = false;
        }
    }

    private void updatePackageGroupIDsMap()
    {
        List<IAPStorePackage> validPackage = IAPStorePackagePayload.Instance.GetAvailablePackages();
        //build package id rate array for random using
        int totalpackageIDCount = 0;
        // A group without config counts once; otherwise its chestDisplayRate sets its weight.
        // Example: group A rated 2 and an unconfigured group B give [A, A, B], so A is drawn two
        // times in three.
        foreach (IAPStorePackage package in validPackage)
        {
            IAPPackageGroupInfo packageGroup = ConfigManager.inst.DB_IAPPackageGroup.Get(package.group.id);
            totalpackageIDCount += packageGroup == null ? 1 : packageGroup.chestDisplayRate;
        }

        packageGroupIDsMap = new string[totalpackageIDCount];
        int idCounter = 0;
        foreach (IAPStorePackage package in validPackage)
        {
            IAPPackageGroupInfo packageGroup = ConfigManager.inst.DB_IAPPackageGroup.Get(package.group.id);
            int addCount = packageGroup == null ? 1 : packageGroup.chestDisplayRate;
            for (int i = 0; i < addCount; i++)
            {
                packageGroupIDsMap[idCounter] = package.group.id;
                ++idCounter;
            }
        }
    }

    private string getNextGrabSelection()
    {
        // Walks the cumulative intervals of the normalized rates. Example: rates [0.5, 0.25, 0.25]
        // and a draw of 0.6 land in [0.5, 0.75), the second option.
        double randomValue = Utils.RndRange(0f, 1f);
        double lowerBound = 0;
        double upperBound = 0;
        MonthCardData monthCardData = DBManager.inst.DB_MonthCard.Get(PlayerData.inst.uid);
        string code = ArtifactLimitCode;
        for (int i = 0; i < selectionsRate.Length; i++)
        {
            lowerBound = upperBound;
            upperBound += selectionsRate[i];
            if (randomValue >= lowerBound && randomValue < upperBound)
            {
                string tmp = TimeChestDisplaySelections[grabCodeSeletionsMap[i]];
                // The month card is skipped while the player's card is still running, and the
                // store option when no package is available; a skipped or unmatched draw returns
                // ArtifactLimitCode.
                if (tmp == MonthCardCode && NetServerTime.inst.UpdateTime < monthCardData.expiration_date)
                {
                    continue;
                }
                else if (tmp == IAPCode && packageGroupIDsMap.Length <= 0)
                {
                    continue;
                }
                code = tmp;
            }
        }
        return code;
    }

    private void InitPackageInfo()
    {
        double totalRate = 0;
        List<double> rate = new List<double>();
        List<int> map = new List<int>();
        for (int i = 0; i < TimeChestDisplaySelections.Length; i++)
        {
            GameConfigInfo config = ConfigManager.inst.DB_GameConfig.GetData(string.Format("timer_chest_display_{0}_rate", TimeChestDisplaySelections[i]));
            // Options whose rate is missing or zero are left out, so they can never be drawn.
            if (config == null || config.ValueString == "0" || config.ValueString == "0.0")
            {
                continue;
            }
            rate.Add(config.Value);
            map.Add(i);
            totalRate += config.Value;
        }
        // Guards the division below when nothing was added; the arrays are then empty and every
        // draw falls back to ArtifactLimitCode.
        totalRate = totalRate == 0 ? 1 : totalRate;
        selectionsRate = rate.ToArray();
        grabCodeSeletionsMap = map.ToArray();
        // Normalizes so the rates sum to 1. Example: 2, 1, 1 become 0.5, 0.25, 0.25.
        for (int i = 0; i < selectionsRate.Length; i++)
        {
            selectionsRate[i] /= totalRate;
        }

        updatePackageGroupIDsMap();
    }

    public void OnGrabDataChange()
    {
        UpdateGrab();
    }

    public TimerChestPopup.Parameter UpdateGrab()
    {
        updatePackageGroupIDsMap();

        // Cleared first so a non-store pick does not carry the previous package group.
        popupParam.packageGroup = null;
        popupParam.grabCode = getNextGrabSelection();
        if (popupParam.grabCode == IAPCode && packageGroupIDsMap.Length > 0)
        {
            string randomPackageGroupID = packageGroupIDsMap[Utils.RndRange(0, packageGroupIDsMap.Length)];
            popupParam.packageGroup = ConfigManager.inst.DB_IAPPackageGroup.Get(randomPackageGroupID);
        }
        return popupParam;
    }

    private string GetPackageIdByGroup(IAPPackageGroupInfo group)
    {
        if (group == null || string.IsNullOrEmpty(group.id))
        {
            return string.Empty;
        }
        var groupId = group.id;
        IAPStorePackage package = null;

        List<IAPStorePackage> packageList = IAPStorePackagePayload.Instance.GetAvailablePackages();

        // Returns the id of the first available package in the group; with no match it returns the
        // id of the last package iterated, and empty only when the list is empty.
        foreach (var p in packageList)
        {
            package = p;
            if (string.Compare(package.group.id, groupId) == 0)
            {
                return package.id;
            }

        }

        return package != null ? package.id : string.Empty;
    }

    private class TimerChestShowBICell
    {
        public string key;
        public string value;
    }

    private class TimerChestShowBIItem
    {
        public TimerChestShowBICell d_c1;
        public TimerChestShowBICell d_c2;
    }
    private void PushTimerChestClickBI()
    {
        TimerChestShowBIItem item = new TimerChestShowBIItem();

        item.d_c1 = new TimerChestShowBICell();
        item.d_c1.key = "grab_type";
        item.d_c1.value = popupParam.grabCode;
        item.d_c2 = new TimerChestShowBICell();
        item.d_c2.key = "package_id";
        item.d_c2.value = GetPackageIdByGroup(popupParam.packageGroup);

        // The payload is built even in the editor, but sent only outside it and when the analytics
        // SDK is installed.
        string argv = Utils.Object2Json(item);

        if (Application.isEditor)
        {
            return;
        }
        if (Funplus.FunplusSdk.Instance.IsSdkInstalled())
        {
            Funplus.FunplusBi.Instance.TraceEvent("timer_chest_click", argv);
        }
    }

    public void Init()
    {
        if (ct_anim == null)
            ct_anim = new TimerChestAnimControler();

        refreshTime = DB.DBManager.inst.DB_Local_TimerChest.chestUpdateTime;

        popupParam = new TimerChestPopup.Parameter();
        popupParam.manager = this;
        _giftUpdated = false;

        InitPackageInfo();
        // The flag keeps repeated Init calls from subscribing OnGrabDataChange more than once.
        if (!hasListenGrabDataChange)
        {
            IAPStorePackagePayload.Instance.OnPackageDataChanged += OnGrabDataChange;
            hasListenGrabDataChange = true;
        }
    }

    public bool isPrepare
    {
        get
        {
            // Strictly earlier than server time; at equality the chest is not ready yet.
            return refreshTime < NetServerTime.inst.ServerTimestamp;
        }
    }

    public void resetRefreshTime()
    {
        _giftUpdated = false;
        refreshTime = DB.DBManager.inst.DB_Local_TimerChest.chestUpdateTime;
    }

    public void ReturnToTimerChest()
    {
        // Stops the polling before reopening the popup with the same parameter.
        popupHiding = false;
        UIManager.inst.OpenPopup("TimerChestPopup", popupParam);
        UIManager.inst.CloseDlg();
    }

    public void OpenTimerChestPopup()
    {
        UpdateGrab();
        UpdateChestGift();
        PushTimerChestClickBI();
    }

    private void UpdateChestGift()
    {
        // Before a fetch the popup opens on the server's reply without checking readiness; after
        // one, it reopens only if the chest is ready.
        if (!_giftUpdated)
        {
            MessageHub.inst.GetPortByAction("Gift:getTimerChestInfo").SendRequest(Utils.Hash("uid", PlayerData.inst.uid), OnGiftUpdate);
        }
        else
        {
            if (isPrepare)
            {
                UIManager.inst.OpenPopup("TimerChestPopup", popupParam);
            }
        }
    }

    private void OnGiftUpdate(bool result, object orgParam)
    {
        _giftUpdated = false;
        if (result)
        {
            System.Collections.Hashtable ht = orgParam as System.Collections.Hashtable;
            if (ht != null)
            {
                // Only the first key the Hashtable yields is used as the gift id, with its value
                // as the count; a parse failure leaves the popup closed and _giftUpdated false.
                IEnumerator idEnumerator = ht.Keys.GetEnumerator();
                if (!idEnumerator.MoveNext())
                {
                    return;
                }

                int giftId = 0, giftCount = 0;
                if (int.TryParse(idEnumerator.Current.ToString(), out giftId) && int.TryParse(ht[idEnumerator.Current].ToString(), out giftCount))
                {
                    popupParam.giftId = giftId;
                    popupParam.giftCount = giftCount;
                    popupHiding = false;
                    UIManager.inst.OpenPopup("TimerChestPopup", popupParam);
                    _giftUpdated = true;
                }
            }
        }
    }

    public void ClaimChest()
    {
        if (isPrepare)
        {
            MessageHub.inst.GetPortByAction("Gift:openTimerChest").SendRequest(Utils.Hash("uid", PlayerData.inst.uid), OnClaimCallback);
        }
    }

    private void OnClaimCallback(bool result, object orgHt)
    {
        if (result)
        {
            System.Collections.Hashtable ht = orgHt as System.Collections.Hashtable;
            if (ht == null)
            {
                return;
            }

            IEnumerator idEnumerator = ht.Keys.GetEnumerator();
            // Opens one confirm popup for each entry that parses as an item id and count.
            while (idEnumerator.MoveNext())
            {
                int itemId = 0, itemCount = 0;
                if (int.TryParse(idEnumerator.Current.ToString(), out itemId) && int.TryParse(ht[idEnumerator.Current].ToString(), out itemCount))
                {
                    UIManager.inst.OpenPopup("TimerChestConfirmPopup", new TimerChestConfirmPopup.Parameter()
                    {
                        itemId = itemId,
                        itemCount = itemCount,
                    });
                }
            }
            _giftUpdated = false;
        }

        // Read even when the claim failed, then reported to listeners.
        refreshTime = DB.DBManager.inst.DB_Local_TimerChest.chestUpdateTime;
        if (OnRefreshTimeChange != null)
        {
            OnRefreshTimeChange(refreshTime);
        }
    }

    public void OnDataChanged(long uid)
    {
        if (uid == PlayerData.inst.uid)
        {
            // Only for the current player; the user data value is truncated to int.
            refreshTime = (int)PlayerData.inst.userData.timeChestUpdateTime;
        }
    }
}
