/*
 * Holds the loading-screen announcement text in a lazily created singleton; every assignment to
 * AnnouncementContent, even of the same value or null, raises AnnoucementContentReady.
 */
using System;

/// <summary>
/// Game loading announcement payload.
/// </summary>
public class GameLoadingAnnouncementPayload
{
	private static GameLoadingAnnouncementPayload _instance;
	private string _announcementContent;

	public event Action AnnoucementContentReady;

	public static GameLoadingAnnouncementPayload Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GameLoadingAnnouncementPayload();
			}

			return _instance;
		}
	}

	public string AnnouncementContent
	{
		get
		{
			return _announcementContent;
		}
		set
		{
			_announcementContent = value;
			if (AnnoucementContentReady != null)
				AnnoucementContentReady();
		}
	}
}
