/*
 * Keeps kingdom bosses from server rows in one dictionary keyed by boss id. UpdateDatas passes
 * each row of a list to Update, which creates or refreshes a KingdomBossData. RemoveDatas drops
 * ids whose stored update time passes CheckUpdateTime. Both raise onDataChanged with the id, so a
 * listener calls Get and finds null after a removal.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The kingdom bosses on the map by boss id. onDataChanged tells the id of a boss that came,
	/// changed or went.
	/// </summary>
	public class KingdomBossDB
	{
		public const string KEY = KingdomBossData.Params.KEY;

		/// <summary>
		/// Only Update adds entries and only RemoveDatas removes them; Get returns null for an id
		/// not held.
		/// </summary>
		private Dictionary<long, KingdomBossData> _datas = new Dictionary<long, KingdomBossData>();

		public event System.Action<long> onDataChanged;

		public KingdomBossData Get(long bossId)
		{
			KingdomBossData data;
			_datas.TryGetValue(bossId, out data);
			return data;
		}

		private bool Update(object orgData, long updateTime)
		{
			Hashtable hashtable = orgData as Hashtable;
			if (hashtable == null)
				return false;
			long bossId = 0;
			if (!DatabaseTools.UpdateData(hashtable, KingdomBossData.Params.BOSS_ID, ref bossId))
				return false;
			KingdomBossData data = Get(bossId);
			bool created = data == null;
			if (created)
				data = new KingdomBossData();
			// A new entry is stored and announced whatever Decode returns; a known entry whose
			// Decode returns false is left as it is and no event fires.
			if (!data.Decode(hashtable, updateTime) && !created)
				return false;
			if (created)
				_datas.Add(bossId, data);
			if (onDataChanged != null)
				onDataChanged(bossId);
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
		/// Removes bosses by boss id.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				long bossId;
				// Entries are read through ToString, so both numeric and string ids work; null or
				// non-numeric entries are skipped, as are unknown and stale ids.
				if (list[i] == null || !long.TryParse(list[i].ToString(), out bossId))
					continue;
				KingdomBossData data = Get(bossId);
				if (data == null || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(bossId);
				if (onDataChanged != null)
					onDataChanged(bossId);
			}
		}
	}
}
