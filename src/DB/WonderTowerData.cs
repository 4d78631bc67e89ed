using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// One of the towers around a kingdom's throne: its state in the throne war, who holds it,
	/// and the marches stationed in it by owner.
	/// </summary>
	public class WonderTowerData : BaseData
	{
		public static class Params
		{
			public const string KEY = "wonder_tower";
			public const string TOWER_ID = "tower_id";
			public const string WORLD_ID = "world_id";
			public const string NAME = "name";
			public const string STATE = "state";
			public const string STATE_CHANGE_TIME = "state_change_time";
			public const string OWNER_UID = "owner_uid";
			public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
			public const string TROOPS = "troops";
			public const string TROOPS_COUNT = "troops_count";
		}

		public long TOWER_ID;

		public int WORLD_ID;

		public string Name = string.Empty;

		public string State = string.Empty;

		public long StateChangeTime;

		public long OWNER_UID;

		public long OWNER_ALLIANCE_ID;

		/// <summary>
		/// The march stationed here by each player, by uid.
		/// </summary>
		public Dictionary<long, long> Troops = new Dictionary<long, long>();

		public long CurrentTroopsCount;

		/// <summary>
		/// The garrison capacity; it is asked for when a march is sent and set by the asker.
		/// </summary>
		public long MaxTroopsCount;

		public long MyTroopId
		{
			get
			{
				long marchId = 0;
				Troops.TryGetValue(PlayerData.inst.uid, out marchId);
				return marchId;
			}
		}

		public bool CanShowPeaceShield
		{
			get { return State == WonderData.STATE_PROTECTED; }
		}

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.TOWER_ID, ref TOWER_ID);
			ret |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref WORLD_ID);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
			ret |= DatabaseTools.UpdateData(data, Params.STATE, ref State);
			ret |= DatabaseTools.UpdateData(data, Params.STATE_CHANGE_TIME, ref StateChangeTime);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref OWNER_UID);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref OWNER_ALLIANCE_ID);
			ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
			if (data.ContainsKey(Params.TROOPS))
			{
				Troops = WonderData.DecodeTroops(data[Params.TROOPS]);
				ret = true;
			}
			return ret;
		}

		public List<MarchData> GetMarches()
		{
			List<MarchData> marches = new List<MarchData>();
			foreach (long marchId in Troops.Values)
			{
				MarchData march = DBManager.inst.DB_March.Get(marchId);
				if (march != null)
					marches.Add(march);
			}
			return marches;
		}
	}
}
