/*
 * Keeps fortress zone borders by fortress id. Update decodes a row into the stored zone and raises
 * onUpdated when Decode reports a change. For an unknown id it decodes into a new zone, which is
 * stored and reported through onCreated only when its first Decode succeeds. RemoveDatas deletes
 * zones by id without raising an event.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The fortress zones on the map by fortress id.
	/// </summary>
	public class ZoneBorderDB
	{
		public const string KEY = ZoneBorderData.Params.KEY;

		private Dictionary<long, ZoneBorderData> _datas = new Dictionary<long, ZoneBorderData>();

		public event System.Action<ZoneBorderData> onCreated;

		public event System.Action<ZoneBorderData> onUpdated;

		public List<ZoneBorderData> GetZoneBordersByAllianceID(long allianceId)
		{
			// Scans every zone in turn and returns a new list, empty when none match.
			List<ZoneBorderData> list = new List<ZoneBorderData>();
			foreach (ZoneBorderData data in _datas.Values)
			{
				if (data.AllianceID == allianceId)
					list.Add(data);
			}
			return list;
		}

		private void Update(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			long fortressId = 0;
			// Rows with no fortress id are ignored.
			if (!DatabaseTools.UpdateData(row, ZoneBorderData.Params.FORTRESS_ID, ref fortressId))
				return;
			ZoneBorderData data;
			if (_datas.TryGetValue(fortressId, out data))
			{
				if (data.Decode(row, updateTime) && onUpdated != null)
					onUpdated(data);
				return;
			}
			data = new ZoneBorderData();
			if (!data.Decode(row, updateTime))
				return;
			_datas.Add(fortressId, data);
			if (onCreated != null)
				onCreated(data);
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
				Update(list[i], updateTime);
		}

		/// <summary>
		/// Removes zones by fortress id.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long fortressId;
				// Ids come as items whose text parses as a long; other items are skipped.
				if (list[i] == null || !long.TryParse(list[i].ToString(), out fortressId))
					continue;
				ZoneBorderData data;
				if (_datas.TryGetValue(fortressId, out data) && data.CheckUpdateTime(updateTime))
					_datas.Remove(fortressId);
			}
		}
	}
}
