/*
 * Fetches the login announcements from the server and keeps them as a list of AnnouncementData in
 * a lazily created singleton. On success Decode rebuilds the list, and the caller's callback then
 * runs with the raw result whether or not the request succeeded.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Game logged-on announcement payload.
/// </summary>
public class GameLoggedonAnnouncementPayload
{
	private static GameLoggedonAnnouncementPayload _instance;

	public static GameLoggedonAnnouncementPayload Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameLoggedonAnnouncementPayload();
			}

			return _instance;
		}
	}

	private List<AnnouncementData> _announcementDataList = new List<AnnouncementData>();
	public List<AnnouncementData> AnnouncementDataList
	{
		get
		{
			return _announcementDataList;
		}
	}

	private void Decode(object data)
	{
		if (data == null)
		{
			return;
		}

		ArrayList arrayList = data as ArrayList;

		// A payload that is not an ArrayList returns before the clear, leaving the previous list
		// intact.
		if (arrayList == null)
		{
			return;
		}

		_announcementDataList.Clear();

		for (int index = 0; index < arrayList.Count; index ++)
		{
			AnnouncementData announcementData = new AnnouncementData();
			Hashtable hashTable = arrayList[index] as Hashtable;

			// Entries that are not hashtables are skipped, so the list can be shorter than the
			// payload.
			if (hashTable != null)
			{
				announcementData.ParseData (hashTable);
				_announcementDataList.Add (announcementData);
			}
		}
	}

	public void RequestAnnouncement(System.Action<bool, object> callback, Hashtable param)
	{
		MessageHub.inst.GetPortByAction ("Player:getAnnouncementLogin").SendLoader(param, (bool ret, object data)=>{
			if(ret)
			{
				Decode(data);
			}
			if(callback != null)
			{
				callback(ret, data);
			}
		}, false, false);
	}
}
