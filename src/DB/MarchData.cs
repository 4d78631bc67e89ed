using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DB
{
	/// <summary>
	/// One march on the kingdom map as the server sends it: who sends it where, its kind and state,
	/// the time span of its current leg, and the troops, dragon and legends it carries.
	/// </summary>
	public class MarchData : BaseData
	{
		/// <summary>
		/// The server's march kinds, named as the server names them. The value indexes MarchDB's
		/// per-type lists, which exist only below ShowCount; none marks "no march".
		/// </summary>
		public enum MarchType
		{
			attack,
			city_attack,
			encamp,
			encamp_attack,
			gather,
			gather_attack,
			scout,
			reinforce,
			rally,
			rally_attack,
			gve_rally,
			gve_rally_attack,
			rab_rally,
			rab_rally_attack,
			monster_attack,
			world_boss_attack,
			mini_wonder_attack,
			trade,
			trade_warehouse,
			fetch_warehouse,
			fortress_attack,
			fortress_reinforce,
			temple_attack,
			temple_reinforce,
			wonder_attack,
			wonder_reinforce,
			build,
			dig,
			dig_attack,
			visit_npc,
			ShowCount,
			none,
		}

		/// <summary>
		/// The server's march states, named as the server names them. Each is one bit, so the
		/// views test sets of states with masks.
		/// </summary>
		[Flags]
		public enum MarchState
		{
			invalid = 0,
			station = 1,
			back = 2,
			combact = 4,
			building = 8,
			rallying = 16,
			marching = 32,
			encamping = 64,
			returning = 128,
			gathering = 256,
			encamped = 512,
			reinforcing = 1024,
			scoutReturning = 2048,
			done = 4096,
			demolishing_fortress = 8192,
			defending_fortress = 16384,
			holding_wonder = 32768,
		}

		public static class Params
		{
			public const string KEY = "march";
			public const string MARCH_ID = "march_id";
			public const string TYPE = "type";
			public const string STATE = "state";
			public const string WORLD_ID = "world_id";
			public const string OWNER_UID = "owner_uid";
			public const string OWNER_ALLIANCE_ID = "owner_alliance_id";
			public const string OWNER_NAME = "owner_name";
			public const string OWNER_LOCATION = "owner_location";
			public const string TARGET_UID = "target_uid";
			public const string TARGET_ALLIANCE_ID = "target_alliance_id";
			public const string TARGET_CITY_ID = "target_city_id";
			public const string TARGET_LOCATION = "target_location";
			public const string START_LOCATION = "start_location";
			public const string END_LOCATION = "end_location";
			public const string START_TIME = "start_time";
			public const string END_TIME = "end_time";
			public const string TROOPS = "troops";
			public const string DRAGON = "dragon";
			public const string LEGENDS = "legends";
			public const string RALLY_ID = "rally_id";
			public const string JOB_ID = "job_id";
			public const string BATTLE_LOG = "battle_log";
		}

		/// <summary>
		/// Tiles a march of speed 1 covers in one minute; march time is distance over speed.
		/// </summary>
		private const float SECONDS_PER_TILE_AT_SPEED_ONE = 60f;

		/// <summary>
		/// Scouts and traders do not carry troops; they move at these fixed speeds.
		/// </summary>
		private const float SCOUT_SPEED = 12f;

		private const float TRADE_SPEED = 6f;

		public long marchId;

		public MarchType type = MarchType.none;

		public MarchState state = MarchState.invalid;

		public int worldId;

		public long ownerUid;

		public long ownerAllianceId;

		public string ownerUserName = string.Empty;

		public Coordinate ownerLocation;

		public long targetUid;

		public long targetAllianceId;

		public long targetCityId;

		public Coordinate targetLocation;

		public Coordinate startLocation;

		public Coordinate endLocation;

		public int startTime;

		public int endTime;

		public TimeDuration timeDuration = new TimeDuration();

		public TroopsInfo troopsInfo = new TroopsInfo();

		public DragonInfo dragon = new DragonInfo();

		public bool withDragon;

		public ArrayList legends;

		public long rallyId;

		public long jobId;

		public Hashtable battleLog;

		/// <summary>
		/// A march carries the dragon of its owner, and dragons are kept by their owner's uid.
		/// </summary>
		public long dragonId
		{
			get { return withDragon ? ownerUid : 0; }
		}

		public bool isNormalAttack
		{
			get { return IsNormalAttack(type); }
		}

		/// <summary>
		/// Attacks by one player on a tile, as opposed to rallies, bosses, monsters and wonders.
		/// </summary>
		public static bool IsNormalAttack(MarchType marchType)
		{
			return marchType == MarchType.attack
				|| marchType == MarchType.city_attack
				|| marchType == MarchType.encamp_attack
				|| marchType == MarchType.gather_attack;
		}

		/// <summary>
		/// On its way to the target (not yet arrived, not on the way back).
		/// </summary>
		public bool IsAttack
		{
			get { return state == MarchState.marching; }
		}

		public bool IsEncamp
		{
			get { return (state & (MarchState.encamping | MarchState.encamped)) != 0; }
		}

		public bool IsReturn
		{
			get { return (state & (MarchState.returning | MarchState.scoutReturning)) != 0; }
		}

		/// <summary>
		/// Still out on the first leg: marching toward the target or rallying for it.
		/// </summary>
		public bool IsExpedition
		{
			get { return (state & (MarchState.marching | MarchState.rallying)) != 0; }
		}

		/// <summary>
		/// Marches that no player owns, such as the fallen knight's, come with no owner uid.
		/// </summary>
		public bool IsNpcMarch
		{
			get { return ownerUid <= 0; }
		}

		/// <summary>
		/// Whether the march takes one of the owner's march slots. Scouts and traders do not.
		/// </summary>
		public bool IsMarchTypeNeedCount
		{
			get
			{
				return type != MarchType.scout
					&& type != MarchType.trade
					&& type != MarchType.trade_warehouse
					&& type != MarchType.fetch_warehouse
					&& type != MarchType.visit_npc;
			}
		}

		public bool IsWonderOrTower
		{
			get
			{
				TileData tile = MapData.GetReferenceAt(targetLocation);
				return tile != null && (tile.TileType == TileType.Wonder || tile.TileType == TileType.WonderTower);
			}
		}

		public bool IsAttackFortress
		{
			get { return type == MarchType.fortress_attack; }
		}

		/// <summary>
		/// A fortress attack has something to strike only while a fortress of another alliance
		/// stands on the target.
		/// </summary>
		public bool IsCanAttackFortress
		{
			get
			{
				if (!IsAttackFortress)
					return false;
				AllianceFortressData fortress = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(targetLocation);
				return fortress != null && fortress.allianceId != ownerAllianceId;
			}
		}

		public bool IsInFortress
		{
			get
			{
				return state == MarchState.defending_fortress
					|| (type == MarchType.fortress_reinforce && state == MarchState.reinforcing);
			}
		}

		/// <summary>
		/// The map the march moves on: the pit's map for a pit world, else the kingdom map.
		/// </summary>
		public DynamicMapData MapData
		{
			get { return MapUtils.IsPitWorld(worldId) ? PitMapData.MapData : PVPMapData.MapData; }
		}

		public Vector3 startPosition
		{
			get { return MapData.ConvertTileKXYToWorldPosition(startLocation); }
		}

		public Vector3 endPosition
		{
			get { return MapData.ConvertTileKXYToWorldPosition(endLocation); }
		}

		/// <summary>
		/// The state as the timer bar words it.
		/// </summary>
		public string loc_marchState
		{
			get
			{
				switch (state)
				{
					case MarchState.marching:
						return Utils.XLAT("time_bar_marching");
					case MarchState.returning:
					case MarchState.scoutReturning:
					case MarchState.back:
						return Utils.XLAT("time_bar_uppercase_returning");
					case MarchState.encamping:
					case MarchState.encamped:
					case MarchState.station:
						return Utils.XLAT("time_bar_uppercase_encamping");
					case MarchState.gathering:
						return Utils.XLAT("time_bar_uppercase_gathering");
					case MarchState.reinforcing:
						return Utils.XLAT("time_bar_uppercase_reinforcing");
					case MarchState.rallying:
						return Utils.XLAT("time_bar_uppercase_rally");
					case MarchState.building:
						return Utils.XLAT("time_bar_uppercase_building");
					case MarchState.demolishing_fortress:
						return Utils.XLAT("time_bar_uppercase_demolishing");
					case MarchState.defending_fortress:
						return Utils.XLAT("time_bar_uppercase_garrisoned");
					case MarchState.holding_wonder:
						return Utils.XLAT("time_bar_uppercase_capturing");
					default:
						return state.ToString();
				}
			}
		}

		/// <summary>
		/// Keys that are missing keep their fields; the result is true when any field changed.
		/// </summary>
		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;

			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.MARCH_ID, ref marchId);
			ret |= DatabaseTools.UpdateData(data, Params.TYPE, ref type);
			// The type indexes the march table's per-type lists, so a march of a kind this client
			// does not know is refused.
			if (type >= MarchType.ShowCount)
				return false;
			ret |= DatabaseTools.UpdateData(data, Params.STATE, ref state);
			ret |= DatabaseTools.UpdateData(data, Params.WORLD_ID, ref worldId);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_UID, ref ownerUid);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_ALLIANCE_ID, ref ownerAllianceId);
			ret |= DatabaseTools.UpdateData(data, Params.OWNER_NAME, ref ownerUserName);
			ret |= ownerLocation.Decode(data[Params.OWNER_LOCATION]);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_UID, ref targetUid);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_ALLIANCE_ID, ref targetAllianceId);
			ret |= DatabaseTools.UpdateData(data, Params.TARGET_CITY_ID, ref targetCityId);
			ret |= targetLocation.Decode(data[Params.TARGET_LOCATION]);
			ret |= startLocation.Decode(data[Params.START_LOCATION]);
			ret |= endLocation.Decode(data[Params.END_LOCATION]);
			ret |= DatabaseTools.UpdateData(data, Params.START_TIME, ref startTime);
			ret |= DatabaseTools.UpdateData(data, Params.END_TIME, ref endTime);
			ret |= DatabaseTools.UpdateData(data, Params.RALLY_ID, ref rallyId);
			ret |= DatabaseTools.UpdateData(data, Params.JOB_ID, ref jobId);
			timeDuration.Set(startTime, endTime);

			if (data.ContainsKey(Params.TROOPS))
			{
				TroopsInfo troops = new TroopsInfo();
				if (troops.Decode(data[Params.TROOPS]))
				{
					troopsInfo = troops;
					ret = true;
				}
			}
			if (data.ContainsKey(Params.DRAGON))
			{
				Hashtable dragonData = data[Params.DRAGON] as Hashtable;
				withDragon = dragonData != null && dragonData.Count > 0;
				dragon = new DragonInfo();
				if (withDragon)
					dragon.Decode(dragonData);
				ret = true;
			}
			if (data.ContainsKey(Params.LEGENDS))
			{
				legends = data[Params.LEGENDS] as ArrayList;
				ret = true;
			}
			if (data.ContainsKey(Params.BATTLE_LOG))
			{
				battleLog = data[Params.BATTLE_LOG] as Hashtable;
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// How much the troops can carry: each unit's gather capacity times its count, raised by
		/// the load benefit of its class (for example "class_infantry" reads "calc_infantry_load").
		/// </summary>
		public int CalculateTroopLoad()
		{
			int load = 0;
			if (troopsInfo == null || troopsInfo.troops == null)
				return load;
			foreach (Unit unit in troopsInfo.troops.Values)
			{
				if (unit.Definition == null)
					continue;
				int baseLoad = unit.Definition.GatherCapacity * unit.Count;
				string benefit = unit.Definition.Troop_Class_ID.Replace("class_", "calc_") + "_load";
				load += Mathf.FloorToInt(ConfigManager.inst.DB_BenefitCalc.GetFinalData((float)baseLoad, benefit));
			}
			return load;
		}

		/// <summary>
		/// Straight-line distance in tiles. A march to a city stops at its edge, one tile short.
		/// </summary>
		private static float Distance(Coordinate from, Coordinate to, bool isToCity)
		{
			float dx = to.X - from.X;
			float dy = to.Y - from.Y;
			float distance = Mathf.Sqrt(dx * dx + dy * dy);
			if (isToCity)
				distance = Mathf.Max(distance - 1f, 0f);
			return distance;
		}

		/// <summary>
		/// Seconds for troops whose slowest speed is <paramref name="speed"/> to cover the way,
		/// at least one second. No speed (no troops chosen) gives 0.
		/// </summary>
		public static int CalcMarchTime(Coordinate from, Coordinate to, float speed, bool isToCity)
		{
			if (speed <= 0f || speed == float.MaxValue)
				return 0;
			float seconds = Distance(from, to, isToCity) * SECONDS_PER_TILE_AT_SPEED_ONE / speed;
			return Mathf.Max(1, Mathf.CeilToInt(seconds));
		}

		public static int CalcScoutTime(Coordinate from, Coordinate to)
		{
			return CalcMarchTime(from, to, SCOUT_SPEED, true);
		}

		public static int CalcTradeTime(Coordinate from, Coordinate to)
		{
			return CalcMarchTime(from, to, TRADE_SPEED, true);
		}

		/// <summary>
		/// Drops what the march holds once it leaves the store.
		/// </summary>
		public void Dispose()
		{
			troopsInfo = new TroopsInfo();
			legends = null;
			battleLog = null;
		}
	}
}
