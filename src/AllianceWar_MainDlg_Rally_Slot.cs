/*
 * Shows one rally row: the attacking side in the upper rally list, the defending side in the lower
 * one, a target slot, and a timer bar. Setup reads the rally and the alliance war manager's entry
 * for the same id, fills the shared RallyList param once per list and calls Setup on each list,
 * then draws the timer. While enabled, the slot redraws each second through RefreshTime, which
 * switches on the rally state and asks the manager to reload once the rally is fighting or gone. A
 * click opens the rally detail dialog when the rally is in the player's current kingdom.
 */
using UnityEngine;
using System;
using DB;
using UI;

public class AllianceWar_MainDlg_Rally_Slot : AllianceWar_MainDlg_Slot
{
    [SerializeField]
    protected Panel panel;
    protected Data data = new Data();

    #region Public API
    /// <summary>
    /// Skipped once OnDestroy has set IsDestroy, so a destroyed row is not written to. Setup needs
    /// both the rally and its war entry, and the member counts come from the war entry.
    /// </summary>
    public override void Setup(long rallyId)
    {
        if (IsDestroy) return;

        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        AllianceWarManager.WarData warData = PlayerData.inst.allianceWarManager.GetData(rallyId);
        if (rallyData != null && warData != null)
        {
            data.rallyId = rallyId;

            // Order matters only through the shared param: each list method resets and refills it
            // before its own Setup, so neither list sees the other side's owner.
            SetupAboveList(rallyData, rallyData.ownerUid, rallyData.ownerAllianceId, warData.rallyCount);
            SetupBelowList(rallyData, rallyData.targetUid, rallyData.targetAllianceId, warData.defenseCount);
            SetupTargetSlot(rallyData);
            RefreshTime();
        }
    }
    #endregion

    #region Implementation
    /// <summary>
    /// Attacker side: canJoin and isAttack are true, so member slots use the attacker icon and
    /// spare slots stay visible as join slots.
    /// </summary>
    protected virtual void SetupAboveList(RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        UserData userData = DBManager.inst.DB_User.Get(uid);
        AllianceData alData = DBManager.inst.DB_Alliance.Get(allianceId);

        // Reset first so a missing user does not inherit the previous row's portrait, name or icon
        // through the shared param.
        AllianceWar_MainDlg_RallyList.param.ResetOwner();
        if (userData != null)
        {
            if (alData != null)
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", alData.allianceAcronym, userData.userName);
            else
                AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
            AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
            AllianceWar_MainDlg_RallyList.param.ownerCustomIconUrl = userData.Icon;
        }
        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = true;
        AllianceWar_MainDlg_RallyList.param.isAttack = true;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.aboveList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    /// <summary>
    /// Defender side: canJoin is false, so spare slots are hidden, and member slots use the
    /// defender icon.
    /// </summary>
    protected virtual void SetupBelowList(RallyData rallyData, long uid, long allianceId, int memberCount)
    {
        UserData userData = DBManager.inst.DB_User.Get(uid);
        AllianceData alData = DBManager.inst.DB_Alliance.Get(allianceId);

        AllianceWar_MainDlg_RallyList.param.ResetOwner();
        if (userData != null)
        {
            if (alData != null)
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", alData.allianceAcronym, userData.userName);
            }
            else if (WonderUtils.IsWonderTower(rallyData.location) || WonderUtils.IsWonder(rallyData.location))
            {
                // Wonder has no alliance data.
                AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", PlayerData.inst.allianceData.allianceAcronym, userData.userName);
            }
            else
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
            }

            AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
            AllianceWar_MainDlg_RallyList.param.ownerCustomIconUrl = userData.Icon;
        }

