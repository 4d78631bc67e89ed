/*
 * Caches each world's king's hall, keyed by world id. Rows may arrive one at a time or as a list,
 * and nothing is ever removed.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The king's halls by world id.
	/// </summary>
	public class HallOfKingDB
	{
		public const string KEY = HallOfKingData.Params.KEY;

		private Dictionary<int, HallOfKingData> _datas = new Dictionary<int, HallOfKingData>();

		public HallOfKingData Get(int worldId)
		{
			HallOfKingData data;
			_datas.TryGetValue(worldId, out data);
			return data;
		}

		private void Update(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			int worldId = 0;
			// A null row, a row with no world id, or a row with world id 0 is skipped.
			if (!DatabaseTools.UpdateData(row, HallOfKingData.Params.WORLD_ID, ref worldId))
				return;
			HallOfKingData data = Get(worldId);
			if (data == null)
			{
				data = new HallOfKingData();
				_datas.Add(worldId, data);
			}
			data.Decode(row, updateTime);
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
			{
				// Anything that is not a list is treated as a single row.
				Update(orgDatas, updateTime);
				return;
			}
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}
	}
}
