using System.Collections;

namespace DB
{
	/// <summary>
	/// A dig site opened from a treasure map: which map (its config), when digging began and how
	/// long the dig takes in seconds.
	/// </summary>
	public class DigSiteData : BaseData
	{
		public static class Params
		{
			public const string KEY = "dig_site";
			public const string ID = "id";
			public const string CONFIG_ID = "config_id";
			public const string DIG_START_TIME = "dig_start_time";
			public const string DIG_TIME = "dig_time";
		}

		public long Id;

		public int ConfigId;

		public long DigStartTime;

		public long DigTime;

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.ID, ref Id);
			ret |= DatabaseTools.UpdateData(data, Params.CONFIG_ID, ref ConfigId);
			ret |= DatabaseTools.UpdateData(data, Params.DIG_START_TIME, ref DigStartTime);
			ret |= DatabaseTools.UpdateData(data, Params.DIG_TIME, ref DigTime);
			return ret;
		}
	}
}
