using System.Collections;
using System.Collections.Generic;

namespace DB
{
	/// <summary>
	/// The player's bookmarks by location; there is at most one bookmark on a tile.
	/// </summary>
	public class BookmarkDB
	{
		public const string KEY = Bookmark.Params.KEY;

		public Dictionary<Coordinate, Bookmark> data = new Dictionary<Coordinate, Bookmark>();

		/// <summary>
		/// Raised for a bookmark that was added or changed.
		/// </summary>
		public event System.Action<Bookmark> onDataUpdated;

		public event System.Action<Bookmark> onDataReomve;

		public Bookmark Get(Coordinate location)
		{
			Bookmark bookmark;
			data.TryGetValue(location, out bookmark);
			return bookmark;
		}

		private void Update(object orgData, long updateTime)
		{
			Hashtable row = orgData as Hashtable;
			if (row == null)
				return;
			Coordinate location = new Coordinate();
			if (!location.Decode(row))
				return;
			Bookmark bookmark = Get(location);
			if (bookmark == null)
			{
				bookmark = new Bookmark();
				if (!bookmark.Decode(row, updateTime))
					return;
				data.Add(location, bookmark);
			}
			else if (!bookmark.Decode(row, updateTime))
			{
				return;
			}
			if (onDataUpdated != null)
				onDataUpdated(bookmark);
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
		/// Removes bookmarks given by their location rows {"k", "x", "y"}.
		/// </summary>
		public void RemoveDatas(object orgDatas, long updateTime)
		{
			ArrayList list = orgDatas as ArrayList;
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				Coordinate location = new Coordinate();
				if (!location.Decode(list[i]))
					continue;
				Bookmark bookmark = Get(location);
				if (bookmark == null || !bookmark.CheckUpdateTime(updateTime))
					continue;
				data.Remove(location);
				if (onDataReomve != null)
					onDataReomve(bookmark);
			}
		}
	}
}
