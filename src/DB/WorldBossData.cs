using System.Collections;
using UnityEngine;

namespace DB
{
	/// <summary>
	/// A world boss (barbarian) placed on the map: which boss (its config), when it was placed,
	/// and its health.
	/// </summary>
	public class WorldBossData : BaseData
	{
		public static class Params
		{
			public const string KEY = "world_boss";
			public const string BOSS_ID = "boss_id";
			public const string CONFIG_ID = "config_id";
			public const string PLACE_TIME = "place_time";
			public const string CURRENT_HP = "hp";
			public const string MAX_HP = "max_hp";
		}

		public int bossId;

		public int configId;

		public long placeTime;

		public long currentHp;

		public long maxHp;

		/// <summary>
		/// The health left, from 0 to 1.
		/// </summary>
		public float Progress
		{
			get { return maxHp > 0 ? Mathf.Clamp01((float)currentHp / maxHp) : 0f; }
		}

		/// <summary>
		/// The health left in whole percent.
		/// </summary>
		public int HP
		{
			get { return Mathf.CeilToInt(Progress * 100f); }
		}

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.BOSS_ID, ref bossId);
			ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref configId);
			ret |= DatabaseTools.UpdateData(data, Params.PLACE_TIME, ref placeTime);
			ret |= DatabaseTools.UpdateData(data, Params.CURRENT_HP, ref currentHp);
			ret |= DatabaseTools.UpdateData(data, Params.MAX_HP, ref maxHp);
			return ret;
		}
	}
}
