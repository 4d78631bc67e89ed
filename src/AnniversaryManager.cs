/*
 * Tracks the anniversary tournament's king slots, the player's own worship and challenge state,
 * and a red-point counter. Payloads from the initial fetch, the push port, and the worship,
 * challenge and save-troops replies all go through Parse. Parse rebuilds the slot table,
 * recomputes the red point and raises OnDataUpdate. Separately, OnGameReady waits for the splash
 * screen and open windows to clear, then in city mode opens either the first-anniversary login
 * popup or the anniversary IAP dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UI;
using I2.Loc;

public class AnniversaryManager
{
    //signal
    private HubPort _dataChangePort;

    public event Action OnDataUpdate;
    public event Action<int> OnPointChange;
    public event Action OnFetchDataError;
    public event Action<bool> OnChallengeFinish;

    /// <summary>
    /// Created lazily on first access to Instance. Dispose does not clear it, so the same object is
    /// reused afterwards.
    /// </summary>
    private static AnniversaryManager _instance = null;

    public static AnniversaryManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AnniversaryManager();
            }
            return _instance;
        }
    }

    public AnniversaryManager()
    {
    }

    /// <summary>
    /// Registers for pushes and starts a fetch only while the event has not ended. With _endTime at
    /// its initial 0, IsFinish is true, so EndTime must be set first (for example through SetUp)
    /// for anything to happen.
    /// </summary>
    public void Initialize()
    {
        if (IsFinish() == false)
        {
            _dataChangePort = MessageHub.inst.GetPortByAction("anniversary_kings_changed");
            _dataChangePort.AddEvent(OnServerDataChanged);

            FetchKingsDataFromLoader();
        }
    }

    private void OnServerDataChanged(object data)
    {
        Parse(data);
    }

    public void OnGameReady()
    {
        // Unhooks itself from the splash-screen event so it runs once per hide. If nothing is
        // open, the check runs now; otherwise it waits for the window-clear event, removing first
        // so repeated calls never stack subscriptions.
        UI.UIManager.inst.splashScreen.onSplashScreenHide -= OnGameReady;
        if (UI.UIManager.inst.IsDialogClear && UI.UIManager.inst.IsPopupClear)
        {
            OnWindowClear();
        }
        else
        {
            UI.UIManager.inst.OnWindowClear -= OnWindowClear;
            UI.UIManager.inst.OnWindowClear += OnWindowClear;
        }
    }

    private void OnWindowClear()
    {
        // Removing itself makes this a one-shot handler. Only city mode continues. The check is
        // deferred by a tiny delay to a later frame. When no super-login data is cached it is
        // requested first, and the check runs only on a successful reply.
        UI.UIManager.inst.OnWindowClear -= OnWindowClear;

        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            return;
        }

        Utils.ExecuteInSecs(0.001f, () => {
            if (SuperLoginPayload.Instance.SuperLoginDataDict.Count <= 0)
            {
                SuperLoginPayload.Instance.RequestServerData((bool ret, object data) =>
                {
                    if (ret)
                    {
                        CheckFirstAnniversary();
                    }
                }, false);
            }
            else
            {
                CheckFirstAnniversary();
            }
        });
    }

    private void CheckFirstAnniversary()
    {
        if (!AnniversaryIapPayload.Instance.IsOpen)
        {
            return;
        }

        // Days are sorted by day so CurrentDay can index the list: CurrentDay 3 in a 7-entry group
        // checks index 2.
        List<SuperLoginMainInfo> daysList = ConfigManager.inst.DB_SuperLoginMain.GetSuperLoginMainInfoListByGroup("super_log_in_1_year_celebration");

        if (daysList != null)
        {
           daysList.Sort((SuperLoginMainInfo a, SuperLoginMainInfo b) =>
           {
               return a.day.CompareTo(b.day);
           });
        }

        // The login popup wins when the celebration can show and today's reward is not yet taken;
        // the bounds checks keep CurrentDay inside the list. Otherwise the IAP dialog opens, but
        // only after its data request succeeds.
        if (SuperLoginPayload.Instance.CanActivityShow("super_log_in_1_year_celebration") &&
            daysList != null &&
            SuperLoginPayload.Instance.CurrentDay > 0 &&
            SuperLoginPayload.Instance.CurrentDay <= daysList.Count &&
            daysList[SuperLoginPayload.Instance.CurrentDay - 1].RewardState != SuperLoginPayload.DailyRewardState.HAS_GOT)
        {
            UIManager.inst.OpenPopup("SuperLogin/FirstAnniversaryPopup", null);
        }
        else if (AnniversaryIapPayload.Instance.ShouldShowAnnvIap)
        {
            AnniversaryIapPayload.Instance.RequestServerData((bool ret, object data) =>
            {
                if (ret)
                {
                    UIManager.inst.OpenDlg("Anniversary/AnniversaryIapMainDlg", null, true, true, true);
                }
            });
        }
    }

    /// <summary>
    /// Adds one red point per king slot (1 to 3) the player may worship again, then raises
    /// OnPointChange. A slot counts when all of these hold: the stronghold reaches the configured
    /// level (6 if missing), the slot is held by someone else, at least 86400 seconds have passed
    /// since the player last worshipped it, and its Uid is below the fixed bound. Example: at level
    /// 8, two such slots last worshipped 90000 seconds ago give 2 points.
    /// </summary>
    private void CheckWorkship()
    {
        int tempPoint = 0;
        int limit = 6;
        GameConfigInfo gcFor1YearTournament = ConfigManager.inst.DB_GameConfig.GetData("anniversary_champion_worship_city_level_limit");

        if (gcFor1YearTournament != null)
        {
            limit = gcFor1YearTournament.ValueInt;
        }

        if (PlayerData.inst.CityData.mStronghold.mLevel >= limit)
        {
            for (int i = 0; i < 3; i++)
            {
                int slot = i + 1;
                // A missing timestamp reads as 0, so a never-worshipped slot always passes the
                // one-day test.
                int time = Instance.Data.GetWorkshipTime(slot);
                AnniversarySlotData data = Instance.GetSlotData(slot);

                if (data != null && data.Uid == PlayerData.inst.uid)
                {
                    continue;
                }
                else
                {
                    if (NetServerTime.inst.ServerTimestamp - time >= 86400)
                    {
                        if (data != null && data.Uid < 6000000000)
                        {
                            tempPoint++;
                        }
                    }
                }
            }
        }

        if (tempPoint > 0)
        {
            AddPoint(tempPoint);
        }

        if (OnPointChange != null)
        {
            OnPointChange(_currentPoint);
        }
    }

    public void Dispose()
    {
        // Clears subscribers, the point count and the push port. Slot and player data remain until
        // the next Parse.
        OnDataUpdate = null;
        OnChallengeFinish = null;
        OnFetchDataError = null;
        OnPointChange = null;
        _currentPoint = 0;

        if (_dataChangePort != null)
        {
            _dataChangePort.RemoveEvent(OnServerDataChanged);
            _dataChangePort = null;
        }
    }

    /// <summary>
    /// Set by Parse when the player loses a king slot while the main anniversary dialog is closed.
    /// Only the setter resets it.
    /// </summary>
    private bool _kickOut;
    public bool KickOut
    {
        get
        {
            return _kickOut;
        }
        set
        {
            _kickOut = value;
        }
    }

    private int _currentPoint;
    public int RedPoint
    {
        get
        {
            return _currentPoint;
        }
    }
    /// <summary>
    /// Non-positive counts are ignored and raise no event. Each real change raises OnPointChange
    /// with the new total.
    /// </summary>
    public void AddPoint(int count = 1)
    {
        if (count > 0)
        {
            _currentPoint += count;
            if (OnPointChange != null)
            {
                OnPointChange(_currentPoint);
            }
        }
    }
    /// <summary>
    /// Same guard as AddPoint; the total is not clamped at zero.
    /// </summary>
    public void RemovePoint(int count = 1)
    {
        if (count > 0)
        {
            _currentPoint -= count;
            if (OnPointChange != null)
            {
                OnPointChange(_currentPoint);
            }
        }
    }
    
    public bool IsStart()
    {
        // Strict comparison, so at the exact start timestamp the tournament has not started.
        return AnniversaryIapPayload.Instance.TournamentStartTime < NetServerTime.inst.ServerTimestamp;
    }

    public bool IsFinish()
    {
        // Inclusive comparison, so at the exact end timestamp the event counts as finished.
        return EndTime <= NetServerTime.inst.ServerTimestamp;
    }

    /// <summary>
    /// One king slot's holder as decoded from the server. Fields keep their defaults for absent
    /// keys.
    /// </summary>
    public class AnniversarySlotData
    {
        private string _name = string.Empty;
        public long Uid = 0;
        public string Icon = string.Empty;
        public int WorldId = 0;
        public int Portrait = 0;
        public int Slot = -1;
        public long WorshippedCount = 0;
        public long TroopCount = 0;
        public long TroopPower = 0;
        public int CityLevel = 1;
        public int UpdateTime = 0;
        public string AllianceTag = string.Empty;
        public int AllianceSymbol = 0;

        public string Name
        {
            get
            {
                // Example: name Lord, world 12 and tag ABC give (ABC)Lord.K12; without a tag the
                // result is Lord.K12.
                string tempName = _name + ".K" + WorldId;
                if (!string.IsNullOrEmpty(AllianceTag))
                {
                    tempName = "(" + AllianceTag + ")" + _name + ".K" + WorldId;
                }
                return tempName;
            }
        }

        /// <summary>
        /// Returns true only if at least one numeric key (uid, symbol_code, world_id and so on) was
        /// present. Acronym, name and icon alone leave it false, and Parse then drops the slot. A
        /// value that fails to parse sets its field to 0, since TryParse writes 0 on failure.
        /// </summary>
        public bool Decode(Hashtable orgData)
        {
            if (orgData == null) return false;
            bool result = false;

            if (orgData.ContainsKey("uid") && orgData["uid"] != null)
            {
                string temp = orgData["uid"].ToString();
                Int64.TryParse(temp, out Uid);
                result = true;
            }
            if (orgData.ContainsKey("acronym") && orgData["acronym"] != null)
            {
                AllianceTag = orgData["acronym"].ToString();
            }

            if (orgData.ContainsKey("symbol_code") && orgData["symbol_code"] != null)
            {
                string temp = orgData["symbol_code"].ToString();
                Int32.TryParse(temp, out AllianceSymbol);
                result = true;
            }

            if (orgData.ContainsKey("world_id") && orgData["world_id"] != null)
            {
                string temp = orgData["world_id"].ToString();
                Int32.TryParse(temp, out WorldId);
                result = true;
            }
            if (orgData.ContainsKey("updated_at") && orgData["updated_at"] != null)
            {
                string temp = orgData["updated_at"].ToString();
                Int32.TryParse(temp, out UpdateTime);
                result = true;
            }
            if (orgData.ContainsKey("city_level") && orgData["city_level"] != null)
            {
                string temp = orgData["city_level"].ToString();
                Int32.TryParse(temp, out CityLevel);
                result = true;
            }
            if (orgData.ContainsKey("worshipped_count") && orgData["worshipped_count"] != null)
            {
                string temp = orgData["worshipped_count"].ToString();
                Int64.TryParse(temp, out WorshippedCount);
                result = true;
            }
            if (orgData.ContainsKey("portrait") && orgData["portrait"] != null)
            {
                string temp = orgData["portrait"].ToString();
                Int32.TryParse(temp, out Portrait);
                result = true;
            }
            if (orgData.ContainsKey("troop_count") && orgData["troop_count"] != null)
            {
                string temp = orgData["troop_count"].ToString();
                Int64.TryParse(temp, out TroopCount);
                result = true;
            }
            if (orgData.ContainsKey("troop_power") && orgData["troop_power"] != null)
            {
                string temp = orgData["troop_power"].ToString();
                Int64.TryParse(temp, out TroopPower);
                result = true;
            }
            if (orgData.ContainsKey("name") && orgData["name"] != null)
            {
                _name = orgData["name"].ToString();
            }
            if (orgData.ContainsKey("icon") && orgData["icon"] != null)
            {
                Icon = orgData["icon"].ToString();
            }
            
            return result;
        }
    }

    /// <summary>
    /// The player's own state: per-slot worship and challenge timestamps, worshipped count, saved
    /// troops and the dragon flag.
    /// </summary>
    public class AnniversaryData
    {
        private List<int> _workshipTimes = new List<int>();
        private List<int> _challengeTimes = new List<int>();
        private int _worshippedCount = 0;
        private Dictionary<string, int> _troops = new Dictionary<string, int>();
        private bool _isWithDragon = true;

        public bool IsWithDragon
        {
            get
            {
                return _isWithDragon;
            }
        }

        public Dictionary<string, int> GetTroops()
        {
            return _troops;
        }

        /// <summary>
        /// Slots are 1-based, so slot 1 reads index 0. Any slot outside the stored list gives 0.
        /// </summary>
        public int GetWorkshipTime(int slot)
        {
            int index = slot - 1;
            if (index > -1 && _workshipTimes.Count > index)
            {
                return _workshipTimes[index];
            }
            return 0;
        }

        public int GetChallengeTime(int slot)
        {
            int index = slot - 1;
            if (index > -1 && _challengeTimes.Count > index)
            {
                return _challengeTimes[index];
            }
            return 0;
        }

        public bool Decode(Hashtable orgData)
        {
            if (orgData == null) return false;
            bool result = false;

            // The lists are replaced only when the first key is present. Missing or unparsable
            // later keys are skipped, not padded, so later values shift down: with wor_2 missing,
            // wor_3's time is read as slot 2.
            if (orgData.ContainsKey("wor_1") && orgData["wor_1"] != null)
            {
                _workshipTimes.Clear();
                for (int i = 0; i < 3; i++)
                {
                    string tempKey = "wor_" + (i + 1);
                    if (orgData.ContainsKey(tempKey) && orgData[tempKey] != null)
                    {
                        string temp = orgData[tempKey].ToString();
                        int timestamp = 0;
                        if (Int32.TryParse(temp, out timestamp))
                        {
                            _workshipTimes.Add(timestamp);
                        }
                    }
                }
                result = true;
            }

            if (orgData.ContainsKey("cha_1") && orgData["cha_1"] != null)
            {
                _challengeTimes.Clear();
                for (int i = 0; i < 3; i++)
                {
                    string tempKey = "cha_" + (i + 1);
                    if (orgData.ContainsKey(tempKey) && orgData[tempKey] != null)
                    {
                        string temp = orgData[tempKey].ToString();
                        int timestamp = 0;
                        if (Int32.TryParse(temp, out timestamp))
                        {
                            _challengeTimes.Add(timestamp);
                        }
                    }
                }
                result = true;
            }

            if (orgData.ContainsKey("worshipped_count") && orgData["worshipped_count"] != null)
            {
                string temp = orgData["worshipped_count"].ToString();
                Int32.TryParse(temp, out _worshippedCount);
                result = true;
            }

            // Only exactly 1 means with dragon, and an unparsable value becomes 0, so false.
            // Without the key, the previous value (initially true) stays.
            if (orgData.ContainsKey("dragon") && orgData["dragon"] != null)
            {
                string temp = orgData["dragon"].ToString();
                int status = -1;
                Int32.TryParse(temp, out status);
                _isWithDragon = (status == 1);
            }

            // Only a non-empty hashtable replaces the troop table. Unparsable counts are skipped,
            // and for duplicate key strings the first one wins.
            if (orgData.ContainsKey("troops") && orgData["troops"] != null)
            {
                Hashtable troops = orgData["troops"] as Hashtable;
                if(troops != null && troops.Keys.Count > 0)
                {
                    _troops.Clear();
                    var itr = troops.Keys.GetEnumerator();
                    while (itr.MoveNext())
                    {
                        string key = itr.Current.ToString();
                        string value = troops[itr.Current].ToString();
                        int count = 0;
                        if (Int32.TryParse(value, out count))
                        {
                            if (_troops.ContainsKey(key) == false)
                            {
                                _troops.Add(key, count);
                            }
                        }
                    }
                    result = true;
                }
            }

            return result;
        }
    }

    private int _endTime;
    public int EndTime
    {
        get
        {
            return _endTime;
        }
        // The setter raises OnDataUpdate. Parse writes _endTime directly and raises the event once
        // at its end instead.
        set
        {
            _endTime = value;
            if(OnDataUpdate != null)
            {
                OnDataUpdate();
            }
        }
    }

    private bool _isReady;
    /// <summary>
    /// Turns true after the first Parse of a hashtable payload and is never reset.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return _isReady;
        }
    }

    private AnniversaryData _anniversaryData;
    public AnniversaryData Data
    {
        get
        {
            return _anniversaryData;
        }
    }

    /// <summary>
    /// Keyed by the slot index parsed from the server keys; an unknown slot gives null.
    /// </summary>
    private Dictionary<int, AnniversarySlotData> _slots = new Dictionary<int, AnniversarySlotData>();
    public AnniversarySlotData GetSlotData(int slot)
    {
        if (_slots.ContainsKey(slot))
        {
            return _slots[slot];
        }
        return null;
    }

    public void SetUp(object orgData)
    {
        Parse(orgData);
    }

    /// <summary>
    /// A payload that is not a hashtable is ignored and raises no event. Each present section is
    /// applied in turn: end_time, mine (a fresh AnniversaryData every time) and kings.
    /// </summary>
    private void Parse(object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if (data != null)
        {
            if (data.ContainsKey("end_time") && data["end_time"] != null)
            {
                string temp = data["end_time"].ToString();
                Int32.TryParse(temp, out _endTime);
            }

            if (data.ContainsKey("mine") && data["mine"] != null)
            {
                _anniversaryData = new AnniversaryData();
                _anniversaryData.Decode(data["mine"] as Hashtable);
            }

            if (data.ContainsKey("kings") && data["kings"] != null)
            {
                // The point count restarts at zero and is rebuilt below. IsKing is sampled before
                // the table is replaced so old and new ownership can be compared.
                _currentPoint = 0;
                bool origIsKing = IsKing();

                Hashtable slots = data["kings"] as Hashtable;
                // An empty kings table keeps the previous slots, leaving the point count at zero
                // until the next update.
                if (slots != null && slots.Count > 0)
                {
                    _slots.Clear();
                    var itr = slots.Keys.GetEnumerator();
                    while (itr.MoveNext())
                    {
                        string key = itr.Current.ToString();
                        int slotIndex = 0;
                        // A non-numeric key becomes slot 0. When two keys map to the same index,
                        // the first decoded one is kept.
                        Int32.TryParse(key, out slotIndex);

                        object slot = slots[itr.Current];
                        AnniversarySlotData slotData = new AnniversarySlotData();
                        if (slotData.Decode(slot as Hashtable))
                        {
                            slotData.Slot = slotIndex;
                            if (!_slots.ContainsKey(slotIndex))
                            {
                                _slots.Add(slotIndex, slotData);
                            }
                        }
                    }

                    // Losing a throne between two updates sets KickOut and adds a red point,
                    // unless the main dialog is already open.
                    if (origIsKing && !IsKing() && !UI.UIManager.inst.IsDlgExist("Anniversary/AnniversaryMainDlg"))
                    {
                        _kickOut = true;
                        AddPoint();
                    }

                    CheckWorkship();
                }
            }

            _isReady = true;
            if (OnDataUpdate != null)
            {
                OnDataUpdate();
            }

        }
    }
    
    /// <summary>
    /// Returns the Slot of the entry held by the current player (PlayerData uid), or 0 if the
    /// player holds none.
    /// </summary>
    public int GetKingSlot(long uid)
    {
        var itr = _slots.Keys.GetEnumerator();
        while (itr.MoveNext())
        {
            if (_slots[itr.Current].Uid == PlayerData.inst.uid)
            {
                return _slots[itr.Current].Slot;
            }
        }
        return 0;
    }

    public bool IsKing()
    {
        var itr = _slots.Keys.GetEnumerator();

        while (itr.MoveNext())
        {
            if (_slots[itr.Current].Uid == PlayerData.inst.uid)
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Both fetches send the same action and share the callback. This one goes through the loader,
    /// FetchKingsData through a normal request.
    /// </summary>
    public void FetchKingsDataFromLoader()
    {
        RequestManager.inst.SendLoader("anniversary:getKingsConflictList", Utils.Hash(
                "uid", PlayerData.inst.uid), OnFetchDataCallBack, true);
    }

    public void FetchKingsData()
    {
        RequestManager.inst.SendRequest("anniversary:getKingsConflictList", Utils.Hash(
                "uid", PlayerData.inst.uid), OnFetchDataCallBack);
    }

    /// <summary>
    /// On failure, OnFetchDataError is raised and the current state is left untouched.
    /// </summary>
    private void OnFetchDataCallBack(bool success, object payload)
    {
        if (success)
        {
            Parse(payload);
        }
        else
        {
            FireError();
        }
    }

    private void FireError()
    {
        if (OnFetchDataError != null)
        {
            OnFetchDataError();
        }
    }

    /// <summary>
    /// Remembered so the reply knows which slot's rewards to show; a second call before the reply
    /// overwrites it.
    /// </summary>
    private int _slot;
    public void Workship(int slot)
    {
        _slot = slot;
        RequestManager.inst.SendRequest("anniversary:worshipKing",
                Utils.Hash("uid", PlayerData.inst.uid, "slot", slot),
                OnWorkshipCallBack);
    }

    private void OnWorkshipCallBack(bool success, object payload)
    {
        if (success)
        {
            //show reward dialog
            AnniversaryChampionMainInfo championMain = ConfigManager.inst.DB_AnniversaryChampionMain.GetData(_slot + string.Empty);
            string toastMessage = ScriptLocalization.Get("toast_1_year_tournament_praise_success", true);

            UIManager.inst.toast.Show(toastMessage, null, 4f);

            int rewardId = 0;
            // Before EndTime the anniversary worship reward applies; afterwards the regular
            // worship reward applies.
            if (!IsFinish())
            {
                rewardId = championMain.AnnvWorshipRewardId;
            }
            else
            {
                rewardId = championMain.WorshipRewardId;
            }

            AnniversaryChampionRewardInfo rewardInfo = ConfigManager.inst.DB_AnniversaryChampionRewards.GetItem(rewardId);
            if(rewardInfo != null)
            {
                // Pending animation items are cleared, then one entry per reward item is queued
                // before the collection animation starts.
                RewardsCollectionAnimator.Instance.Clear();
                List<Reward.RewardsValuePair> rewardsInfos = rewardInfo.Rewards.GetRewards();
                for(int i = 0; i < rewardsInfos.Count; i++)
                {
                    int internalID = rewardsInfos[i].internalID;
                    int count = rewardsInfos[i].value;

                    ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(internalID);
                    ItemRewardInfo.Data resourceItem = new ItemRewardInfo.Data();
                    resourceItem.count = count;
                    resourceItem.icon = itemInfo.ImagePath;
                    RewardsCollectionAnimator.Instance.items.Add(resourceItem);
                }
                RewardsCollectionAnimator.Instance.CollectResource(false);
                RewardsCollectionAnimator.Instance.CollectItems(false);
            }

            //Remove red point
            RemovePoint();

            // RemovePoint has already raised OnPointChange. If the payload carries kings, Parse
            // then resets and recomputes the total.
            Parse(payload);
        }
        else
        {
            FireError();
        }
    }

    public void Challenge(int slot, long uid, Hashtable troops)
    {
        // Sends nothing when the slot is unknown locally or held by a different uid;
        // OnChallengeFinish is not raised then.
        AnniversarySlotData data = GetSlotData(slot);
        if(data == null || data.Uid != uid)
        {
            return;
        }
        RequestManager.inst.SendRequest("anniversary:challengeKing",
                Utils.Hash("uid", PlayerData.inst.uid, "slot", slot, "kuid", uid, "troops", troops),
                OnChallengeCallBack);
    }

    private void OnChallengeCallBack(bool success, object payload)
    {
        if (success)
        {
            Parse(payload);
        }
        else
        {
            FireError();
        }
        // Raised after the success or failure handling, so on success listeners see the updated
        // data.
        if(OnChallengeFinish != null)
        {
            OnChallengeFinish(success);
        }
    }

    public void SaveChallengeTroops(Hashtable troops)
    {
        // The reply goes through Parse, which refreshes the saved troops in the player's data.
        RequestManager.inst.SendRequest("anniversary:saveKingsConflictTroops",
                Utils.Hash("uid", PlayerData.inst.uid, "troops", troops),
                OnSaveTroopsCallBack);
    }

    private void OnSaveTroopsCallBack(bool success, object payload)
    {
        if (success)
        {
            Parse(payload);
        }
        else
        {
            FireError();
        }
    }
}