        // A target with a zero or negative user id gets a wonder tower or wonder name, which
        // replaces any name set above. For any other location without a uid, the name stays empty
        // from ResetOwner.
        if (uid <= 0)
        {
            if (WonderUtils.IsWonderTower(rallyData.location))
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = WonderUtils.GetWonderTowerName((int)WonderUtils.GetWonderTowerID(rallyData.location));
            }
            else if (WonderUtils.IsWonder(rallyData.location))
            {
                AllianceWar_MainDlg_RallyList.param.ownerName = Utils.XLAT("throne_wonder_name");
            }
        }

        AllianceWar_MainDlg_RallyList.param.memberCount = memberCount;
        AllianceWar_MainDlg_RallyList.param.canJoin = false;
        AllianceWar_MainDlg_RallyList.param.isAttack = false;
        AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;
        panel.belowList.Setup(AllianceWar_MainDlg_RallyList.param);
    }

    protected virtual void SetupTargetSlot(RallyData rallyData)
    {
        panel.targetSlot.Setup(rallyData.rallyId, 80f, true);
    }

    /// <summary>
    /// Reads the rally again on every call, so state changes show without a new Setup. A state
    /// other than the three handled leaves the bar as it was last drawn.
    /// </summary>
    protected virtual void RefreshTime()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
        if (rallyData != null)
        {
            if (rallyData.state == RallyData.RallyState.waitRallying)	//In rallying
            {
                panel.rallyProgress.gameObject.SetActive(true);
                // Example: a wait that started at 5000 and lasts 600 seconds (oneOverTimeDuration
                // 1/600) gives 0.25 at server time 5150, with 450 seconds left shown.
                panel.rallyProgress.value = rallyData.waitTimeDuration.oneOverTimeDuration * (NetServerTime.inst.ServerTimestamp - rallyData.waitTimeDuration.startTime);
                panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_rallying"), Utils.FormatTime1(rallyData.waitTimeDuration.endTime - NetServerTime.inst.ServerTimestamp));
            }
            else if (rallyData.state == RallyData.RallyState.attacking)
            {
                panel.rallyProgress.gameObject.SetActive(true);

                // While attacking, progress follows the rally's march. If that march is not
                // loaded, the bar stays shown with its previous value and text.
                MarchData marchData = DBManager.inst.DB_March.Get(rallyData.rallyMarchId);
                if (marchData != null)
                {
                    panel.rallyProgress.value = marchData.timeDuration.oneOverTimeDuration * (NetServerTime.inst.ServerTimestamp - marchData.startTime);
                    panel.rallyProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime1(marchData.endTime - NetServerTime.inst.ServerTimestamp));
                }
            }
            else if (rallyData.state == RallyData.RallyState.waitAttacking)	//In fighting
            {
                panel.rallyProgress.gameObject.SetActive(false);
                // Fighting has no timer, so the list is reloaded. This repeats each second for as
                // long as the state lasts.
                PlayerData.inst.allianceWarManager.LoadDatas();
            }
        }
        else
        {
            // The rally is no longer in the database, so the war list is reloaded.
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }
    #endregion

    #region Events
    /// <summary>
    /// Blocked with a four-second toast when the rally's kingdom differs from the player's current
    /// world. Otherwise it opens the detail dialog keyed by the rally id.
    /// </summary>
    public virtual void OnDetailClick()
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(data.rallyId);
        if (rallyData != null)
        {
            Coordinate pos = rallyData.location;
            if (pos.K != PlayerData.inst.userData.current_world_id)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_alliance_rally_in_other_kingdom"), null, 4f, false);
                return;
            }

            AllianceRallyDetailPopUp.Parameter param = new AllianceRallyDetailPopUp.Parameter();
            param.data_id = data.rallyId;
            UIManager.inst.OpenDlg("Alliance/AllianceRallyDetialDlg", param, true, true, true);
        }
    }

    /// <summary>
    /// The tick's timestamp is ignored, because RefreshTime reads server time itself.
    /// </summary>
    public void OnSecond(int timeStamp)
    {
        RefreshTime();
    }
    
    /// <summary>
    /// Paired with OnDisable so that hidden rows stop refreshing.
    /// </summary>
    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Set only by OnDestroy and checked at the top of Setup.
    /// </summary>
    protected bool IsDestroy {get; set;}
    void OnDestroy() { IsDestroy = true; }

    /// <summary>
    /// Editor Reset: binds the target slot and both rally lists and resets each in turn, binds the
    /// timer widgets, and rewires the click icon after clearing its old handlers.
    /// </summary>
    public void Reset()
    {
        GameObject go = transform.Find("TargetSlot").gameObject;
        panel.targetSlot = go.GetComponent<AllianceWar_TargetSlot>();
        panel.targetSlot.Reset();
        
        go = transform.Find("AboveContainer").gameObject;
        panel.aboveList = go.GetComponent<AllianceWar_MainDlg_RallyList>();
        panel.aboveList.Reset();
        
        go = transform.Find("BelowContainer").gameObject;
        panel.belowList = go.GetComponent<AllianceWar_MainDlg_RallyList>();
        panel.belowList.Reset();
        
        go = transform.Find("Background/MarchTimer").gameObject;
        panel.rallyProgress = go.GetComponent<UISlider>();
        
        go = transform.Find("Background/MarchTimer/Exp").gameObject;
        panel.rallyProgressText = go.GetComponent<UILabel>();

        go = transform.Find("Background/ClickIcon").gameObject;
        UIEventTrigger eventTrigger = go.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Clear();
        eventTrigger.onClick.Add(new EventDelegate(OnDetailClick));
    }

    #endregion

    #region Inter class
    /// <summary>
    /// Runtime ids for this row; rallyId drives the refreshes and the detail click.
    /// </summary>
    protected class Data
    {
        public long rallyId;
        public long marchId;
    }

    [System.Serializable]
    protected class Panel
    {
        public AllianceWar_TargetSlot targetSlot;
        public AllianceWar_MainDlg_RallyList aboveList;
        public AllianceWar_MainDlg_RallyList belowList;
        public UISlider rallyProgress;
        public UILabel rallyProgressText;
    }
    #endregion
}
