/*
 * Caches the dig sites seen on the map, keyed by id. Update rows create or refresh entries, and
 * removal lists carry bare ids.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The dig sites on the map by id.
	/// </summary>
	public class DigSiteDB
	{
		public const string KEY = DigSiteData.Params.KEY;

		private Dictionary<long, DigSiteData> _datas = new Dictionary<long, DigSiteData>();

		public DigSiteData Get(long id)
		{
			DigSiteData data;
			_datas.TryGetValue(id, out data);
			return data;
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Hashtable row = list[i] as Hashtable;
				long id = 0;
				// Because id starts at 0, a null row, a row with no id, or a row with id 0 makes
				// UpdateData return false, and the row is skipped.
				if (!DatabaseTools.UpdateData(row, DigSiteData.Params.ID, ref id))
					continue;
				DigSiteData data = Get(id);
				if (data == null)
				{
					data = new DigSiteData();
					_datas.Add(id, data);
				}
				data.Decode(row, updateTime);
			}
		}

		/// <summary>
		/// Removes dig sites by id.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long id;
				// The removal list holds plain ids, which are parsed from their text form.
				if (list[i] == null || !long.TryParse(list[i].ToString(), out id))
					continue;
				DigSiteData data = Get(id);
				// The site is dropped only when its own CheckUpdateTime accepts this batch's time.
				if (data != null && data.CheckUpdateTime(updateTime))
					_datas.Remove(id);
			}
		}
	}
}
