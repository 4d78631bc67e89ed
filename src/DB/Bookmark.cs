using System.Collections;

namespace DB
{
	/// <summary>
	/// A map location the player saved, with its name, kind (the bookmark tab it is listed
	/// under) and creation time.
	/// </summary>
	public class Bookmark : BaseData
	{
		public static class Params
		{
			public const string KEY = "bookmark";
			public const string NAME = "name";
			public const string TYPE = "type";
			public const string K = "k";
			public const string X = "x";
			public const string Y = "y";
			public const string CTIME = "ctime";
		}

		public string markName = string.Empty;

		public int type;

		public Coordinate coordinate;

		public long ctime;

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.NAME, ref markName);
			ret |= DatabaseTools.UpdateData(data, Params.TYPE, ref type);
			ret |= coordinate.Decode(data);
			ret |= DatabaseTools.UpdateData(data, Params.CTIME, ref ctime);
			return ret;
		}

		/// <summary>
		/// The bookmark as the add, modify and delete requests carry it.
		/// </summary>
		public Hashtable Encode()
		{
			Hashtable data = new Hashtable();
			data[Params.NAME] = markName;
			data[Params.TYPE] = type;
			data[Params.K] = coordinate.K;
			data[Params.X] = coordinate.X;
			data[Params.Y] = coordinate.Y;
			return data;
		}
	}
}
