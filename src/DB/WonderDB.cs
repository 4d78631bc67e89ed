/*
 * Keeps one WonderData per world id and raises onDataUpdate with the throne whenever one is stored
 * or accepts a row. UpdateDatas takes either a list of rows or a single row, and Update decodes
 * each into the stored throne or a new one. RemoveDatas takes a list of world ids.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The thrones of the kingdoms, one per world id.
	/// </summary>
	public class WonderDB
	{
		public const string KEY = WonderData.Params.KEY;

		private Dictionary<int, WonderData> _datas = new Dictionary<int, WonderData>();

		/// <summary>
		/// Raised for a throne that came or changed.
		/// </summary>
		public event System.Action<WonderData> onDataUpdate;

		public WonderData Get(long worldId)
		{
			WonderData data;
			// World ids are stored as int, so the long argument is narrowed before the lookup.
			_datas.TryGetValue((int)worldId, out data);
			return data;
		}

		public List<MarchData> GetMarchsByWonderID(int worldId)
		{
			WonderData data = Get(worldId);
			return data != null ? data.GetMarches() : new List<MarchData>();
		}

		private bool Update(object orgData, long updateTime)
		{
			Hashtable hashtable = orgData as Hashtable;
			if (hashtable == null)
				return false;
			int worldId = 0;
			if (!DatabaseTools.UpdateData(hashtable, WonderData.Params.WORLD_ID, ref worldId))
				return false;
			WonderData data = Get(worldId);
			bool created = data == null;
			if (created)
				data = new WonderData();
			// A new throne is stored and announced even when Decode returns false; an existing one
			// is announced only when Decode returns true.
			if (!data.Decode(hashtable, updateTime) && !created)
				return false;
			if (created)
				_datas.Add(worldId, data);
			if (onDataUpdate != null)
				onDataUpdate(data);
			return true;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			// A value that is not a list is treated as a single row.
			if (list == null)
			{
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Removes thrones by world id.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				int worldId;
				// Items are ids whose text parses as an int; other items are skipped, and removal
				// raises no event.
				if (list[i] == null || !int.TryParse(list[i].ToString(), out worldId))
					continue;
				WonderData data = Get(worldId);
				if (data != null && data.CheckUpdateTime(updateTime))
					_datas.Remove(worldId);
			}
		}
	}
}
