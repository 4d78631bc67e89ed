using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// A temple skill (alliance magic) an alliance is powering up or has cast: the skill (its
	/// config), its state ("charging" while members donate power, "releasing" while it works,
	/// "interrupted" when an attack broke the charging), the power donated, when the current
	/// state ends, when the skill can be cast again, and the alliances or players it targets.
	/// </summary>
	public class AllianceMagicData : BaseData
	{
		public static class Params
		{
			public const string KEY = "alliance_magic";
			public const string MAGIC_ID = "magic_id";
			public const string CONFIG_ID = "config_id";
			public const string ALLIANCE_ID = "alliance_id";
			public const string STATE = "state";
			public const string DONATION = "donation";
			public const string TIMER_END = "timer_end";
			public const string CD_END = "cd_end";
			public const string TARGET_ALLIANCE = "target_alliance";
			public const string TARGET_USER = "target_user";
		}

		public const string STATE_CHARGING = "charging";
		public const string STATE_RELEASING = "releasing";
		public const string STATE_INTERRUPTED = "interrupted";

		public long MagicId;

		public int ConfigId;

		public long AllianceId;

		public string CurrentState = string.Empty;

		public int Donation;

		public long TimerEnd;

		public long CdEnd;

		public List<long> allTargetAlliance;

		public List<long> allTargetUser;

		/// <summary>
		/// Set when the charging was broken off; the altar shows the break once and clears it.
		/// </summary>
		public bool Interrupt;

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.MAGIC_ID, ref MagicId);
			ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceId);
			string oldState = CurrentState;
			if (DatabaseTools.UpdateData(data, Params.STATE, ref CurrentState))
			{
				ret = true;
				Interrupt = oldState == STATE_CHARGING && CurrentState == STATE_INTERRUPTED;
			}
			ret |= DatabaseTools.UpdateData(data, Params.DONATION, ref Donation);
			ret |= DatabaseTools.UpdateData(data, Params.TIMER_END, ref TimerEnd);
			ret |= DatabaseTools.UpdateData(data, Params.CD_END, ref CdEnd);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_ALLIANCE, ref allTargetAlliance);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_USER, ref allTargetUser);
			return ret;
		}

		/// <summary>
		/// The temple skill type ("heal_speed", ...) of the magic's config.
		/// </summary>
		public string SkillType
		{
			get
			{
				TempleSkillInfo info = ConfigManager.inst.DB_TempleSkill.GetById(ConfigId);
				return info != null ? info.Type : string.Empty;
			}
		}
	}
}
