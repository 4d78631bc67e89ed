using System.Collections;
using System.Collections.Generic;
using I2.Loc;

namespace DB
{
	/// <summary>
	/// The throne (wonder) of one kingdom: its state in the throne war, who holds it now, who is
	/// king, the kingdom's name, flag and portrait, and the marches stationed in it by owner.
	/// State is "unOpen" before the war opens, "fighting" during it and "protected" after.
	/// </summary>
	public class WonderData : BaseData
	{
		public static class Params
		{
			public const string KEY = "wonder";
			public const string WORLD_ID = "world_id";
			public const string STATE = "state";
			public const string STATE_CHANGE_TIME = "state_change_time";
			public const string OWNER_UID = "owner_uid";
			public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
			public const string KING_UID = "king_uid";
			public const string KING_ALLIANCE_ID = "king_alliance_id";
			public const string NAME = "name";
			public const string FLAG = "flag";
			public const string PORTRAIT = "portrait";
			public const string LAST_CHANGE_NAME_TIME = "last_change_name_time";
			public const string LAST_CHANGE_FLAG_TIME = "last_change_flag_time";
			public const string LAST_CHANGE_PORTRAIT_TIME = "last_change_portrait_time";
			public const string TROOPS = "troops";
			public const string TROOPS_COUNT = "troops_count";
		}

		public const string STATE_UNOPEN = "unOpen";
		public const string STATE_FIGHTING = "fighting";
		public const string STATE_PROTECTED = "protected";

		public int WORLD_ID;

		public string State = string.Empty;

		public long StateChangeTime;

		public long OWNER_UID;

		public long OWNER_ALLIANCE_ID;

		public long KING_UID;

		public long KING_ALLIANCE_ID;

		public string Name = string.Empty;

		public int FLAG;

		public int PORTRAIT;

		public long LAST_CHANGE_NAME_TIME;

		public long LAST_CHANGE_FLAG_TIME;

		public long LAST_CHANGE_PORTRAIT_TIME;

		/// <summary>
		/// The march stationed here by each player, by uid.
		/// </summary>
		public Dictionary<long, long> Troops = new Dictionary<long, long>();

		public long CurrentTroopsCount;

		/// <summary>
		/// The garrison capacity; it is asked for when a march is sent and set by the asker.
		/// </summary>
		public long MaxTroopsCount;

		/// <summary>
		/// The player's own march here, or 0.
		/// </summary>
		public long MyTroopId
		{
			get
			{
				long marchId = 0;
				Troops.TryGetValue(PlayerData.inst.uid, out marchId);
				return marchId;
			}
		}

		/// <summary>
		/// The kingdom's own name, or the numbered default.
		/// </summary>
		public string LabelName
		{
			get
			{
				if (!string.IsNullOrEmpty(Name))
					return Name;
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("0", WORLD_ID.ToString());
				return ScriptLocalization.GetWithPara("kingdom_name", parameters, true);
			}
		}

		public string FlagIconPath
		{
			get { return "icon_flag_" + FLAG; }
		}

		public bool CanShowPeaceShield
		{
			get { return State == STATE_PROTECTED; }
		}

		/// <summary>
		/// The sword shows over a throne that someone holds during the war.
		/// </summary>
		public bool CanShowGoldenSword
		{
			get { return State == STATE_FIGHTING && OWNER_ALLIANCE_ID != 0; }
		}

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref WORLD_ID);
			ret |= DatabaseTools.UpdateData(data, Params.STATE, ref State);
			ret |= DatabaseTools.UpdateData(data, Params.STATE_CHANGE_TIME, ref StateChangeTime);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref OWNER_UID);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref OWNER_ALLIANCE_ID);
			ret |= DatabaseTools.UpdateData(data, Params.KING_UID, ref KING_UID);
			ret |= DatabaseTools.UpdateData(data, Params.KING_ALLIANCE_ID, ref KING_ALLIANCE_ID);
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref Name);
			ret |= DatabaseTools.UpdateData(data, Params.FLAG, ref FLAG);
			ret |= DatabaseTools.UpdateData(data, Params.PORTRAIT, ref PORTRAIT);
			ret |= DatabaseTools.UpdateData(data, Params.LAST_CHANGE_NAME_TIME, ref LAST_CHANGE_NAME_TIME);
			ret |= DatabaseTools.UpdateData(data, Params.LAST_CHANGE_FLAG_TIME, ref LAST_CHANGE_FLAG_TIME);
			ret |= DatabaseTools.UpdateData(data, Params.LAST_CHANGE_PORTRAIT_TIME, ref LAST_CHANGE_PORTRAIT_TIME);
			ret |= DatabaseTools.UpdateData(data, Params.TROOPS_COUNT, ref CurrentTroopsCount);
			if (data.ContainsKey(Params.TROOPS))
			{
				Troops = DecodeTroops(data[Params.TROOPS]);
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// {uid: march id}; entries that do not read as numbers are skipped.
		/// </summary>
		public static Dictionary<long, long> DecodeTroops(object orgData)
		{
			Dictionary<long, long> troops = new Dictionary<long, long>();
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return troops;
			foreach (DictionaryEntry entry in data)
			{
				long uid;
				long marchId;
				if (entry.Value != null && long.TryParse(entry.Key.ToString(), out uid) && long.TryParse(entry.Value.ToString(), out marchId))
					troops[uid] = marchId;
			}
			return troops;
		}

		/// <summary>
		/// The marches stationed here that the march table holds.
		/// </summary>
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
