/*
 * Holds one alliance trade record and refreshes its identifier, expiry time and resource class
 * from a Hashtable row.
 */
namespace DB
{
	public class AllianceTradeData : BaseData
	{
		public static class Params
		{
			public const string KEY = "alliance_trade";

			public const string EXPIRE_TIME = "expire_time";

			public const string CLASS = "class";
		}

		public AllianceJobID identifier;

		public long expireTime;

		public string resourceClass;

		public AllianceTradeData()
		{
		}

		public bool Decode(object orgData, long updateTime)
		{
			// Stops before reading any field when CheckAndResetUpdateTime rejects updateTime.
			if (!this.CheckAndResetUpdateTime(updateTime))
			{
				return false;
			}
			if (orgData == null)
			{
				return false;
			}
			System.Collections.Hashtable row = orgData as System.Collections.Hashtable;
			if (null == row)
			{
				return false;
			}
			// The non-short-circuit | makes every field decode even after an earlier one reports a
			// change. The result is true if any field changed.
			bool changed = false;
			changed |= identifier.Decode(row);
			changed |= DatabaseTools.UpdateData(row, "expire_time", ref expireTime);
			return changed | DatabaseTools.UpdateData(row, "class", ref resourceClass);
		}
	}
}
