/*
 * Shows a festival shop entry panel, with the festival's title and description, that leads into
 * the main activity dialog's shop. Show activates the panel and looks up the festival config by
 * ID. OpenShop and OnBackClick each act only when the main activity dialog can be found.
 * OnBackClick also makes the dialog's group visible again and resumes its loop. Reset fills the
 * serialized references by fixed child paths.
 */
using System;
using UI;
using UnityEngine;

public class ActivityFestivalShopEntrancePopup : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UIScrollView scrollView;

		public UILabel title;

		public UILabel description;

		public UIButton BT_Exchange;

		public UIButton BT_Back;
	}

	public int activityId;

	[SerializeField]
	private ActivityFestivalShopEntrancePopup.Panel panel;

	/// <summary>
	/// The panel is activated even when no config exists for the ID. In that case the labels keep
	/// their previous text.
	/// </summary>
	public void Show(int inActivityId)
	{
		base.gameObject.SetActive(true);
		this.activityId = inActivityId;
		FestivalInfo data = ConfigManager.inst.DB_FestivalActives.GetData(this.activityId);
		if (data != null)
		{
			this.panel.title.text = data.Loc_outTitle;
			this.panel.description.text = Utils.XLAT(data.innerDescriptionId);
		}
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// If the main dialog is not found, the panel stays open and no shop is shown.
	/// </summary>
	public void OpenShop()
	{
		ActivityMainDlg dlg = UIManager.inst.GetDlg<ActivityMainDlg>("Activity/ActivityMainDlg");
		if (dlg != null)
		{
			dlg.ShowFestvialShop(this.activityId);
			this.Hide();
		}
	}

	/// <summary>
	/// The panel hides before the main dialog is looked up. The dialog's group is made visible and
	/// its loop resumed only when the dialog is found.
	/// </summary>
	public void OnBackClick()
	{
		this.Hide();
		ActivityMainDlg dlg = UIManager.inst.GetDlg<ActivityMainDlg>("Activity/ActivityMainDlg");
		if (dlg != null)
		{
			dlg.group.gameObject.SetActive(true);
			dlg.loop.Resume();
			this.Hide();
		}
	}

	/// <summary>
	/// Each Find path must exist under this transform, or reading .gameObject throws.
	/// </summary>
	public void Reset()
	{
		GameObject gameObject = base.transform.Find("Panel").gameObject;
		this.panel.scrollView = gameObject.GetComponent<UIScrollView>();
		gameObject = base.transform.Find("Panel/title_bg/title").gameObject;
		this.panel.title = gameObject.GetComponent<UILabel>();
		gameObject = base.transform.Find("Panel/description").gameObject;
		this.panel.description = gameObject.GetComponent<UILabel>();
		gameObject = base.transform.Find("bottom/btn_exchange").gameObject;
		this.panel.BT_Exchange = gameObject.GetComponent<UIButton>();
		gameObject = base.transform.Find("Btn_Full_Screen_Back").gameObject;
		this.panel.BT_Back = gameObject.GetComponent<UIButton>();
	}
}
