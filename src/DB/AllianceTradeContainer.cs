/*
 * Groups alliance trade records by a composite AllianceJobID built from alliance, user and job
 * ids. The static UpdateDatas and RemoveDatas decode that id from each row, find the owning
 * AllianceData through DBManager, and pass the row to that alliance's own container. Every method
 * first writes the one static m_Identifier and then uses it as the lookup key, so all instances
 * share it.
 */
namespace DB
{
	public class AllianceTradeContainer
	{
		/// <summary>
		/// Scratch key whose value is overwritten by each Decode or Set call, so it only holds
		/// until the next call.
		/// </summary>
		private static AllianceJobID m_Identifier;

		public System.Collections.Generic.Dictionary<AllianceJobID, AllianceTradeData> datas = new System.Collections.Generic.Dictionary<AllianceJobID, AllianceTradeData>();

		public AllianceTradeContainer()
		{
		}

		public static void UpdateDatas(object orgData, long updateTime)
		{
			if (orgData != null)
			{
				System.Collections.ArrayList arrayList = orgData as System.Collections.ArrayList;
				for (int i = 0; i < arrayList.Count; i++)
				{
					m_Identifier.Decode(arrayList[i]);
					AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
					// Rows whose alliance is not found through DB_Alliance are skipped without any
					// error.
					if (allianceData != null)
					{
						allianceData.trades.Update(arrayList[i], updateTime);
					}
				}
			}
		}

		public static void RemoveDatas(object orgData, long updateTime)
		{
			if (orgData != null)
			{
				System.Collections.ArrayList arrayList = orgData as System.Collections.ArrayList;
				for (int i = 0; i < arrayList.Count; i++)
				{
					m_Identifier.Decode(arrayList[i]);
					AllianceData allianceData = DBManager.inst.DB_Alliance.Get(m_Identifier.allianceId);
					if (allianceData != null)
					{
						allianceData.trades.Remove(arrayList[i], updateTime);
					}
				}
			}
		}

		public AllianceTradeData Get(long alliance_id, long user_id, long job_id)
		{
			// The three ids are written into the shared scratch key, which is then used for the
			// dictionary lookup. Returns null when no entry matches.
			m_Identifier.Set(alliance_id, user_id, job_id);
			AllianceTradeData value = null;
			datas.TryGetValue(m_Identifier, out value);
			return value;
		}

		/// <summary>
		/// An existing key is re-decoded in place, and its Decode result is returned. A new key is
		/// stored only if Decode succeeds on a fresh record.
		/// </summary>
		private bool Update(object orgData, long updateTime)
		{
			m_Identifier.Decode(orgData);
			if (datas.ContainsKey(m_Identifier))
			{
				return datas[m_Identifier].Decode(orgData, updateTime);
			}
			AllianceTradeData allianceTradeData = new AllianceTradeData();
			if (allianceTradeData.Decode(orgData, updateTime))
			{
				datas.Add(m_Identifier, allianceTradeData);
				return true;
			}
			return false;
		}

		private bool Remove(object orgData, long updateTime)
		{
			m_Identifier.Decode(orgData);
			// The entry is removed only if its CheckUpdateTime accepts updateTime. Otherwise it
			// stays in the dictionary and false is returned.
			if (datas.ContainsKey(m_Identifier) && datas[m_Identifier].CheckUpdateTime(updateTime))
			{
				datas.Remove(m_Identifier);
				return true;
			}
			return false;
		}
	}
}
