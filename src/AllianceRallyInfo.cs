/*
 * Fills a rally summary panel from a RallyInfoData: the target slot, the leader name, the member
 * count, the troop text, the progress bar, and which of the reinforce, disband and recall buttons
 * show. SetData stores the data, redraws, and subscribes to a once-per-second tick and to rally
 * and march database change events. The tick updates only the progress and the disband/recall
 * pair, while change events reset the data and redraw everything. The tick and march handlers
 * unsubscribe once the component is destroyed, and Clear unsubscribes directly. The button
 * callbacks recall or cancel the rally through the march system, or open the march allocation
 * dialog to reinforce.
 */
using System.Collections.Generic;
using System;
using DB;
using UI;
using UnityEngine;
using I2.Loc;

public class AllianceRallyInfo : MonoBehaviour
{
    public AllianceWar_TargetSlot slot;
    public UILabel leaderLabel;
    public UILabel leaderName;
    public UILabel numberLabel;
    public UILabel number;
    public UILabel troopsLabel;
    public UILabel troopsCount;
    public UIButton reinforceBt;
    public UIButton disband;
    public UIButton callbackBt;

    public UIProgressBar progressBar;
    public UILabel progresslabel;

    public UISprite attakBg;
    public UISprite defenseBg;

    private long rally_id;//聚集的ID

    #region AdaptVersion
    public void SetRally(long rally_id)
    {
    }

    /// <summary>
    /// Set only by SetData; every redraw and event handler reads it, so SetData must run before any
    /// of them.
    /// </summary>
    private RallyInfoData Data { get; set; }

    public void SetData(RallyInfoData data)
    {
        Data = data;
        RefreshFromData();
        AddEventHandler();
    }
    #endregion
    /// <summary>
    /// Set in OnDestroy. The tick and march handlers check it on their next call and unsubscribe,
    /// because the events can still hold delegates to this destroyed component.
    /// </summary>
    private bool IsDestroy { get; set; }
    private void OnDestroy()
    {
        IsDestroy = true;
    }
    private void RefreshFromData()
    {
        #region AdaptVersion
        string cityName = string.Empty;
        DB.UserData userdata = null;
        DB.AllianceData adata = null;
        List<MarchData> list = new List<MarchData>();
        long targetCityId = 0;
        long uid = 0;

        NGUITools.SetActive(reinforceBt.gameObject, false);
        NGUITools.SetActive(disband.gameObject, false);
        NGUITools.SetActive(callbackBt.gameObject, false);

        // Knight rallies describe their target through KnightRallyInfoData. A building target is a
        // fortress found by ID or a temple found by location, and any other building type leaves
        // the slot as it was. With no building, a positive target city ID shows that city, and
        // anything else shows an empty slot.
        if (Data.Type == RallyInfoData.RallyDataType.Knight)
        {
            KnightRallyInfoData knightData = Data as KnightRallyInfoData;
            if (knightData != null)
            {
                if (knightData.BuildData != null)
                {
                    switch (knightData.BuildData.Type)
                    {
                        case RallyBuildingData.DataType.Fortress:
                            slot.SetFortress(knightData.BuildData.ID);
                            break;
                        case RallyBuildingData.DataType.Temple:
                            slot.TempSetTemple(knightData.BuildData.Location);
                            break;
                    }
                }
                else if (knightData.TargetCityID > 0)
                {
                    slot.SetCity(knightData.TargetCityID);
                }
                else
                {
                    slot.SetEmpty();
                }
            }
            else
            {
                slot.SetEmpty();
            }
        }
        else
        {
            // Other rallies look up their RallyData by DataID and choose the height passed to
            // slot.Setup. A boss that is found gives -75, a boss ID with no boss record or a
            // wonder gives 65, a wonder tower gives -70, and a known city gives 20. A RAB rally
            // with a boss, a missing rally or an unknown city keeps 0.
            RallyData rallyData = DBManager.inst.DB_Rally.Get(Data.DataID);
            float height = 0;
            if (rallyData != null)
            {
                if (rallyData.bossId != 0)
                {
                    if (rallyData.type != RallyData.RallyType.TYPE_RALLY_RAB)
                    {
                        WorldBossData bossData = DBManager.inst.DB_WorldBossDB.Get(rallyData.bossId);
                        //GvE
                        if (bossData != null)
                        {
                            height = -75f;
                        }
                        else
                        {
                            height = 65;
                        }
                    }
                }
                else if (WonderUtils.IsWonder(rallyData.location))
                {
                    height = 65;
                }
                else if (WonderUtils.IsWonderTower(rallyData.location))
                {
                    height = -70;
                }
                else
                {

                    CityData cityData = DBManager.inst.DB_City.Get(rallyData.targetCityId);
                    if (cityData != null)
                    {
                        height = 20;
                    }
                }
            }
            slot.Setup(Data.DataID, height, false);
        }
        slot.SetLayer("NGUI");

        // All five toggles are reset so each redraw starts hidden and only the branch below turns
        // things back on. Without this, a button shown for an earlier state would stay visible
        // after the data changes.
        NGUITools.SetActive(attakBg.gameObject, false);
        NGUITools.SetActive(defenseBg.gameObject, false);
        NGUITools.SetActive(disband.gameObject, false);
        NGUITools.SetActive(reinforceBt.gameObject, false);
        NGUITools.SetActive(callbackBt.gameObject, false);

        list = Data.MarchList;

        number.text = Data.JoinNum;
        troopsCount.text = Data.TroopsInfo;
        leaderName.text = Data.LeaderName;
        // A defense shows its background and offers reinforce only to players who have not joined.
        // An attack shows disband or recall only to the rally owner, and only one of the two at a
        // time.
        if (Data.IsDefense)
        {
            NGUITools.SetActive(defenseBg.gameObject, true);
            NGUITools.SetActive(reinforceBt.gameObject, !Data.IsJoined);
        }
        else
        {
            NGUITools.SetActive(attakBg.gameObject, true);
            //Data.IsCallBack为true 的时候表示任务已经结束，disbandBt也会变成hide了
            if (!(Data.IsDefense) && Data.IsMyRally)
            {
                NGUITools.SetActive(disband.gameObject, !Data.IsCallBack);
                NGUITools.SetActive(callbackBt.gameObject, Data.IsCallBack);
            }
        }
        //以守代攻
        if (Data.IsDefense)
        {
            leaderLabel.text = ScriptLocalization.Get("war_rally_defense_leader_name", true);
            numberLabel.text = ScriptLocalization.Get("war_rally_defense_members_name", true);
            troopsLabel.text = ScriptLocalization.Get("war_rally_troops_name", true);
        }
        //进攻
        else
        {
            leaderLabel.text = ScriptLocalization.Get("war_rally_war_leader_name", true);
            numberLabel.text = ScriptLocalization.Get("war_rally_war_members_name", true);
            troopsLabel.text = ScriptLocalization.Get("war_rally_troops_name", true);
        }
        // Also reapplies the disband/recall pair, so a redraw and a tick always agree on those two
        // buttons.
        RefreshProgresssFromData();
        #endregion
    }

