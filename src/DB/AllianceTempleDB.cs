/*
 * Keeps an in-memory table of alliance temple records keyed by temple id, filled from Hashtable
 * rows that arrive in ArrayList batches. UpdateDatas hands each row to Update, which looks up the
 * row's building_id among the keys and either re-decodes the stored record or falls through to
 * Add. RemoveDatas reads building_id from each row and drops the matching entry. Each create,
 * update or removal raises its own event and then onDataChanged, so a listener on onDataChanged
 * sees all three kinds. The lookups scan the table by the player's alliance, map position, march
 * or building config.
 */
namespace DB
{
	public class AllianceTempleDB
	{
		public event System.Action<AllianceTempleData> onDataChanged;

		public event System.Action<AllianceTempleData> onDataUpdate;

		public event System.Action<AllianceTempleData> onDataCreate;

		public event System.Action<AllianceTempleData> onDataRemoved;

		/// <summary>
		/// Keyed by templeId as decoded in Add, while Update and RemoveDatas look keys up with the
		/// row's building_id value.
		/// </summary>
		private System.Collections.Generic.Dictionary<long, AllianceTempleData> _datas = new System.Collections.Generic.Dictionary<long, AllianceTempleData>();

		public AllianceTempleDB()
		{
		}

		/// <summary>
		/// The estimate is computed by DatabaseUtils from the record type and the entry count
		/// alone, so it grows linearly with the number of stored temples.
		/// </summary>
		public long GetMemorySize()
		{
			return DatabaseUtils.GetMemorySize(typeof(AllianceTempleData), _datas.Count);
		}

		private void PublishOnDataChangedEvent(AllianceTempleData templeData)
		{
			// Copying the delegate to a local before the null test means a handler that
			// unsubscribes between the test and the call cannot cause a null invocation.
			System.Action<AllianceTempleData> action = onDataChanged;
			if (!(null == action))
			{
				action(templeData);
			}
		}

		private void PublishOnDataCreateEvent(AllianceTempleData templeData)
		{
			System.Action<AllianceTempleData> action = onDataCreate;
			if (!(null == action))
			{
				action(templeData);
			}
			// The general event fires after the specific one, so onDataChanged handlers run last
			// for every create, update and removal.
			PublishOnDataChangedEvent(templeData);
		}

		private void PublishOnDataUpdateEvent(AllianceTempleData templeData)
		{
			System.Action<AllianceTempleData> action = onDataUpdate;
			if (!(null == action))
			{
				action(templeData);
			}
			PublishOnDataChangedEvent(templeData);
		}

		private void PublishOnDataRemovedEvent(AllianceTempleData templeData)
		{
			System.Action<AllianceTempleData> action = onDataRemoved;
			if (!(null == action))
			{
				action(templeData);
			}
			PublishOnDataChangedEvent(templeData);
		}

