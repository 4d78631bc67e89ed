/*
 * Holds the throne towers of every kingdom in one dictionary, each decoded from server rows into a
 * WonderTowerData under a key made from its world id and tower id. UpdateDatas takes a list of
 * rows or a single row. Each row is keyed, then created or decoded, and onDataUpdate is raised for
 * it. RemoveDatas drops the towers named by rows, but only where the tower's CheckUpdateTime
 * accepts the removal's time.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The throne towers of the kingdoms. A tower id is unique within its kingdom only, so rows
	/// are kept under a key made of both.
	/// </summary>
	public class WonderTowerDB
	{
		public const string KEY = WonderTowerData.Params.KEY;

		/// <summary>
		/// Tower ids stay below this, so world id and tower id fit one key without overlap.
		/// </summary>
		private const long TOWERS_PER_WORLD = 1000;

		private Dictionary<long, WonderTowerData> _datas = new Dictionary<long, WonderTowerData>();

		public event System.Action<WonderTowerData> onDataUpdate;

		public long GetWonderTowerTableKey(long towerId, int worldId)
		{
			// The constant is a long, so the product is computed in long. For example, world 12
			// and tower 5 give 12 * 1000 + 5 = 12005.
			return worldId * TOWERS_PER_WORLD + towerId;
		}

		public WonderTowerData Get(long towerId, int worldId)
		{
			return Get(GetWonderTowerTableKey(towerId, worldId));
		}

		public WonderTowerData Get(long key)
		{
			WonderTowerData data;
			_datas.TryGetValue(key, out data);
			return data;
		}

		public List<MarchData> GetMarchsByWonderTowerKey(long key)
		{
			WonderTowerData data;
			if (_datas.TryGetValue(key, out data))
				return data.GetMarches();
			return new List<MarchData>();
		}

		private bool Update(object orgData, long updateTime)
		{
			Hashtable hashtable = orgData as Hashtable;
			if (hashtable == null)
				return false;
			long towerId = 0;
			int worldId = 0;
			DatabaseTools.UpdateData(hashtable, WonderTowerData.Params.TOWER_ID, ref towerId);
			DatabaseTools.UpdateData(hashtable, WonderTowerData.Params.WORLD_ID, ref worldId);
			// Fields left at 0 mean the row lacks an id, so it has no usable key and is skipped.
			if (towerId == 0 || worldId == 0)
				return false;
			long key = GetWonderTowerTableKey(towerId, worldId);
			WonderTowerData data;
			bool created = !_datas.TryGetValue(key, out data);
			if (created)
				data = new WonderTowerData();
			// A new tower is stored and announced even when Decode returns false. An existing
			// tower is announced only when Decode reports a change.
			if (!data.Decode(hashtable, updateTime) && !created)
				return false;
			if (created)
				_datas.Add(key, data);
			if (onDataUpdate != null)
				onDataUpdate(data);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Removes towers given as {"tower_id", "world_id"} rows.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Hashtable row = list[i] as Hashtable;
				long towerId = 0;
				int worldId = 0;
				DatabaseTools.UpdateData(row, WonderTowerData.Params.TOWER_ID, ref towerId);
				DatabaseTools.UpdateData(row, WonderTowerData.Params.WORLD_ID, ref worldId);
				long key = GetWonderTowerTableKey(towerId, worldId);
				WonderTowerData data;
				if (_datas.TryGetValue(key, out data) && data.CheckUpdateTime(updateTime))
					_datas.Remove(key);
			}
		}
	}
}
