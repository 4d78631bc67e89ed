using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The alliance magics (temple skills) known to the player, by magic id.
	/// </summary>
	public class AllianceMagicDB
	{
		public const string KEY = AllianceMagicData.Params.KEY;

		private Dictionary<long, AllianceMagicData> _datas = new Dictionary<long, AllianceMagicData>();

		public event System.Action<AllianceMagicData> onDataCreate;

		/// <summary>
		/// Raised for a magic that changed.
		/// </summary>
		public event System.Action<AllianceMagicData> onDataChanged;

		public event System.Action<AllianceMagicData> onDataRemoved;

		public AllianceMagicData Get(long magicId)
		{
			AllianceMagicData data;
			_datas.TryGetValue(magicId, out data);
			return data;
		}

		public AllianceMagicData GetBySkillConfigId(int configId)
		{
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.ConfigId == configId)
					return data;
			}
			return null;
		}

		public AllianceMagicData GetBySkillType(string skillType)
		{
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.SkillType == skillType)
					return data;
			}
			return null;
		}

		/// <summary>
		/// The magic the alliance is charging, if any.
		/// </summary>
		public AllianceMagicData GetCurrentPowerUpSkillByAllianceId(long allianceId)
		{
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.AllianceId == allianceId && data.CurrentState == AllianceMagicData.STATE_CHARGING)
					return data;
			}
			return null;
		}

		public AllianceMagicData GetCurrentPowerUpSkill()
		{
			return GetCurrentPowerUpSkillByAllianceId(PlayerData.inst.allianceId);
		}

		/// <summary>
		/// The alliance's magic whose charging was just broken off, if any.
		/// </summary>
		public AllianceMagicData GetCurrentInterruptedSkillByAllianceId(long allianceId)
		{
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.AllianceId == allianceId && data.Interrupt)
					return data;
			}
			return null;
		}

		/// <summary>
		/// Seconds until the alliance can cast the skill again, 0 or less when it can.
		/// </summary>
		public int GetSkillCdTime(long allianceId, int configId)
		{
			long cdEnd = 0;
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.AllianceId == allianceId && data.ConfigId == configId && data.CdEnd > cdEnd)
					cdEnd = data.CdEnd;
			}
			return (int)(cdEnd - NetServerTime.inst.ServerTimestamp);
		}

		/// <summary>
		/// The magics the alliance war list shows: those the player's alliance casts, and those
		/// aimed at the alliance or at its members.
		/// </summary>
		public List<AllianceMagicData> GetAllianceWarMagicList()
		{
			List<AllianceMagicData> list = new List<AllianceMagicData>();
			long allianceId = PlayerData.inst.allianceId;
			if (allianceId == 0)
				return list;
			foreach (AllianceMagicData data in _datas.Values)
			{
				if (data.AllianceId == allianceId
					|| (data.allTargetAlliance != null && data.allTargetAlliance.Contains(allianceId))
					|| (data.allTargetUser != null && data.allTargetUser.Exists(IsAllianceMember)))
				{
					list.Add(data);
				}
			}
			return list;
		}

		private static bool IsAllianceMember(long uid)
		{
			UserData user = DBManager.inst.DB_User.Get(uid);
			return uid == PlayerData.inst.uid || (user != null && user.allianceId == PlayerData.inst.allianceId);
		}

		private void Update(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			long magicId = 0;
			if (!DatabaseTools.UpdateData(row, AllianceMagicData.Params.MAGIC_ID, ref magicId))
				return;
			AllianceMagicData data = Get(magicId);
			if (data == null)
			{
				data = new AllianceMagicData();
				if (!data.Decode(row, updateTime))
					return;
				_datas.Add(magicId, data);
				if (onDataCreate != null)
					onDataCreate(data);
				return;
			}
			if (data.Decode(row, updateTime) && onDataChanged != null)
				onDataChanged(data);
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Removes magics by magic id; the store no longer holds them when listeners hear of it.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long magicId;
				if (list[i] == null || !long.TryParse(list[i].ToString(), out magicId))
					continue;
				AllianceMagicData data = Get(magicId);
				if (data == null || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(magicId);
				if (onDataRemoved != null)
					onDataRemoved(data);
			}
		}
	}
}
