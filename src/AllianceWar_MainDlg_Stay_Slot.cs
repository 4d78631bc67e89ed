/*
 * Shows a rally march that stays at a target: the rally owner and member list, the target fortress
 * or temple, and a demolition progress bar. Setup stores the march id, fills the rally list's
 * shared static parameter object and hands it to the member list. It then points the target slot
 * at the march's target coordinate. While the slot is enabled, a once-per-second tick re-reads the
 * march and updates the bar, or hides it and has the alliance war manager reload.
 */
using System;
using UI;
using DB;
using UnityEngine;

public class AllianceWar_MainDlg_Stay_Slot : AllianceWar_MainDlg_Slot
{
    /// <summary>
    /// Extra setup value carrying the number of rally members shown by the member list.
    /// </summary>
    public class StaySlotParameter : SlotParameter
    {
        public int userCount;
    }

    [Serializable]
    public class Panel
    {
        public AllianceWar_TargetSlot targetSlot;
        public AllianceWar_MainDlg_RallyList memberList;
        public UISlider marchProgress;
        public UILabel marchProgressText;
    }

    protected class Data
    {
        public long marchId;
    }

    [SerializeField]
    protected Panel panel;

    protected Data data = new Data();

    public override void Setup(long id, SlotParameter param)
    {
        // Any other parameter type, or null, makes Setup do nothing, and the marchId from any
        // earlier call is kept.
        StaySlotParameter castParam = param as StaySlotParameter;

        if (castParam != null)
        {
            data.marchId = id;

            MarchData marchData = DBManager.inst.DB_March.Get(id);
            UserData userData = DBManager.inst.DB_User.Get(marchData.ownerUid);
            AllianceData allianceData = DBManager.inst.DB_Alliance.Get(marchData.ownerAllianceId);

            // The rally list parameters are a shared static object. The portrait, name and icon
            // are reset here, so a user not found does not keep earlier values.
            AllianceWar_MainDlg_RallyList.param.ResetOwner();
            if (userData != null)
            {
                if (allianceData != null)
                {
                    AllianceWar_MainDlg_RallyList.param.ownerName = string.Format("[{0}]{1}", allianceData.allianceAcronym, userData.userName);
                }
                else
                {
                    AllianceWar_MainDlg_RallyList.param.ownerName = userData.userName;
                }
                AllianceWar_MainDlg_RallyList.param.ownerPortrait = userData.portrait;
                AllianceWar_MainDlg_RallyList.param.ownerCustomIconUrl = userData.Icon;
            }

            AllianceWar_MainDlg_RallyList.param.memberCount = castParam.userCount;
            // These fixed values set the list to member mode, attack rally, with joining turned
            // off.
            AllianceWar_MainDlg_RallyList.param.canJoin = false;
            AllianceWar_MainDlg_RallyList.param.isAttack = true;
            AllianceWar_MainDlg_RallyList.param.rallyType = AllianceWar_MainDlg_RallyList.Params.RallyListType.MEMBER;

            panel.memberList.Setup(AllianceWar_MainDlg_RallyList.param);

            AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(marchData.targetLocation);
            // A fortress at the target coordinate is shown as that fortress; any other coordinate
            // is shown as a temple.
            if (fortressData != null)
            {
                panel.targetSlot.SetFortress(fortressData.fortressId);
            }
            else
            {
                panel.targetSlot.TempSetTemple(marchData.targetLocation);
            }

            // Fills the progress bar at once instead of waiting for the first tick.
            OnSecond(NetServerTime.inst.ServerTimestamp);

        }
    }

    public void OnDetailClick()
    {

    }

    public virtual void OnSecond(int timeStamp)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);

        // The bar is shown only while the march is demolishing a fortress.
        if (marchData != null && marchData.state == MarchData.MarchState.demolishing_fortress)
        {
            panel.marchProgress.gameObject.SetActive(true);
            panel.marchProgressText.text = string.Format("{0} {1}", Utils.XLAT("war_rally_fortress_being_destroyed"), Utils.FormatTime1(marchData.endTime - timeStamp));
            // Example: startTime 1000, timeStamp 1030 and a 120-second duration give 30 / 120 =
            // 0.25, and the label shows 90 seconds left from endTime.
            panel.marchProgress.value = (timeStamp - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            panel.marchProgress.gameObject.SetActive(false);
            // While the slot stays enabled and the march is missing or not demolishing, this
            // reload runs on every tick, once per second.
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }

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

    public void Reset()
    {
        GameObject obj = transform.Find("TargetSlot").gameObject;
        panel.targetSlot = obj.GetComponent<AllianceWar_TargetSlot>();
        // The child components' own Reset is called too, so their panel references are filled in
        // the same pass.
        panel.targetSlot.Reset();

        obj = transform.Find("Container").gameObject;
        panel.memberList = obj.GetComponent<AllianceWar_MainDlg_RallyList>();
        panel.memberList.Reset();

        obj = transform.Find("Background/MarchTimer").gameObject;
        panel.marchProgress = obj.GetComponent<UISlider>();

        obj = transform.Find("Background/MarchTimer/Exp").gameObject;
        panel.marchProgressText = obj.GetComponent<UILabel>();

        obj = transform.Find("Background/ClickIcon").gameObject;
        UIEventTrigger trigger = obj.GetComponent<UIEventTrigger>();
        // Clearing first makes repeated Reset calls leave a single click handler instead of
        // stacking duplicates.
        trigger.onClick.Clear();
        trigger.onClick.Add(new EventDelegate(OnDetailClick));
    }
}
