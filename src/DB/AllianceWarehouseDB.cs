/*
 * Keeps alliance warehouse records keyed by WarehouseId, filled from Hashtable rows that arrive in
 * ArrayList batches. Update looks up each row's building_id and either re-decodes the existing
 * record or adds a new one, and RemoveDatas drops entries by building_id. Create, update and
 * remove each raise their own event followed by onDataChanged. Queries find the player's
 * warehouse, one by building config, or one at a map coordinate.
 */
using System.Collections;
using System.Collections.Generic;
namespace DB
{
	public class AllianceWarehouseDB
	{
		/// <summary>
		/// Keys are WarehouseId values from Decode in Add, while Update and RemoveDatas look them
		/// up with building_id.
		/// </summary>
		protected Dictionary<long, AllianceWareHouseData> _tableData = new Dictionary<long, AllianceWareHouseData>();

		public event System.Action<AllianceWareHouseData> onDataChanged;

		public event System.Action<AllianceWareHouseData> onDataUpdate;

		public event System.Action<AllianceWareHouseData> onDataRemove;

		public event System.Action<AllianceWareHouseData> onDataCreate;

		public AllianceWarehouseDB()
		{
		}

		public long GetMemorySize()
		{
			return DatabaseUtils.GetMemorySize(typeof(AllianceWareHouseData), _tableData.Count);
		}

		/// <summary>
		/// Empties the table without raising any removal or change event, so listeners are not told
		/// that records disappeared.
		/// </summary>
		public void Clear()
		{
			_tableData.Clear();
		}

		private void Publish_OnDataChanged(AllianceWareHouseData data)
		{
			// The local copy of the delegate guards against a handler unsubscribing between the
			// null test and the call.
			System.Action<AllianceWareHouseData> action = onDataChanged;
			if (!(null == action))
			{
				action(data);
			}
		}

		private void Publish_OnDataCreate(AllianceWareHouseData data)
		{
			System.Action<AllianceWareHouseData> action = onDataCreate;
			if (!(null == action))
			{
				action(data);
			}
			// The specific event runs first and onDataChanged second. The update and remove paths
			// follow the same order.
			Publish_OnDataChanged(data);
		}

		private void Publish_OnDataUpdate(AllianceWareHouseData data)
		{
			System.Action<AllianceWareHouseData> action = onDataUpdate;
			if (!(null == action))
			{
				action(data);
			}
			Publish_OnDataChanged(data);
		}

		private void Publish_OnDataRemove(AllianceWareHouseData data)
		{
			System.Action<AllianceWareHouseData> action = onDataRemove;
			if (!(null == action))
			{
				action(data);
			}
			Publish_OnDataChanged(data);
		}

		public void UpdateDatas(object orgDatas, long updateTime)
		{
			ArrayList arrayList = orgDatas as ArrayList;
			if (arrayList == null)
			{
				return;
			}
			// The count is read once, and individual row failures are ignored, so the whole batch
			// is processed.
			int i = 0;
			for (int count = arrayList.Count; i < count; i++)
			{
				Update(arrayList[i], updateTime);
			}
		}

		private bool Remove(long warehouseId, long updateTime)
		{
			if (_tableData.ContainsKey(warehouseId))
			{
				// The entry is removed before Publish_OnDataRemove, so handlers get the record
				// after Get has stopped returning it.
				AllianceWareHouseData data = _tableData[warehouseId];
				_tableData.Remove(warehouseId);
				Publish_OnDataRemove(data);
				return true;
			}
			return false;
		}

		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList arrayList = orgDatas as ArrayList;
			if (null == arrayList)
			{
				return;
			}
			int i = 0;
			for (int count = arrayList.Count; i < count; i++)
			{
				long buildingId = 0L;
				DatabaseTools.UpdateData(arrayList[i] as Hashtable, "building_id", ref buildingId);
				Remove(buildingId, updateTime);
			}
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public AllianceWareHouseData Get(long warehouesId)
		{
			if (_tableData.ContainsKey(warehouesId))
			{
				return _tableData[warehouesId];
			}
			return null;
		}

		private bool Add(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			if (null == row)
			{
				return false;
			}
			AllianceWareHouseData allianceWareHouseData = new AllianceWareHouseData();
			// A decoded WarehouseId that is already present causes the new record to be dropped,
			// with no event and a false result.
			if (allianceWareHouseData.Decode(row, updateTime) && !_tableData.ContainsKey(allianceWareHouseData.WarehouseId))
			{
				_tableData.Add(allianceWareHouseData.WarehouseId, allianceWareHouseData);
				Publish_OnDataCreate(allianceWareHouseData);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns true only if an existing record decodes or Add succeeds. onDataUpdate fires only
		/// when Decode on the stored record returns true.
		/// </summary>
		private bool Update(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			if (row == null)
			{
				return false;
			}
			long buildingId = 0L;
			DatabaseTools.UpdateData(row, "building_id", ref buildingId);
			if (_tableData.ContainsKey(buildingId))
			{
				AllianceWareHouseData allianceWareHouseData = _tableData[buildingId];
				if (allianceWareHouseData.Decode(row, updateTime))
				{
					Publish_OnDataUpdate(allianceWareHouseData);
					return true;
				}
				return false;
			}
			return Add(orgData, updateTime);
		}

		/// <summary>
		/// Returns the first warehouse whose AllianceId equals the player's. The enumeration order
		/// is unspecified, and the result is null if none matches.
		/// </summary>
		public AllianceWareHouseData GetMyWarehouseData()
		{
			using (Dictionary<long, AllianceWareHouseData>.Enumerator enumerator = _tableData.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.KeyValuePair<long, AllianceWareHouseData> current = enumerator.Current;
					if (current.Value.AllianceId == PlayerData.inst.allianceId)
					{
						return current.Value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Requires both the player's alliance and a ConfigId equal to the argument. Returns null
		/// when no entry satisfies both.
		/// </summary>
		public AllianceWareHouseData GetMyWarehouseDataByBuildingConfigId(int allianceBuildingConfigId)
		{
			System.Collections.Generic.Dictionary<long, AllianceWareHouseData>.Enumerator enumerator = _tableData.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.KeyValuePair<long, AllianceWareHouseData> current = enumerator.Current;
					if (current.Value.AllianceId == PlayerData.inst.allianceId)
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

		/// <summary>
		/// Requires MapX, MapY and WorldId to equal the coordinate's X, Y and K. The first full
		/// match is returned, or null otherwise.
		/// </summary>
		public AllianceWareHouseData GetWarehouseDataByCoordinate(Coordinate coordinate)
		{
			System.Collections.Generic.Dictionary<long, AllianceWareHouseData>.Enumerator enumerator = _tableData.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					System.Collections.Generic.KeyValuePair<long, AllianceWareHouseData> current = enumerator.Current;
					if (current.Value.MapX == coordinate.X)
					{
						current = enumerator.Current;
						if (current.Value.MapY == coordinate.Y)
						{
							current = enumerator.Current;
							if (current.Value.WorldId == coordinate.K)
							{
								current = enumerator.Current;
								return current.Value;
							}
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