    /// <summary>
    /// Called on each tick after Data.Refresh and at the end of every full redraw. It recomputes
    /// the bar and its text, and it re-toggles disband/recall because IsCallBack can change between
    /// full redraws.
    /// </summary>
    private void RefreshProgresssFromData()
    {
        progressBar.value = Data.ProgressValue;
        progresslabel.text = Data.ProgressContent;
        if (!(Data.IsDefense) && Data.IsMyRally)
        {
            NGUITools.SetActive(disband.gameObject, !Data.IsCallBack);
            NGUITools.SetActive(callbackBt.gameObject, Data.IsCallBack);
        }
    }
    #region logic
    public void OnCallBackRally()
    {
        // On completion the handler closes the current dialog.
        GameEngine.Instance.marchSystem.RecallRally(Data.DataID, OnCallBackRallyHandler);
    }

    private void OnCallBackRallyHandler()
    {
        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// SetData subscribes again on each call, so calling it twice without Clear in between adds
    /// every handler twice.
    /// </summary>
    public void Clear()
    {
        RemoveEventHandler();
    }
    #endregion

    #region Eventhandler adapt version

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += Process;
        DBManager.inst.DB_Rally.onRallyDataChanged += RallyDataChanged;
        DBManager.inst.DB_March.onDataChanged += OnMarchDataChanged;
    }

    void RallyDataChanged(long rallyId)
    {
        // Only changes to this rally trigger a reset and full redraw.
        if (rallyId == Data.DataID)
        {
            Data.Reset();
            RefreshFromData();
        }
    }
    void OnMarchDataChanged(long marchId)
    {
        if (IsDestroy)
        {
            RemoveEventHandler();
            return;
        }
        // Any march change, whatever its ID, triggers a reset and full redraw.
        Data.Reset();
        RefreshFromData();
    }

    private void Process(int time)
    {
        if (IsDestroy)
        {
            RemoveEventHandler();
            return;
        }
        // Each tick refreshes only the time-dependent parts of the data, not the whole record as
        // Reset does.
        Data.Refresh();
        RefreshProgresssFromData();
    }
    private void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
        DBManager.inst.DB_Rally.onRallyDataChanged -= RallyDataChanged;
        DBManager.inst.DB_March.onDataChanged -= OnMarchDataChanged;
    }
    #endregion

    #region logic
    public void OnCancelRallyClick()
    {
        // The confirmation popup sets no handler for the left button. The right button cancels the
        // rally by its ID and returns to the previous dialog.
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter()
        {
            title = ScriptLocalization.Get("id_uppercase_confirm", true),
            description = ScriptLocalization.Get("war_rally_disband_confirmation", true),
            leftButtonClickEvent = null,
            rightButtonClickEvent = delegate ()
            {
                GameEngine.Instance.marchSystem.CancelRally(Data.DataID);
                UIManager.inst.BackToPreDlg();
            }
        });
    }
    #endregion

    #region ForSoldier
    public void OnReinforceHandler()
    {
        // Every reinforcement target field comes from Data, so the allocation dialog opens aimed
        // at this rally's defended target.
        UIManager.inst.OpenDlg("MarchAllocDlg", new MarchAllocDlg.Parameter() { marchType = Data.ReinforceMarchType, location = Data.ReinforceLocation, targetUid = Data.TargetID, targetCityId = Data.TargetCityID, desTroopCount = Data.DesTroopCount }, true);
    }
    #endregion
}
