/*
 * Shows a sign-up popup for the next round of an event. On show it copies a sign-up count, a list
 * of alliance member uids and a result callback from the parameter, then fills the fee,
 * time-window and count labels and lists member names in pooled slot objects. While the popup is
 * shown, a per-second event refreshes the fee color and the button state; OnHide releases the
 * slots and unsubscribes. Signing up first checks a minimum stronghold level from config. It then
 * sends a register request for the next round, decodes the reply into the shared payload, invokes
 * the callback and closes the popup.
 */
using UI;
using DB;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PitExploreSignUpPopup : Popup {
    /// <summary>
    /// Values copied into the popup on show; if the show parameter is some other type, the fields
    /// keep whatever they held before.
    /// </summary>
    public class Parameter : Popup.PopupParameter {
        public int signupCount;
        public List<long> signupAllianceMembers;
        public Action<bool, object> signedCallback;
    }

    [SerializeField] private UILabel _nextSessionStartTime;
    [SerializeField] private UILabel _nextSessionSignUpMembers;
    [SerializeField] private UILabel _nextSessionAllianceMembers;

    [SerializeField] private UILabel _signupNeedGoldAmount;

    [SerializeField] private UIScrollView _scrollView; 
    [SerializeField] private UITable      _table;

    [SerializeField] private GameObject _itemPrefab;
    [SerializeField] private GameObject _itemRoot;

    private int _signupCount;

    private List<long> _signupAllianceMembers;

    /// <summary>
    /// Slots keyed by the index of their uid in _signupAllianceMembers, so indexes whose user
    /// record was missing have no entry.
    /// </summary>
    private Dictionary<int, PitExploreSignUpSlot> _itemDict = new Dictionary<int, PitExploreSignUpSlot>();
    private GameObjectPool _itemPool = new GameObjectPool();

    /// <summary>
    /// Original fee label color, restored by UpdateMainUI once the player can afford the fee again.
    /// </summary>
    private Color _signupFeeTextColor;

    /// <summary>
    /// Reused placeholder map for localized strings; it is cleared before each use so earlier "0"
    /// keys don't collide.
    /// </summary>
    private Dictionary<string, string> _tempParam = new Dictionary<string, string>();

    private Action<bool, object> _signedCallback;

    public override void OnShow(UIControler.UIParameter orgParam) {
        base.OnShow(orgParam);
        var param = orgParam as Parameter;
        if (param != null) {
            _signupCount = param.signupCount;
            _signupAllianceMembers = param.signupAllianceMembers;
            _signedCallback = param.signedCallback;
        }
        // The pool must be initialized before UpdateUI asks it for slots.
        _itemPool.Initialize(_itemPrefab, _itemRoot);
        // Read before OnSecondEvent runs, because that call may already have turned the label red.
        _signupFeeTextColor = _signupNeedGoldAmount.color;
        AddEventHandler();
        // Refreshes once right away so the labels don't wait for the first tick; UpdateUI then
        // builds the member list.
        OnSecondEvent(0);
        UpdateUI();
    }
    public override void OnHide(UIControler.UIParameter orgParam) {
        base.OnHide(orgParam);
        ClearData();
        RemoveEventHandler();
    }

    public void OnCloseBtnPressed() {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnSignUpBtnPressed() {
        // If the config entry is missing, the level check is skipped. Example: a minimum of 15 and
        // a stronghold at 12 show a toast with "15" and send no request.
        var configInfo = ConfigManager.inst.DB_GameConfig.GetData("abyss_sign_up_level_min");
        if (configInfo != null && configInfo.ValueInt > PlayerData.inst.CityData.mStronghold.mLevel) {
            var param = new Dictionary<string, string>();
            param.Add("0", configInfo.ValueInt.ToString());
            UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("stronghold_level_too_low_num", param), null, 4f);
            return;
        }
        Hashtable postData = new Hashtable();
        // Registers for the round after the current one, so a current round of 3 posts round 4.
        postData.Add("round", PitExplorePayload.Instance.CurrentActivityRound + 1);
        var port = MessageHub.inst.GetPortByAction("Abyss:register");
        port.SendRequest(postData,
            (bool ret, object data) => {
                // A failed request does nothing, and the popup stays open.
                if(ret) {
                    var msg = data as Hashtable;
                    PitExplorePayload.Instance.Decode(msg);
                    if(_signedCallback != null) {
                        _signedCallback(ret, data);
                    }
                    OnCloseBtnPressed();
                }
            }, true);
    }

    private void UpdateUI() {
        UpdateMainUI();
        UpdateLeftUI();
        UpdateSignupButtonStatus();
    }

    private void UpdateSignupButtonStatus() {
        // The button is found by searching upward from the fee label; if there is none, nothing
        // changes.
        var button = _signupNeedGoldAmount.transform.GetComponentInParent<UIButton>();
        if(button) {
            button.isEnabled = PitExplorePayload.Instance.CanSignup;
        }
    }

    private void UpdateMainUI() {
        _signupNeedGoldAmount.text = Utils.FormatThousands(PitExplorePayload.Instance.NeedGoldAmount2Signup.ToString());
        // Example: a fee of 1000 with 800 gold shows "1,000" in red, assuming FormatThousands
        // inserts separators.
        if(PlayerData.inst.userData.currency.gold < PitExplorePayload.Instance.NeedGoldAmount2Signup) {
            _signupNeedGoldAmount.color = Color.red;
        } else {
            _signupNeedGoldAmount.color = _signupFeeTextColor;
        }
        // NextRoundStartTime is added to the current server timestamp, so it acts as an offset
        // from now; the end time also adds the activity Duration.
        string startTime = Utils.GetTimeHHMM(Utils.FormatTimeForSystemSetting(PitExplorePayload.Instance.NextRoundStartTime + NetServerTime.inst.ServerTimestamp));
        string endTime = Utils.GetTimeHHMM(Utils.FormatTimeForSystemSetting(PitExplorePayload.Instance.NextRoundStartTime + PitExplorePayload.Instance.ActivityData.Duration + NetServerTime.inst.ServerTimestamp));
        _tempParam.Clear();
        _tempParam.Add("0", startTime + " - " + endTime);
        _nextSessionStartTime.text = ScriptLocalization.GetWithPara("event_fire_kingdom_next_round", _tempParam);
        _tempParam.Clear();
        // Shows the count against the cap, for example "12/50".
        _tempParam.Add("0", string.Format("{0}/{1}", _signupCount.ToString(), PitExplorePayload.Instance.SignupMaxMembers.ToString()));
        _nextSessionSignUpMembers.text = ScriptLocalization.GetWithPara("event_fire_kingdom_next_round_participants", _tempParam);
        _tempParam.Clear();
        // A null member list shows "0".
        _tempParam.Add("0", _signupAllianceMembers != null ? _signupAllianceMembers.Count.ToString() : "0");
        _nextSessionAllianceMembers.text = ScriptLocalization.GetWithPara("event_fire_kingdom_next_round_alliances_num", _tempParam);
    }

    private void UpdateLeftUI() {
        // Clears the existing slots first, so calling this again doesn't duplicate rows.
        ClearData();
        if(_signupAllianceMembers != null && _signupAllianceMembers.Count > 0) {
            // Only one uid other than the player's is checked. Find returns 0 when none matches,
            // so a list holding only the player skips the fetch. If that uid has no cached user
            // record, the member info is requested and the list is built in the callback.
            var uid = _signupAllianceMembers.Find(x => x != PlayerData.inst.uid);
            if(uid > 0) {
                var userData = DBManager.inst.DB_User.Get(uid);
                if(userData == null) {
                    Hashtable postData = new Hashtable();
                    postData.Add("alliance_id", PlayerData.inst.allianceId);
                    MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendLoader(postData, (bool ret, object data) => {
                        if (ret) {
                            CreateItemRenderer();
                            Reposition();
                        }
                    }, true, false);
                    // Returns so that Reposition runs only after the reply; if the request fails,
                    // no rows are created.
                    return;
                }
            }
            CreateItemRenderer();
        }
        Reposition();
    }

    private void CreateItemRenderer() {
        for(int i = 0; i < _signupAllianceMembers.Count; i++) {
            var userData = DBManager.inst.DB_User.Get(_signupAllianceMembers[i]);
            // Members with no cached user record are skipped, and so is everyone when the player
            // has no alliance data.
            if(userData != null && PlayerData.inst.allianceData != null) {
                // Formats the row as the acronym in brackets plus the name, so acronym "ABC" and
                // user "Bob" give "[ABC]Bob".
                var slot = CreateItemRenderer(string.Format("[{0}]{1}", PlayerData.inst.allianceData.allianceAcronym, userData.userName));
                _itemDict.Add(i, slot);
            }
        }
    }

    private void ClearData() {
        foreach(var item in _itemDict) {
            var go = item.Value.gameObject;
            go.SetActive(false);
            _itemPool.Release(go);
        }
        _itemDict.Clear();
        _itemPool.Clear();
    }

    /// <summary>
    /// Lays out the table, resets the scroll position, and toggles the scroll view off and on to
    /// run its disable/enable logic again.
    /// </summary>
    private void Reposition() {
        _table.repositionNow = true;
        _table.Reposition();
        _scrollView.ResetPosition();
        _scrollView.gameObject.SetActive(false);
        _scrollView.gameObject.SetActive(true);
    }

    private PitExploreSignUpSlot CreateItemRenderer(string applicant) {
        // Takes a pooled instance parented under the table so that Reposition lays it out.
        var go = _itemPool.AddChild(_table.gameObject);
        go.SetActive(true);
        var sc = go.GetComponent<PitExploreSignUpSlot>();
        sc.SetData(applicant);
        return sc;
    }

    /// <summary>
    /// The tick argument is ignored; only the fee color and the button state are refreshed each
    /// second.
    /// </summary>
    private void OnSecondEvent(int time) {
        UpdateMainUI();
        UpdateSignupButtonStatus();
    }

    private void AddEventHandler() {
        Oscillator.Instance.secondEvent += OnSecondEvent;
    }

    private void RemoveEventHandler() {
        Oscillator.Instance.secondEvent -= OnSecondEvent;
    }
}
