/*
 * Opens the login announcement popup once no dialog or popup is on screen. ShowAnnouncementPopup
 * subscribes to the UI manager's window-clear event and also checks at once. Each clear then
 * requests the announcements, and a successful response with at least one item opens
 * LoginAnnouncementPopup with the decoded list. While the anniversary window is open and
 * isFirstAnnPopupClosed is false, the request is held back and the subscription stays, so a later
 * clear tries again.
 */
using System.Collections;
using UI;

/// <summary>
/// Announcement popup controller.
/// </summary>
public class AnnouncementPopupController
{
	private static AnnouncementPopupController _instance;
	public bool isFirstAnnPopupClosed = false;

	public static AnnouncementPopupController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AnnouncementPopupController();
			}

			return _instance;
		}
	}

	private void OnRequestResponse(bool ret, object data)
	{
		if(ret)
		{
			var dataList = GameLoggedonAnnouncementPayload.Instance.AnnouncementDataList;
			if (dataList != null && dataList.Count > 0)
			{
				// Create announcement popup parameter.
				LoginAnnouncementPopup.Parameter param = new LoginAnnouncementPopup.Parameter();
				param.dataList = dataList;
				UIManager.inst.OpenPopup("LoginAnnouncement/LoginAnnouncementPopup", param);
			}
		}
	}

	private void RequestData()
	{
		Hashtable postData = new Hashtable();

		postData.Add ("client_platform", NativeManager.inst.GetOS());
		postData.Add ("lang", "zh-CN");
		postData.Add ("client_version", NativeManager.inst.AppMajorVersion);

		GameLoggedonAnnouncementPayload.Instance.RequestAnnouncement(OnRequestResponse, postData);
	}
		
	public void ShowAnnouncementPopup()
	{
		UIManager.inst.OnWindowClear += OnWindowClear;
		// If no windows opened, show the login announcement popup.
		if (UIManager.inst.IsDialogClear && UIManager.inst.IsPopupClear)
		{
			OnWindowClear();
		}
	}

	private bool isAnniversaryInOpenState() {
		// Open means ServerTimestamp lies in the half-open range from TournamentShowTime up to,
		// but not including, EndTime.
		if (NetServerTime.inst.ServerTimestamp >= AnniversaryIapPayload.Instance.TournamentShowTime && NetServerTime.inst.ServerTimestamp < AnniversaryIapPayload.Instance.EndTime )
			return true;
		
		return false;
	}

	private void OnWindowClear()
	{
		// If no windows opened, show the login announcement popup.
		if (UIManager.inst.IsDialogClear && UIManager.inst.IsPopupClear)
		{
			if (!isAnniversaryInOpenState() || isFirstAnnPopupClosed)
			{
				RequestData();
				// Unsubscribing only after a request is sent keeps the handler waiting while the
				// anniversary condition blocks it.
				UIManager.inst.OnWindowClear -= OnWindowClear;
			}
		}
	}
}
