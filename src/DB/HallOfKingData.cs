/*
 * Holds one kingdom's king's hall as decoded from server rows. Decode first passes the update time
 * to CheckAndResetUpdateTime, then reads the top-level fields and each skill's use count and
 * cooldown end. The getters read these values back, and the cooldown getter measures against the
 * server clock.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The king's hall of one kingdom: the king's message, the kingdom's coin, and for each king
	/// skill how often it was cast and when its cooldown ends.
	/// </summary>
	public class HallOfKingData : BaseData
	{
		public static class Params
		{
			public const string KEY = "hall_of_king";
			public const string WORLD_ID = "world_id";
			public const string KING_MESSAGE = "king_message";
			public const string KINGDOM_COIN = "kingdom_coin";
			public const string SKILLS = "skills";
			public const string SKILL_USED_TIMES = "used_times";
			public const string SKILL_CD_END_TIME = "cd_end_time";
		}

		/// <summary>
		/// Holds the last values decoded for one king skill.
		/// </summary>
		private class SkillState
		{
			public int usedTimes;
			public long cdEndTime;
		}

		public int WorldId;

		public string KingMessage = string.Empty;

		public long KingdomCoin;

		/// <summary>
		/// Keyed by skill id. Entries are only ever added or updated, so a skill left out of a
		/// later row keeps its old values.
		/// </summary>
		private Dictionary<int, SkillState> _skills = new Dictionary<int, SkillState>();

		public int GetSkillUsedTimes(int skillId)
		{
			SkillState state;
			return _skills.TryGetValue(skillId, out state) ? state.usedTimes : 0;
		}

		/// <summary>
		/// Seconds until the skill can be cast again; negative once it can.
		/// </summary>
		public long GetLeftSkillCdTime(int skillId)
		{
			SkillState state;
			// For example, with a cooldown ending at 1000 and a server time of 940, the result is
			// 60. A skill that has never been seen uses an end of 0, which gives a large negative
			// value.
			long cdEnd = _skills.TryGetValue(skillId, out state) ? state.cdEndTime : 0;
			return cdEnd - NetServerTime.inst.ServerTimestamp;
		}

		public bool Decode(object orgData, long updateTime)
		{
			// If CheckAndResetUpdateTime rejects the time, Decode returns false before reading any
			// field.
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref WorldId);
			ret |= DatabaseTools.UpdateData(data, Params.KING_MESSAGE, ref KingMessage);
			ret |= DatabaseTools.UpdateData(data, Params.KINGDOM_COIN, ref KingdomCoin);
			Hashtable skills = data[Params.SKILLS] as Hashtable;
			if (skills != null)
			{
				foreach (DictionaryEntry entry in skills)
				{
					int skillId;
					Hashtable skill = entry.Value as Hashtable;
					// Skill ids arrive as the text keys of the "skills" object and are parsed as
					// ints. Entries whose key does not parse, or whose value is not an object, are
					// skipped.
					if (skill == null || !int.TryParse(entry.Key.ToString(), out skillId))
						continue;
					SkillState state;
					if (!_skills.TryGetValue(skillId, out state))
					{
						state = new SkillState();
						_skills.Add(skillId, state);
					}
					ret |= DatabaseTools.UpdateData(skill, Params.SKILL_USED_TIMES, ref state.usedTimes);
					ret |= DatabaseTools.UpdateData(skill, Params.SKILL_CD_END_TIME, ref state.cdEndTime);
				}
			}
			// True if any field, including any skill's use count or cooldown end, changed.
			return ret;
		}
	}
}