		/// <summary>
		/// Decode must succeed and the decoded templeId must be new. A row whose templeId is
		/// already stored is discarded with no event, and the method returns false.
		/// </summary>
		private bool Add(object orgData, long updateTime)
		{
			System.Collections.Hashtable row = orgData as System.Collections.Hashtable;
			if (null == row)
			{
				return false;
			}
			AllianceTempleData allianceTempleData = new AllianceTempleData();
			if (allianceTempleData.Decode(row, updateTime) && !_datas.ContainsKey(allianceTempleData.templeId))
			{
				_datas.Add(allianceTempleData.templeId, allianceTempleData);
				PublishOnDataCreateEvent(allianceTempleData);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when a stored record decodes or a new one is added. For a row with
		/// building_id 7: if key 7 exists, that record is re-decoded in place and onDataUpdate
		/// fires only if Decode returns true. If key 7 is absent, Add builds a new record from the
		/// same row.
		/// </summary>
		private bool Update(object orgData, long updateTime)
		{
			System.Collections.Hashtable row = orgData as System.Collections.Hashtable;
			if (null == row)
			{
				return false;
			}
			long buildingId = 0L;
			DatabaseTools.UpdateData(row, "building_id", ref buildingId);
			if (_datas.ContainsKey(buildingId))
			{
				AllianceTempleData allianceTempleData = _datas[buildingId];
				if (allianceTempleData.Decode(row, updateTime))
				{
					PublishOnDataUpdateEvent(allianceTempleData);
					return true;
				}
				return false;
			}
			return Add(orgData, updateTime);
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			System.Collections.ArrayList arrayList = orgDatas as System.Collections.ArrayList;
			if (null == arrayList)
			{
				return;
			}
			// The count is read once before the loop, and per-row results are ignored, so one
			// failing row does not stop the rest of the batch.
			int i = 0;
			for (int count = arrayList.Count; i < count; i++)
			{
				Update(arrayList[i], updateTime);
			}
		}

		/// <summary>
		/// The record is taken out of the table before the removal event fires, so handlers receive
		/// it while Get no longer finds it.
		/// </summary>
		private bool Remove(long templeId, long updateTime)
		{
			if (_datas.ContainsKey(templeId))
			{
				AllianceTempleData templeData = _datas[templeId];
				_datas.Remove(templeId);
				PublishOnDataRemovedEvent(templeData);
				return true;
			}
			return false;
		}

		public void RemoveDatas(object orgDatas, long updateTime)
		{
			System.Collections.ArrayList arrayList = orgDatas as System.Collections.ArrayList;
			if (null == arrayList)
			{
				return;
			}
			int i = 0;
			for (int count = arrayList.Count; i < count; i++)
			{
				long buildingId = 0L;
				DatabaseTools.UpdateData(arrayList[i] as System.Collections.Hashtable, "building_id", ref buildingId);
				Remove(buildingId, updateTime);
			}
		}

		/// <summary>
		/// Returns the first record whose allianceId equals the player's. Dictionary order is
		/// unspecified, so if several match, which one comes back is not fixed. Returns null when
		/// the table is empty or nothing matches.
		/// </summary>
		public AllianceTempleData GetMyAllianceTempleData()
		{
			if (0 < _datas.Count)
			{
				System.Collections.Generic.Dictionary<long, AllianceTempleData>.Enumerator enumerator = _datas.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<long, AllianceTempleData> current = enumerator.Current;
						if (current.Value.allianceId == PlayerData.inst.allianceId)
						{
							return current.Value;
						}
					}
				}
				finally {
					enumerator.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Matches X and Y only and ignores K, so it can return a temple at that position on any
		/// world. GetDataByCoordinate also compares K.
		/// </summary>
		public AllianceTempleData Get(int x, int y)
		{
			System.Collections.Generic.Dictionary<long, AllianceTempleData>.ValueCollection.Enumerator enumerator = _datas.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Location.X == x && enumerator.Current.Location.Y == y)
					{
						return enumerator.Current;
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			return null;
		}

		public AllianceTempleData Get(long templeId)
		{
			AllianceTempleData value = null;
			_datas.TryGetValue(templeId, out value);
			return value;
		}

		public AllianceTempleData GetDataByCoordinate(Coordinate location)
		{
			System.Collections.Generic.Dictionary<long, AllianceTempleData>.ValueCollection.Enumerator enumerator = _datas.Values.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Location.K == location.K && enumerator.Current.Location.X == location.X && enumerator.Current.Location.Y == location.Y)
					{
						return enumerator.Current;
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			return null;
		}

		/// <summary>
		/// Performs a linear scan and returns the first temple whose HasMarch accepts marchId, or
		/// null if none does.
		/// </summary>
		public AllianceTempleData GetByMarchId(long marchId)
		{
            using (System.Collections.Generic.Dictionary<long,AllianceTempleData>.Enumerator enumerator = _datas.GetEnumerator()) {
			    while (enumerator.MoveNext()) {
				    AllianceTempleData value = enumerator.Current.Value;
				    if (value.HasMarch(marchId)) {
				    	return value;
				    }
			    }
            }
			return null;
		}

		/// <summary>
		/// Both conditions must hold: the temple belongs to the player's alliance and its ConfigId
		/// equals the argument. The first such entry in enumeration order is returned.
		/// </summary>
		public AllianceTempleData GetAllianceTempleDataByBuildingConfigId(int allianceBuildingConfigId)
		{
			System.Collections.Generic.Dictionary<long, AllianceTempleData>.Enumerator enumerator = _datas.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.KeyValuePair<long, AllianceTempleData> current = enumerator.Current;
					if (current.Value.allianceId == PlayerData.inst.allianceId)
					{
						current = enumerator.Current;
						if (current.Value.ConfigId == allianceBuildingConfigId)
						{
							current = enumerator.Current;
							return current.Value;
						}
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			return null;
		}
	}
}
