/*
 * Keeps world bosses by boss id. UpdateDatas passes each row to Update, which stores a new entry
 * before decoding so later rows find it. RemoveDatas takes a list of ids and raises onDataRemoved
 * without arguments, once per call and only if at least one boss was removed, so listeners refresh
 * from the remaining entries.
 */
using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The world bosses on the map by boss id. onDataRemoved tells that some boss went (was
	/// killed or left).
	/// </summary>
	public class WorldBossDB
	{
		public const string KEY = WorldBossData.Params.KEY;

		private Dictionary<long, WorldBossData> _datas = new Dictionary<long, WorldBossData>();

		public event System.Action onDataRemoved;

		public WorldBossData Get(long bossId)
		{
			WorldBossData data;
			_datas.TryGetValue(bossId, out data);
			return data;
		}

		private bool Update(object orgData, long updateTime)
		{
			Hashtable hashtable = orgData as Hashtable;
			if (hashtable == null)
				return false;
			long bossId = 0;
			if (!DatabaseTools.UpdateData(hashtable, WorldBossData.Params.BOSS_ID, ref bossId))
				return false;
			WorldBossData data = Get(bossId);
			if (data == null)
			{
				data = new WorldBossData();
				_datas.Add(bossId, data);
			}
			// Returns whether Decode accepted the row; no event is raised for updates.
			return data.Decode(hashtable, updateTime);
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
			bool removed = false;
			for (int i = 0; i < list.Count; i++)
			{
				long bossId;
				// Items whose text does not parse as a long are skipped.
				if (list[i] == null || !long.TryParse(list[i].ToString(), out bossId))
					continue;
				WorldBossData data = Get(bossId);
				// Unknown ids, and bosses whose CheckUpdateTime rejects this updateTime, stay
				// stored.
				if (data == null || !data.CheckUpdateTime(updateTime))
					continue;
				_datas.Remove(bossId);
				removed = true;
			}
			if (removed && onDataRemoved != null)
				onDataRemoved();
		}
	}
}
