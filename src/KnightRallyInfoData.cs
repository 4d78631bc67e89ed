/*
 * Fills the shared rally display fields for a march that reinforces a player or an alliance
 * building, in two passes through Prepare. The first pass starts an async load of the target's
 * troop cap, either through the building's Ready or through a "PVP:getReinforceList" request
 * answered in OnReinforceDataFresh; both paths end in Refresh. A later pass reads the march, user,
 * alliance and city records to set the leader name, march list and troop totals. Process turns the
 * march's start and end times into a progress value and label.
 */
using System;
using UnityEngine;
using DB;
using System.Collections;

public class KnightRallyInfoData : RallyInfoData
{
    private bool isReady = false;
    private RallyBuildingData buildData = null;
    public KnightRallyInfoData() : base()
    {

    }

    /// <summary>
    /// When the request fails or a key is missing, both counts stay 0, so MaxCount and RemainCount
    /// become 0. With capacity 5000 and troops_amount 3200, RemainCount is 1800. Refresh runs in
    /// every case.
    /// </summary>
    public void OnReinforceDataFresh(bool result, object orgData)
    {
        long amount = 0;
        long capacity = 0;
        if (result)
        {
            var data = orgData as Hashtable;
            if (data.ContainsKey("capacity_info"))
            {
                data = data["capacity_info"] as Hashtable;
                if (data != null)
                {
                    if (data.ContainsKey("troops_amount"))
                    {
                        amount = int.Parse(data["troops_amount"].ToString());
                    }
                    if (data.ContainsKey("capacity"))
                    {
                        capacity = int.Parse(data["capacity"].ToString());
                    }
                }
            }
        }
        MaxCount = capacity;
        RemainCount = capacity - amount;
        Refresh();
    }


    public RallyBuildingData BuildData
    {
        get
        {
            return this.buildData;
        }
    }

    protected override void Prepare()
    {
        MarchData marchdataValue = DBManager.inst.DB_March.Get(DataID);
        if (marchdataValue == null)
        {
            DispatchPrepareFail();
            return;
        }
        UserData userData = DBManager.inst.DB_User.Get(marchdataValue.targetUid);
        AllianceData allianceValue = DBManager.inst.DB_Alliance.Get(marchdataValue.targetAllianceId);
        CityData cityValue = DBManager.inst.DB_City.Get(marchdataValue.targetCityId);
        // Looks up the building at the march's end point; null means no fortress or temple stands
        // there.
        this.buildData = RallyBuildingData.Create(marchdataValue.endLocation.X, marchdataValue.endLocation.Y);
        // On the first pass, marks the object ready, starts the cap load and returns without
        // filling fields. If the target is neither a building nor a known user, nothing is
        // requested.
        if (!this.isReady)
        {
            isReady = true;
            if (this.buildData != null)//建筑行军
            {
                this.TargetIsAllianceBuild = true;
                this.buildData.Ready(() => { Refresh(); });

            }
            else if (userData != null)//玩家行军
            {
                Hashtable postData = new Hashtable();
                postData["uid"] = PlayerData.inst.uid;
                postData["opp_uid"] = marchdataValue.targetUid;
                MessageHub.inst.GetPortByAction("PVP:getReinforceList").SendRequest(postData, OnReinforceDataFresh, true);
            }
            return;
        }
        if (cityValue != null)
        {
            this.ReinforceLocation = cityValue.cityLocation;
        }
        this.TargetID = marchdataValue.targetUid;
        Type = RallyDataType.Knight;
        this.TargetCityID = marchdataValue.targetCityId;
        ReinforceMarchType = MarchAllocDlg.MarchType.reinforce;
        // The target player's reinforcement marches are the default; a building target replaces
        // the list, location, march type and cap.
        MarchList = DBManager.inst.DB_March.GetReinforceByUid(marchdataValue.targetUid);
        if (this.buildData != null)//建筑行军
        {
            ReinforceMarchType = this.buildData.ReinforceMarchType;
            this.ReinforceLocation = this.buildData.Location;
            this.MarchList = this.buildData.MarchList;
            this.MaxCount = this.buildData.MaxCount;
        }

        // The leader name is "[acronym] name" when the target alliance is known. It uses the
        // user's name, or the building's name when there is no user.
        if (userData != null)
        {
            if (allianceValue != null)
                this.LeaderName = "[" + allianceValue.allianceAcronym + "] " + userData.userName;
            else
                this.LeaderName = userData.userName;
        }
        else if (this.buildData != null)
        {
            if (allianceValue != null)
                this.LeaderName = "[" + allianceValue.allianceAcronym + "] " + this.buildData.BuildName;
            else
                this.LeaderName = this.buildData.BuildName;
        }
        // Sums the troops of every listed march: marches of 1200 and 800 with a cap of 5000 give
        // "2000/5000".
        long totalCount = 0;
        foreach (var item in MarchList)
        {
            MarchData data = item as MarchData;
            totalCount += data.troopsInfo.totalCount;
        }
        TroopsInfo = totalCount.ToString() + "/" + MaxCount.ToString();
        // IsJoined is true when the player is the one being reinforced.
        this.IsJoined = marchdataValue.targetUid == PlayerData.inst.uid;
        this.CanJoin = true;
        this.IsCallBack = false;
        this.JoinNum = MarchList.Count.ToString();
        this.EmptySlot = 0;
        this.IsDefense = true;
        this.IsInit = true;
    }

    /// <summary>
    /// The cap shown in TroopsInfo; the reinforce reply sets it for player targets and the building
    /// sets it for building targets.
    /// </summary>
    private long MaxCount
    {
        get;
        set;
    }
    /// <summary>
    /// Progress is elapsed time over total march time: with start 1000, end 1600 and server time
    /// 1300 it gives 0.5, with 300 seconds left.
    /// </summary>
    protected override void Process()
    {
        MarchData marchdataValue = DBManager.inst.DB_March.Get(DataID);
        this.CanJoin = false;
        this.IsCallBack = true;
        if (marchdataValue != null)
        {
            int maxTime = marchdataValue.endTime - marchdataValue.startTime;
            int curTime = NetServerTime.inst.ServerTimestamp - marchdataValue.startTime;
            float progress = (float)curTime / (float)maxTime;
            // Clamped, so progress rises from 0 toward 1 as the march nears arrival; a march past
            // its end time shows as rallied.
            progress = Mathf.Clamp01(progress);
            int remainTime = maxTime - curTime;
            if (progress < 1)
            {
                ProgressValue = progress;
                ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_marching", true) + " " + Utils.FormatTime(remainTime, false, false);
            }
            else
            {
                ProgressValue = 1;
                ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_uppercase_rallied", true);
            }
        }
    }
}
