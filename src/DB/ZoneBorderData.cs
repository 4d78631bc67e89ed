using System.Collections;
using UnityEngine;

namespace DB
{
	/// <summary>
	/// The zone an alliance fortress claims around itself: the tiles within Radius steps of the
	/// fortress along both diagonal axes of the diamond tile grid (a tile's diagonal neighbours
	/// are at (x±1, y±1)).
	/// </summary>
	public class ZoneBorderData : BaseData
	{
		public static class Params
		{
			public const string KEY = "zone_border";
			public const string FORTRESS_ID = "building_id";
			public const string ALLIANCE_ID = "alliance_id";
			public const string RADIUS = "radius";
		}

		public long FortressID;

		public long AllianceID;

		public Coordinate Location;

		public int Radius;

		/// <summary>
		/// The zone's steps from its centre along the two diagonal axes.
		/// </summary>
		public static void ToZoneAxes(Coordinate center, Coordinate p, out float u, out float v)
		{
			int dx = p.X - center.X;
			int dy = p.Y - center.Y;
			u = (dx + dy) * 0.5f;
			v = (dy - dx) * 0.5f;
		}

		public bool Contains(Coordinate p)
		{
			if (p.K != Location.K)
				return false;
			float u, v;
			ToZoneAxes(Location, p, out u, out v);
			return Mathf.Abs(u) <= Radius && Mathf.Abs(v) <= Radius;
		}

		public bool Decode(object orgData, long updateTime)
		{
			if (!CheckAndResetUpdateTime(updateTime))
				return false;
			Hashtable data = orgData as Hashtable;
			if (data == null)
				return false;
			bool ret = false;
			ret |= DatabaseTools.UpdateData(data, Params.FORTRESS_ID, ref FortressID);
			ret |= DatabaseTools.UpdateData(data, Params.ALLIANCE_ID, ref AllianceID);
			ret |= Location.Decode(data[Coordinate.Params.KEY]);
			ret |= DatabaseTools.UpdateData(data, Params.RADIUS, ref Radius);
			return ret;
		}
	}
}
