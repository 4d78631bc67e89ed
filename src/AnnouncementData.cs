/*
 * Holds one announcement's subject, body, link button text and link URL, filled from a server
 * hashtable by ParseData; the button text comes from the "linkButton" key.
 */
using System.Collections;

/// <summary>
/// Announcement data.
/// </summary>
public class AnnouncementData
{
	public string subject;
	public string content;
	public string buttonDes;
	public string linkUrl;

	public void ParseData(Hashtable data)
	{
		DB.DatabaseTools.UpdateData(data, "subject", ref subject);
		DB.DatabaseTools.UpdateData(data, "content", ref content);
		DB.DatabaseTools.UpdateData(data, "linkButton", ref buttonDes);
		DB.DatabaseTools.UpdateData(data, "linkUrl", ref linkUrl);
	}
}
