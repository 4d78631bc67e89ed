/*
 * Shows the state of the wonder or of one of its towers, chosen by the ids passed in the
 * Parameter. LoadData picks the un-open or normal panel from cached wonder data and requests
 * server data. The callback stores the response, wraps the cached record in tower or wonder UI
 * data, fills the labels, attaches the tab bar and selects tab 0. Update then rewrites the
 * remaining time every frame, and isDestroy stops a late response from touching a destroyed popup.
 */
using System.Collections;
using UnityEngine;
using UI;
using I2.Loc;
using DB;

public class WonderStatePopup : Popup
{
	public UILabel title;
	public UIButtonBar bar;
	public GameObject[] contents;
	public UILabel desc;
	public UILabel remainTime;
	public WonderOccupyDetail occupy;
	public WonderRecordDetail recoders;
	public WonderHallOfFameDetail hallOfFame;

	private StateUIBaseData data;
	private int worldId;
	private long towerId;

	private bool isWonder = true;
	public GameObject normal;
	public GameObject unOpen;
	public UILabel unopenLabel;
	public GameObject content;
	public UITexture image;
	private object payload;
	bool isDestroy = false;

	public class Parameter : Popup.PopupParameter
	{
		public int worldId;
		public long townerId;
	}

	private void HildeTabContents()
	{
		for(int i = 0; i < contents.Length; ++i)
		{
			NGUITools.SetActive( contents[i], false);
		}
	}

	void OnSelectedItem(int index)
	{
		// Tab 0 needs no work because UpdateUI already filled the occupy view; tabs 1 and 2 are
		// filled again on every selection, and contents needs an entry for each index the bar can
		// emit.
		switch(index)
		{
		case 0:
			break;
		case 1:
			recoders.SetData(data);
			break;
		case 2:
			hallOfFame.SetData(data);
			break;
		}
		HildeTabContents();
		NGUITools.SetActive(contents[index], true);
	}

	void AddEventHandler()
	{
			// Assignment replaces any handler already on the bar instead of adding to it.
			bar.OnSelectedHandler = OnSelectedItem;
	}

	void RemoveEventHandler()
	{
			bar.OnSelectedHandler = null;
	}

	public void OnCloseHandler()
	{
		UIManager.inst.ClosePopup(ID);
	}

	private void Clear()
	{ 
		payload = null;
		occupy.Clear();
		recoders.Clear();
		hallOfFame.Clear();
		// Releases the banner texture built in OnOpen.
		BuilderFactory.Instance.Release(image);
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		Parameter param = orgParam as Parameter;

		worldId = param.worldId;
		towerId = param.townerId;

		LoadData(param.worldId, param.townerId);
		BuilderFactory.Instance.Build(image, "Texture/GUI_Textures/avalon_state_top_banner");
	}
		
	void OnDestroy()
	{
		isDestroy = true;
	}

	void LoadData(int worldId, long townerId = 0)
	{
		string api = "wonder:loadWonderData";

		Hashtable ht = Utils.Hash(
			"kingdom_id", worldId
		);

		var data = DBManager.inst.DB_Wonder.Get(worldId);
		// The open state is read from cached wonder data before the request returns, and a tower
		// id switches the un-open text to a different key.
		if(data.State == "unOpen")
		{
			string s = "throne_introduction_description";
			if(townerId > 0)
			{
				s = "throne_coming_soon_announcement";
			}
            unopenLabel.text = ScriptLocalization.Get(s, true);
			NGUITools.SetActive(unOpen, true);
			NGUITools.SetActive(normal, false);
        }
		else
		{
			NGUITools.SetActive(unOpen, false);
			NGUITools.SetActive(normal, true);
		}

		// A positive tower id switches to the tower request and adds tower_id; otherwise only
		// kingdom_id is sent.
		if(townerId > 0)
		{
			isWonder = false;
			api = "wonder:loadWonderTowerData";

			ht.Add("tower_id", townerId);
		}
		
		RequestManager.inst.SendRequest( api, ht, OnLoadDataCallback );
	}

	void OnLoadDataCallback(bool success, object result)
	{
		// The response can arrive after the object is destroyed, so the flag set in OnDestroy
		// stops any UI work.
		if(isDestroy)
			return;
		
		payload = result;

		CreateData();
		UpdateUI();
		AddEventHandler();
		// Tab handling is attached only once data exists.
		bar.SelectedIndex = 0;
	}

	void CreateData()
	{
		// If neither id is positive, data stays null and Update does nothing.
		data = null;
		if(towerId > 0)
		{
			var db = DBManager.inst.DB_WonderTower.Get( towerId, worldId);
			TowerStateUIData tdata = new TowerStateUIData();
			tdata.Data = db;
			this.data = tdata;
		}
		else if(worldId > 0)
		{
			var db = DBManager.inst.DB_Wonder.Get( worldId);
			WonderStateUIData uidata = new WonderStateUIData();
			uidata.Data = db;
			data = uidata;
		}
	}

	void UpdateUI()
	{
		if(isDestroy)
			return;

		NGUITools.SetActive(content, true);

		occupy.SetData(data, payload);
		title.text = data.Title;
		remainTime.text = Utils.FormatTime(data.RemainTime);
		desc.text = data.Desc;
	}

	void Update()
	{
		if(isDestroy || data == null)
			return;
		
		// The timer always reads the wonder's state, even for a tower: while it is fighting with
		// no owning alliance the fixed 28800 is shown, otherwise the data's RemainTime.
		var dbData = DBManager.inst.DB_Wonder.Get( worldId);
        int targetTime = 28800;
        if (dbData != null)
        {

			if(dbData.State =="fighting")
			{
				
				if(dbData.OWNER_ALLIANCE_ID > 0)
				{
					targetTime = data.RemainTime;
				}
			}
			else
			{
				targetTime = data.RemainTime;
			}
			remainTime.text = Utils.FormatTime(targetTime);
        }
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();
		RemoveEventHandler();
		// A null data stops the per-frame timer update.
		data = null;
	}
}
