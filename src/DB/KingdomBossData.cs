/*
 * Holds one kingdom boss decoded from a server row; KingdomBossDB.Update calls Decode with the
 * same row it read the boss id from.
 */
using System.Collections;

namespace DB
{
	/// <summary>
	/// A kingdom boss standing on the map: which boss (its config), where, and how many of the
	/// troops it started with are left.
	/// </summary>
	public class KingdomBossData : BaseData
	{
		public static class Params
		{
			public const string KEY = "kingdom_boss";
			public const string BOSS_ID = "boss_id";
			public const string CONFIG_ID = "config_id";
			public const string KINGDOM_ID = "world_id";
			public const string START_TROOP_COUNT = "start_troops";
			public const string CURRENT_TROOP_COUNT = "current_troops";
		}

		public int bossId;

		public int configId;

		public int kingdomId;

		public Coordinate Location;

		public long StartTroopCount;

		public long CurrentTroopCount;

		public bool Decode(object orgData, long updateTime)
		{
			// When CheckAndResetUpdateTime returns false the row is rejected before any column is
			// read, so no field changes.
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			// Each step uses |= rather than ||, so every column is decoded even after one has
			// reported a change, and the result is true when at least one step returned true.
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.BOSS_ID, ref bossId);
			ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref configId);
			ret |= DatabaseTools.UpdateData(data, Params.KINGDOM_ID, ref kingdomId);
			// The location is read under Coordinate's own key, not under one of Params.
			ret |= Location.Decode(data[Coordinate.Params.KEY]);
			ret |= DatabaseTools.UpdateData(data, Params.START_TROOP_COUNT, ref StartTroopCount);
			ret |= DatabaseTools.UpdateData(data, Params.CURRENT_TROOP_COUNT, ref CurrentTroopCount);
			return ret;
		}
	}
}
