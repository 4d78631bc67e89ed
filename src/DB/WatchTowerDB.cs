/*
 * Stores watchtower entries by event id and raises id-only events for creation, change and
 * removal. UpdateDatas sends each row to Update, which decodes a new row into a fresh entry before
 * storing it and decodes later rows into the stored one. RemoveDatas takes a list of ids.
 * Listeners receive just the id and look the entry up with GetDataById.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's watchtower entries by event id. Listeners are told about a removal while the
	/// entry can still be read.
	/// </summary>
	public class WatchTowerDB
	{
		public const string KEY = UserWatchTowerData.Params.KEY;

		private Dictionary<long, UserWatchTowerData> _datas = new Dictionary<long, UserWatchTowerData>();

		public event System.Action<long> onDataCreated;

		public event System.Action<long> onDataChanged;

		public event System.Action<long> onDataRemove;

		public UserWatchTowerData GetDataById(long eventId)
		{
			UserWatchTowerData data;
			_datas.TryGetValue(eventId, out data);
			return data;
		}

		public List<long> GetAllDatas()
		{
			// Returns a copy of the keys, so callers can iterate over it while entries are added
			// or removed.
			return new List<long>(_datas.Keys);
		}

		private bool Update(object orgData, long updateTime)
		{
			Hashtable hashtable = orgData as Hashtable;
			if (hashtable == null)
				return false;
			long eventId = 0;
			if (!DatabaseTools.UpdateData(hashtable, UserWatchTowerData.Params.EVENT_ID, ref eventId))
				return false;
			UserWatchTowerData data = GetDataById(eventId);
			if (data == null)
			{
				data = new UserWatchTowerData();
				// A new entry is stored and announced only when its first Decode succeeds;
				// otherwise nothing is kept.
				if (!data.Decode(hashtable, updateTime))
					return false;
				_datas.Add(eventId, data);
				if (onDataCreated != null)
					onDataCreated(eventId);
				return true;
			}
			// onDataChanged fires only when Decode accepts the row.
			if (!data.Decode(hashtable, updateTime))
				return false;
			if (onDataChanged != null)
				onDataChanged(eventId);
			return true;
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
		/// Removes entries by event id.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long eventId;
				// Each item is an id in any form whose text parses as a long, e.g. 42 or "42";
				// other items are skipped.
				if (list[i] == null || !long.TryParse(list[i].ToString(), out eventId))
					continue;
				UserWatchTowerData data = GetDataById(eventId);
				if (data == null || !data.CheckUpdateTime(updateTime))
					continue;
				if (onDataRemove != null)
					onDataRemove(eventId);
				_datas.Remove(eventId);
			}
		}
	}
}
