/*
 * Shows the details of one festival activity, chosen by the internal ID in Params. OnShow looks up
 * the festival config and fills the titles and description. It shows a slot for each non-zero item
 * ID among the first four and hides the rest, then re-lays out both tables and resets the row and
 * label x positions. OnHide releases the textures of active slots. Reset, which Unity calls in the
 * editor, fills most serialized references by fixed child paths under this transform.
 */
using System;
using UI;
using UnityEngine;

public class ActivityFestivalDlg : Dialog
{
	public class Params : Dialog.DialogParameter
	{
		public int festivalActivetyInternalId;
	}

	protected class Data
	{
		public int id;
	}

	[Serializable]
	protected class Panel
	{
		/// <summary>
		/// Number of item slots. OnShow and Reset both loop over exactly this many.
		/// </summary>
		public const int MAX_SLOT_COUNT = 4;

		/// <summary>
		/// Number of table rows whose x is reset in OnShow. items must have at least this many
		/// entries.
		/// </summary>
		public const int ITEM_COUNT = 5;

		public UILabel dlgTitle;

		public Transform container;

		public UITable table;

		public UITable itemTable;

		public UILabel title;

		public UILabel description;

		public ActivityFestivalItemSlot[] slots = new ActivityFestivalItemSlot[4];

		public Transform[] items;
	}

	[SerializeField]
	private ActivityFestivalDlg.Panel panel;

	private ActivityFestivalDlg.Data data = new ActivityFestivalDlg.Data();

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		ActivityFestivalDlg.Params @params = orgParam as ActivityFestivalDlg.Params;
		this.data.id = @params.festivalActivetyInternalId;
		FestivalInfo data = ConfigManager.inst.DB_FestivalActives.GetData(this.data.id);
		if (data != null)
		{
			this.panel.dlgTitle.text = data.Loc_outTitle;
			this.panel.title.text = Utils.XLAT(data.innerTitleId);
			this.panel.description.text = Utils.XLAT(data.innerDescriptionId);
			// Reads innerItems 0 to 3, so the config array needs at least four entries. An ID of 0
			// hides that slot.
			for (int i = 0; i < 4; i++)
			{
				if (data.innerItems[i] != 0)
				{
					this.panel.slots[i].gameObject.SetActive(true);
					this.panel.slots[i].Setup(data.innerItems[i]);
				}
				else
				{
					this.panel.slots[i].gameObject.SetActive(false);
				}
			}
			this.panel.itemTable.Reposition();
			// The item table is laid out at once, while the outer table only gets a layout request
			// flag.
			this.panel.table.repositionNow = true;
			for (int j = 0; j < 5; j++)
			{
				this.panel.items[j].localPosition = new Vector3(0f, this.panel.items[j].localPosition.y, this.panel.items[j].localPosition.z);
			}
			// Both labels are moved to x = -1150, keeping the y and z of the title label.
			this.panel.title.transform.localPosition = new Vector3(-1150f, this.panel.title.transform.localPosition.y, this.panel.title.transform.localPosition.z);
			this.panel.description.transform.localPosition = new Vector3(-1150f, this.panel.title.transform.localPosition.y, this.panel.title.transform.localPosition.z);
		}
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		for (int i = 0; i < this.panel.slots.Length; i++)
		{
			// Only active slots are released, because hidden slots were not built during this
			// show.
			if (this.panel.slots[i].gameObject.activeSelf)
			{
				this.panel.slots[i].Release();
			}
		}
	}

	/// <summary>
	/// Items 0 and 4 point at the same objects as the title and description labels. itemTable is
	/// not assigned here.
	/// </summary>
	public void Reset()
	{
		GameObject gameObject = base.transform.Find("Content/Btn_Full_Screen_Back").gameObject;
		this.uiManagerPanel.BT_Back = gameObject.GetComponent<UIButton>();
		gameObject = base.transform.Find("Content/Btn_Full_Screen_Close").gameObject;
		this.uiManagerPanel.BT_Close = gameObject.GetComponent<UIButton>();
		gameObject = base.transform.Find("Content/Full_Screen_Panel_Titled/Label").gameObject;
		this.panel.dlgTitle = gameObject.GetComponent<UILabel>();
		gameObject = base.transform.Find("Content/Panel").gameObject;
		this.panel.container = gameObject.transform;
		gameObject = base.transform.Find("Content/Panel/Table").gameObject;
		this.panel.table = gameObject.GetComponent<UITable>();
		gameObject = base.transform.Find("Content/Panel/Table/0_event_title").gameObject;
		this.panel.title = gameObject.GetComponent<UILabel>();
		this.panel.slots = new ActivityFestivalItemSlot[4];
		for (int i = 0; i < 4; i++)
		{
			gameObject = base.transform.Find("Content/Panel/Table/2_items/itemSlot" + i).gameObject;
			this.panel.slots[i] = gameObject.GetComponent<ActivityFestivalItemSlot>();
		}
		gameObject = base.transform.Find("Content/Panel/Table/4_event_description").gameObject;
		this.panel.description = gameObject.GetComponent<UILabel>();
		this.panel.items = new Transform[5];
		this.panel.items[0] = base.transform.Find("Content/Panel/Table/0_event_title");
		this.panel.items[1] = base.transform.Find("Content/Panel/Table/1_item_title");
		this.panel.items[2] = base.transform.Find("Content/Panel/Table/2_items");
		this.panel.items[3] = base.transform.Find("Content/Panel/Table/3_event_description_title");
		this.panel.items[4] = base.transform.Find("Content/Panel/Table/4_event_description");
	}
}
