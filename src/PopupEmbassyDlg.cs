/*
 * Shows the embassy's reinforcement view, meaning troops that other players have sent to reinforce
 * this city. With no alliance only the join-alliance panel appears. Otherwise the summary tab
 * totals troops per unit type across reinforce marches in the reinforcing state and compares that
 * total with the embassy's capacity. The specific tab lists one slot bar per such march, but only
 * after an alliance member request succeeds. Slot bars call back into SendTroopHome and
 * OnExpandMarkClick, and while the dialog is enabled any march data change rebuilds whichever tab
 * curSelectedType records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = System.Collections.Hashtable;
using DB;
using System;
using UI;

public class PopupEmbassyDlg : Dialog
{
    /// <summary>
    /// Which tab is shown; OnMarchDataChanged rebuilds only summary and specific, so in
    /// joinAlliance march changes are ignored.
    /// </summary>
    protected enum SelectType
    {
        summary,
        specific,
        joinAlliance,
    }

    /// <summary>
    /// Inspector-assigned containers, tables and labels; orgSummaryEmbassySlot and
    /// orgEmbassySlotBar are templates cloned once per row.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public const string EMBASSY_ID_PRE = "embassy_";
        [HideInInspector]
        public bool moreInformationFlag;
        public Transform summaryContainer;
        public UIScrollView summaryScrollView;
        public UITable summaryTabel;
        public UILabel summaryTroopsTotalCount;
        public EmbassySlotBarDetail orgSummaryEmbassySlot;
        public Transform summaryNoReiforcementContainer;
        public UILabel summaryNoReinforceCount;
        public Transform summaryReiforcementContainer;
        public Transform specificContainer;
        public Transform specificTroopsContainer;
        public UIScrollView specificScorllView;
        public UITable specificToopsTable;
        public EmbassySlotBar orgEmbassySlotBar;
        public Transform tagContainer;
        public Transform TAB_summary;
        public Transform TAB_specific;
        public Transform JoinAllianceContainer;

    }
    [SerializeField]
    Panel panel;

    /// <summary>
    /// Set by each Select method and read by OnMarchDataChanged to decide what to rebuild.
    /// </summary>
    SelectType curSelectedType;
    /// <summary>
    /// Rebuilds the summary tab from local march data on every call, with no server request.
    /// </summary>
    public void SelectSummary()
    {
        curSelectedType = SelectType.summary;
        panel.tagContainer.gameObject.SetActive(true);
        panel.TAB_summary.gameObject.SetActive(true);
        panel.TAB_specific.gameObject.SetActive(false);
        panel.summaryContainer.gameObject.SetActive(true);
        panel.specificContainer.gameObject.SetActive(false);
        panel.JoinAllianceContainer.gameObject.SetActive(false);

        // Each id is looked up again, and a march counts only if its data exists, has a troop
        // dictionary and is in the reinforcing state.
        List<long> MarchIds = DBManager.inst.DB_March.GetTargetListByType(MarchData.MarchType.reinforce);
        panel.summaryReiforcementContainer.gameObject.SetActive(true);

        // Sums counts per unit key across marches: two marches holding 100 and 50 of the same unit
        // give 150 for that key, while troopsTotalCount adds every unit of every counted march.
        Dictionary<string, int> troopsRecord = new Dictionary<string, int>();

        int troopsTotalCount = 0;
        for (int i = 0; i < MarchIds.Count; i++)
        {
            MarchData data = DBManager.inst.DB_March.Get(MarchIds[i]);
            if (data != null && data.troopsInfo.troops != null)
            {
                if (data.state == MarchData.MarchState.reinforcing)
                {
                    foreach (var unit in data.troopsInfo.troops.Keys)
                    {
                        if (troopsRecord.ContainsKey(unit))
                        {
                            troopsRecord[unit] += data.troopsInfo.troops[unit].Count;
                        }
                        else
                        {
                            troopsRecord.Add(unit, data.troopsInfo.troops[unit].Count);
                        }
                        troopsTotalCount += data.troopsInfo.troops[unit].Count;
                    }
                }
            }
        }

        List<KeyValuePair<Unit_StatisticsInfo, int>> infoList = new List<KeyValuePair<Unit_StatisticsInfo, int>>();
        foreach (var key in troopsRecord.Keys)
        {
            // Unit keys with no config entry get no row but are still included in
            // troopsTotalCount.
            Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(key);
            if (info != null)
            {
                infoList.Add(new KeyValuePair<Unit_StatisticsInfo, int>(info, troopsRecord[key]));
            }
        }

        // Higher Troop_Tier comes first, and ties go to lower Priority first: tier 3 sorts before
        // tier 1, and within one tier Priority 1 sorts before Priority 2.
        infoList.Sort((KeyValuePair < Unit_StatisticsInfo, int > a, KeyValuePair < Unit_StatisticsInfo, int > b) => 
        {
            if (a.Key.Troop_Tier == b.Key.Troop_Tier)
            {
                return a.Key.Priority.CompareTo(b.Key.Priority);
            }
            else
            {
                return b.Key.Troop_Tier.CompareTo(a.Key.Troop_Tier);
            }
        });

        // Unity's Destroy takes effect at the end of the frame, so childCount stays stable in this
        // loop and the old rows still sit under the table this frame beside the new ones.
        for (int i = 0; i < panel.summaryTabel.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(panel.summaryTabel.transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < infoList.Count; i++)
        {
            GameObject go = NGUITools.AddChild(panel.summaryTabel.gameObject, panel.orgSummaryEmbassySlot.gameObject);
            // Rows are named slot_100, slot_101 and so on in sorted order.
            go.name = string.Format("slot_{0}", 100 + i);
            EmbassySlotBarDetail detail = go.GetComponent<EmbassySlotBarDetail>();
            detail.Setup(infoList[i].Key.ID, infoList[i].Value);
            detail.gameObject.SetActive(true);
        }

        // Capacity is the embassy's Benefit_Value_1 at the city's current embassy level, passed
        // through the benefit calculation; the same value feeds both the total label and the
        // empty-state label.
        CityData city = GameEngine.Instance.DBManager.DB_City.Get(PlayerData.inst.cityId);
        BuildingInfo embassyInfo = ConfigManager.inst.DB_Building.GetData("embassy", city.buildings.level_embassy);

        panel.summaryTroopsTotalCount.text = string.Format("{0}/{1}", Utils.ConvertNumberToNormalString(troopsTotalCount), ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)embassyInfo.Benefit_Value_1, "calc_city_reinforcement_capacity"));

        panel.summaryTabel.repositionNow = true;
        // A zero total hides the rows container and shows the empty-state container with "0 /
        // capacity".
        if (troopsTotalCount == 0)
        {
            panel.summaryNoReiforcementContainer.gameObject.SetActive(true);
            panel.summaryNoReinforceCount.text = string.Format("0 / {0}",Utils.ConvertNumberToNormalString(ConfigManager.inst.DB_BenefitCalc.GetFinalData((int)embassyInfo.Benefit_Value_1, "calc_city_reinforcement_capacity")));
            panel.summaryReiforcementContainer.gameObject.SetActive(false);
        }
        else
        {
            panel.summaryNoReiforcementContainer.gameObject.SetActive(false);
            panel.summaryReiforcementContainer.gameObject.SetActive(true);
        }
    }

    bool summeryScrollStoppedFlag = false;
    /// <summary>
    /// Requests a summary table reposition; when summeryScrollStoppedFlag is true it also removes
    /// itself from the specific scroll view's onStoppedMoving and clears the flag.
    /// </summary>
    void SelectSummeryScrollResetStoped()
    {
        panel.summaryTabel.repositionNow = true;
        if (summeryScrollStoppedFlag)
        {
            panel.specificScorllView.onStoppedMoving -= SelectSummeryScrollResetStoped;
            summeryScrollStoppedFlag = false;
        }
    }

    /// <summary>
    /// Repositions the specific table after a 0.1-second delay instead of at once; the argument is
    /// ignored, so expanding and collapsing behave the same.
    /// </summary>
    void OnExpandMarkClick(bool markExpanded)
    {
        Utils.ExecuteInSecs(0.1f, delegate {
            panel.specificToopsTable.repositionNow = true;
            panel.specificToopsTable.Reposition();
        });
    }

    /// <summary>
    /// Rebuilds the specific tab with one slot bar per reinforce march in the reinforcing state,
    /// and wires each bar's send-home and expand events back to this dialog.
    /// </summary>
    public void freshInfo()
    {
        List<long> MarchIds = DBManager.inst.DB_March.GetTargetListByType(MarchData.MarchType.reinforce);
        int i;
        // Children are hidden immediately because Destroy only takes effect later, which keeps old
        // bars from showing beside new ones this frame.
        for (i = 0; i < panel.specificToopsTable.transform.childCount; i++)
        {
            panel.specificToopsTable.transform.GetChild(i).gameObject.SetActive(false);
            UnityEngine.Object.Destroy(panel.specificToopsTable.transform.GetChild(i).gameObject);
        }

        int yOffset = 0;
        UIWidget slotWidget = panel.orgEmbassySlotBar.GetComponent<UIWidget>();
        // With a template height of 80, yOffset is 40, so bars start at y = -40, 40, 120, and so
        // on for i = 0, 1, 2; the delayed Reposition below then lays them out again.
        yOffset = (int)(slotWidget.height * 0.5f);

        for (i = 0; i < MarchIds.Count; i++)
        {
            // Ids from GetTargetListByType that are no longer in the database are skipped.
            MarchData march = DBManager.inst.DB_March.Get(MarchIds[i]);
            // Ids missing from the database or not in the reinforcing state get no bar.
            if (march != null && march.state == MarchData.MarchState.reinforcing)
            {
                GameObject go = NGUITools.AddChild(panel.specificToopsTable.gameObject, panel.orgEmbassySlotBar.gameObject);
                go.name = "slot_" + (1000 + i);
                go.transform.localPosition = new Vector3(0, (i * 2 - 1) * yOffset, 0);
                go.SetActive(true);
                EmbassySlotBar item = go.GetComponent<EmbassySlotBar>();
                item.onSendTroopsHomeClick += SendTroopHome;
                item.onExpandMarkClick += OnExpandMarkClick;
                // The shown index is i + 1 over the full id list, so skipped ids leave gaps in the
                // numbering.
                item.Setup(i + 1, MarchIds[i]);
            }
        }

        // After 0.05 seconds the table is laid out and the scroll view reset, so the list starts
        // at the top.
        Utils.ExecuteInSecs(0.05f, delegate {
            panel.specificToopsTable.repositionNow = true;
            panel.specificToopsTable.Reposition();
            panel.specificScorllView.ResetPosition();
        });
    }

    /// <summary>
    /// Switches panels at once, but bars are rebuilt only once Alliance:getAllianceMemberInfo
    /// succeeds; on failure the previous bars stay.
    /// </summary>
    public void SelectSpecific()
    {
        curSelectedType = SelectType.specific;
        panel.tagContainer.gameObject.SetActive(true);
        panel.TAB_summary.gameObject.SetActive(false);
        panel.TAB_specific.gameObject.SetActive(true);
        panel.summaryContainer.gameObject.SetActive(false);
        panel.specificContainer.gameObject.SetActive(true);
        panel.JoinAllianceContainer.gameObject.SetActive(false);

        Hashtable postData = new Hashtable();
        postData["alliance_id"] = PlayerData.inst.allianceId;
        MessageHub.inst.GetPortByAction("Alliance:getAllianceMemberInfo").SendRequest(postData, delegate (bool ret, object data)
        {
            if (ret)
            {
                freshInfo();
            }
        }, true);
    }


    /// <summary>
    /// Hides the tab bar and summary; no march data is loaded for this state.
    /// </summary>
    public void SelectJoinAlliance()
    {
        curSelectedType = SelectType.joinAlliance;
        panel.tagContainer.gameObject.SetActive(false);
        panel.summaryContainer.gameObject.SetActive(false);
        panel.specificContainer.gameObject.SetActive(true);
        panel.JoinAllianceContainer.gameObject.SetActive(true);
    }

    public void OnJoinAllianceClick()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", null, true, true, true);
    }

    public void OnHelpClick()
    {
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter() { id = "help_dragon_skill" });
    }

    /// <summary>
    /// Opens a yes/no confirmation; only "yes" posts City:sendEmbassyTroopsBack for this march, and
    /// the response has no callback here.
    /// </summary>
    public void SendTroopHome(long marchUid)
    {
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
        {
            setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
            title = Utils.XLAT("id_uppercase_confirm"),
            description = Utils.XLAT("embassy_reinforcement_send_back_description"),
            leftButtonText = Utils.XLAT("id_uppercase_no"),
            leftButtonClickEvent = null,
            rightButtonText = Utils.XLAT("id_uppercase_yes"),
            rightButtonClickEvent = delegate ()
            {
                Hashtable postDataTable = new Hashtable();
                postDataTable.Add("uid", PlayerData.inst.uid);
                postDataTable.Add("city_id", PlayerData.inst.cityId);
                postDataTable.Add("back_uid", marchUid);
                MessageHub.inst.GetPortByAction("City:sendEmbassyTroopsBack").SendRequest(postDataTable, null, true);
            }
        });
    }

    /// <summary>
    /// Same confirmation flow, but the request carries no back_uid and uses the all-troops action.
    /// </summary>
    public void SendAllTroopHome()
    {
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
        {
            setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
            title = Utils.XLAT("id_uppercase_confirm"),
            description = Utils.XLAT("embassy_reinforcement_send_back_description"),
            leftButtonText = Utils.XLAT("id_uppercase_no"),
            leftButtonClickEvent = null,
            rightButtonText = Utils.XLAT("id_uppercase_yes"),
            rightButtonClickEvent = delegate ()
            {
                Hashtable postDataTable = new Hashtable();
                postDataTable.Add("uid", PlayerData.inst.uid);
                postDataTable.Add("city_id", PlayerData.inst.cityId);
                MessageHub.inst.GetPortByAction("City:sendEmbassyAllTroopsBack").SendRequest(postDataTable, null, true);
            }
        });
    }

    #region buttonClick
    public void OnTagSummaryClick()
    {
        SelectSummary();
    }
    public void OnTagSpecificClick()
    {
        SelectSpecific();
    }

    public void ClickBackButton()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void ClickCloseButton()
    {
        UIManager.inst.CloseDlg();
    }
    #endregion
    public void OnSendAllTroopsHomeClick()
    {
        SendAllTroopHome();
    }

    /// <summary>
    /// The marchId is ignored; every change while on the specific tab sends another member-info
    /// request before rebuilding.
    /// </summary>
    public void OnMarchDataChanged(long marchId)
    {
        switch (curSelectedType)
        {
            case SelectType.summary:
                SelectSummary();
                break;
            case SelectType.specific:
                SelectSpecific();
                break;
        }
    }

    public void OnEnable()
    {
        DBManager.inst.DB_March.onDataChanged += OnMarchDataChanged;
    }

    public void OnDisable()
    {
        // Unsubscribing is skipped when the engine is unavailable, not ready or shutting down.
        if (GameEngine.IsAvailable && GameEngine.IsReady() && !GameEngine.IsShuttingDown)
        {
            DBManager.inst.DB_March.onDataChanged -= OnMarchDataChanged;
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // An alliance id of 0 is treated as not being in an alliance.
        if (PlayerData.inst.allianceId == 0)
        {
            SelectJoinAlliance();
        }
        else
        {
            SelectSummary();
            //请求相关的reinforce 
            Hashtable postData = new Hashtable();
            // Both uid and opp_uid are the player's own uid; the response is not handled here and
            // reaches the view only through march change events.
            postData["uid"] = PlayerData.inst.uid;
            postData["opp_uid"] = PlayerData.inst.uid;
            MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(postData, null, true);
        }
    }
}
