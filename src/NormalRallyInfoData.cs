/*
 * Builds the rally panel data for a rally record, in stages driven by repeated Refresh calls. The
 * first Prepare call requests the war detail and returns; its callback calls Refresh, which runs
 * Prepare again. The next pass creates the building data, if any, and waits on its Ready callback.
 * The last pass fills the leader, type, marches, troop totals and reinforce target, then sets
 * IsInit. After that, each Refresh runs only Process, which updates the join flag and the progress
 * bar from the rally state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DB;

public class NormalRallyInfoData : RallyInfoData
{

	/// <summary>
	/// Set once the war detail load has been requested, so a later Prepare moves past that stage.
	/// </summary>
	bool isReady;
	RallyBuildingData buildData = null;
	/// <summary>
	/// Set once buildData.Ready has been called, so the building wait happens only once.
	/// </summary>
	bool buildReady = false;

	/// <summary>
	/// Called when the war detail arrives. IsInit is still false, so Refresh re-enters Prepare.
	/// </summary>
	void LoadDataCallBack(long rallyId)
	{
		Refresh();
	}

	public RallyBuildingData BuildData { get { return buildData; } }

	protected override void Prepare()
	{
		RallyData _RallyData = DBManager.inst.DB_Rally.Get(DataID);

		if (_RallyData == null)
		{
			// IsInit stays false, so the next Refresh tries Prepare again.
			DispatchPrepareFail();
			return;
		}

		IsDefense = _RallyData.IsDefense();
		OwerID = _RallyData.ownerUid;

		// Fetched on every pass but used only in the final pass, for the capacities.
		AllianceWarManager.WarData _WarData = PlayerData.inst.allianceWarManager.GetData(DataID);

		if (!isReady)
		{
			isReady = true;
			PlayerData.inst.allianceWarManager.LoadWarDetalData(DataID, _RallyData.ownerAllianceId, LoadDataCallBack);
			return;
		}
		if (buildData == null)
		{
			// The Create result may be null; in that case the building stage is skipped.
			buildData = RallyBuildingData.Create(_RallyData.rallyId);
		}
		if (buildData != null && !buildReady)
		{
			buildReady = true;
			buildData.Ready(Refresh);
			return;
		}

		AllianceData defenseAllianceData = null;
		CityData _DesCityData = DBManager.inst.DB_City.Get(_RallyData.targetCityId);

		UserData currentUserData = null;
		long totalCapcacity = 0;

		if (IsDefense)
		{
			currentUserData = DBManager.inst.DB_User.Get(_RallyData.targetUid);

			// If the defended target is not a user, the building owner stands in as the leader and
			// the target is marked as an alliance building.
			if (currentUserData == null)
			{
				long ownerid = 0;

				if (buildData != null)
				{
					ownerid = buildData.OwnerID;
					TargetIsAllianceBuild = true;
				}

				currentUserData = DBManager.inst.DB_User.Get(ownerid);
			}

			defenseAllianceData = DBManager.inst.DB_Alliance.Get(_RallyData.targetAllianceId);
			totalCapcacity = _WarData.defenseCapacity;
		}
		else
		{
			currentUserData = DBManager.inst.DB_User.Get(_RallyData.ownerUid);
			defenseAllianceData = DBManager.inst.DB_Alliance.Get(_RallyData.ownerAllianceId);
			totalCapcacity = _WarData.rallyCapacity;
		}
        if (_RallyData.type == RallyData.RallyType.TYPE_RALLY)
        {
            TargetID = _RallyData.targetUid;
            Type = RallyDataType.PVP;

            // A positive fortress id replaces the target user id as TargetID.
            if (_RallyData.fortressId > 0)
            {
                TargetID = _RallyData.fortressId;
            }

            // Any building data turns a plain rally into the Building type.
            if (buildData != null)
            {
                TargetIsAllianceBuild = true;
                Type = RallyDataType.Building;
            }
        }
        else if (_RallyData.type == RallyData.RallyType.TYPE_RALLY_GVE)
        {
            TargetID = _RallyData.rallyId;
            Type = RallyDataType.GVE;
        }
        else
        {
            TargetID = _RallyData.rallyId;
            Type = RallyDataType.RAB;
        }

		if (currentUserData != null)
		{
			if (defenseAllianceData != null)
			{
				// For example, acronym ABC and user Sam give "[ABC] Sam".
				LeaderName = "[" + defenseAllianceData.allianceAcronym + "] " + currentUserData.userName;
			}
			else
			{
				LeaderName = currentUserData.userName;
			}
		}
		else if (buildData != null)
		{
			if (defenseAllianceData != null)
			{
				LeaderName = "[" + defenseAllianceData.allianceAcronym + "] " + buildData.BuildName;
			}
			else
			{
				LeaderName = buildData.BuildName;
			}
		}
		// Both flags are set before SetMarchList, which relies on IsDefense and Type already being
		// resolved above.
		IsPrepare = true;
		IsInit = true;

		SetMarchList();
		long allMarchTroopCount = 0;
		for (int i = 0; i < MarchList.Count; i++)
		{
			MarchData march = MarchList[i];
			allMarchTroopCount += march.troopsInfo.totalCount;
		}

		JoinNum = MarchList.Count.ToString();
		// Shows the joined troop total over the capacity, with each number passed through
		// Utils.FormatThousands.
		TroopsInfo = Utils.FormatThousands(allMarchTroopCount.ToString()) + "/" + Utils.FormatThousands(totalCapcacity.ToString());
        TargetCityID = _RallyData.targetCityId;

		if (_DesCityData != null)
		{
			ReinforceLocation = _DesCityData.cityLocation;
		}

		ReinforceMarchType = MarchAllocDlg.MarchType.joinRally;

		if (IsDefense)
		{
			ReinforceMarchType = MarchAllocDlg.MarchType.reinforce;
			IsJoined = _RallyData.targetUid == PlayerData.inst.uid;

			if (buildData != null)
			{
				ReinforceMarchType = buildData.ReinforceMarchType;
				ReinforceLocation = buildData.Location;
				// Remaining space at the building, floored at -1. For example, capacity 5000 with
				// 5200 joined gives -200, which becomes -1.
				DesTroopCount = (int)(totalCapcacity - allMarchTroopCount);

				if (DesTroopCount < -1)
				{
					DesTroopCount = -1;
				}
			}

			// If no location was set, meaning both X and Y are 0, the rally's own location is used
			// instead.
			if (ReinforceLocation.X == 0)
			{
				if (ReinforceLocation.Y == 0)
				{
					ReinforceLocation = _RallyData.location;
				}
			}

			EmptySlot = 0;
		}
		else
		{
			CityData _MyCityData = DBManager.inst.DB_City.Get(_RallyData.ownerCityId);
			IsJoined = _RallyData.isJoined;
			// For example, 5 unlocked slots and 3 marches leave 2 empty slots.
			EmptySlot = _RallyData.unlockSlotNumber - MarchList.Count;

			if (_MyCityData != null)
			{
				ReinforceLocation = _MyCityData.cityLocation;
			}

			if (Type == RallyDataType.GVE)
			{
				ReinforceMarchType = MarchAllocDlg.MarchType.joinGveRally;
			}
			else if (Type == RallyDataType.RAB)
			{
				ReinforceMarchType = MarchAllocDlg.MarchType.joinRabRally;
			}
		}

		// Unlike DesTroopCount this is not clamped, so it can be negative when marches exceed
		// capacity.
		RemainCount = totalCapcacity - allMarchTroopCount;
	}

	int CompareMarch(MarchData a, MarchData b)
	{
		return a.marchId.CompareTo(b.marchId);
	}

	/// <summary>
	/// For defense, the reinforcements come from the target user or from the building's own list,
	/// depending on Type. For attack, the distinct marches are collected from the joined slots,
	/// skipping march ids of 0 or less and marches that cannot be found. The result is sorted by
	/// ascending march id.
	/// </summary>
	void SetMarchList()
	{
		RallyData _RallyData = DBManager.inst.DB_Rally.Get(DataID);

		if (IsDefense)
		{
			switch (Type)
			{
				case RallyDataType.PVP:
				case RallyDataType.GVE:
				case RallyDataType.RAB:
					MarchList = DBManager.inst.DB_March.GetReinforceByUid(_RallyData.targetUid);
					break;
				case RallyDataType.Building:
					MarchList = buildData.MarchList;
					break;
			}
		}
		else
		{
			List<MarchData> marchs = new List<MarchData>();

			foreach (var slot in _RallyData.slotsInfo_joined.Values)
			{
				if (slot.marchId > 0)
				{
					MarchData march = DBManager.inst.DB_March.Get(slot.marchId);

					if (march != null && !marchs.Contains(march))
					{
						marchs.Add(march);
					}
				}
			}
			MarchList = marchs;
		}

		MarchList.Sort(CompareMarch);
	}

	protected override void Process()
	{
		RallyData _RallyData = DBManager.inst.DB_Rally.Get(DataID);

		// Reset on every pass; only the rallying state sets it to true.
		CanJoin = false;
		switch (_RallyData.state)
		{
			case RallyData.RallyState.waitRallying:
				CanJoin = true;

				// Remaining wait in seconds, floored at 0 so the bar never goes past full.
				int last_time = _RallyData.waitTimeDuration.endTime - Oscillator.Instance.ServerTime.ServerTimestamp;
				if (last_time < 0)
				{
					last_time = 0;
				}

				// Progress is 1 minus the remaining time times oneOverTimeDuration. For example,
				// with 60 seconds left and a factor of 1/300, the value is 0.8.
				ProgressValue = 1 - last_time * _RallyData.waitTimeDuration.oneOverTimeDuration;
				ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_rallying",true) + " " + Utils.FormatTime(last_time, false, false);
				break;
			case RallyData.RallyState.waitAttacking:
				ProgressValue = 1;

				ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_uppercase_rallied",true);
				IsCallBack = true;
				break;
			case RallyData.RallyState.attacking:
				MarchData _MarchData = DBManager.inst.DB_March.Get(_RallyData.rallyMarchId);
				IsCallBack = true;

				if (_MarchData != null)
				{
					JobHandle job = JobManager.Instance.GetJob(_MarchData.jobId);

					int total_time = _MarchData.endTime - _MarchData.startTime;
					int consume_time = NetServerTime.inst.ServerTimestamp - _MarchData.startTime;

					// Clamped, so progress rises from 0 toward 1 as the march nears arrival; a march
					// past its end time shows as rallied.
					float progress = (float)consume_time / (float)total_time;
					progress = Mathf.Clamp01(progress);

					// This can be negative once the march is overdue, but it is shown only while
					// progress is below 1.
					last_time = total_time - consume_time;

					if (progress < 1)
					{
						ProgressValue = progress;
						ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_marching",true) + " " + Utils.FormatTime(last_time, false, false);
					}
					else
					{
						ProgressValue = 1;
						ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_uppercase_rallied",true);
					}
				}

				break;
			case RallyData.RallyState.done:
				ProgressValue = 1;
                ProgressContent = I2.Loc.ScriptLocalization.Get("war_rally_uppercase_rallied", true);
				break;
		}
	}
}
