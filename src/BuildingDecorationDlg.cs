/*
 * Lets the player preview and restore the stronghold's appearance. OnOpen subscribes to item
 * selection in the shop and warehouse lists, to the tab bar, and to user and city data updates.
 * OnShow then loads a city prefab under kingdomtarget and focuses the camera on the stronghold,
 * taking its BuildingDecoration. A selected item's Param1 is then previewed on both the stronghold
 * and the city effect copy, and OnHide puts back the saved decoration. OnClose disposes the lists
 * and removes every handler added in OnOpen.
 */
using UnityEngine;
using UI;
using I2.Loc;
using DB;
using System.Collections;

public class BuildingDecorationDlg : Dialog
{
	public ItemsForShopNew itemsShop;
	public ItemsWarehouse itemsHouse;
	public UIButtonBar bar;
	public UILabel title;
	public UIButton cityBt;
	public UIButton kingdomBt;
	public GameObject target;
	public GameObject kingdomtarget;
	private BuildingDecoration strongHoldDecoration;
	private CityDecorationVFX cityDecorationVFX;
	public UILabel gold;
	public UITexture targetIcon;

	public float strongholdZoomFocusDis = 0.8f;

	public UIButton defaultButton;
	/// <summary>
	/// Asks for confirmation only while a decoration is applied; with none set, the restore request
	/// is sent straight away.
	/// </summary>
	public void OnViewDefault()
	{
		string decoration = PlayerData.inst.playerCityData.decoration;
		if(!string.IsNullOrEmpty(decoration))
		{
			ShowWarn();
		}
		else
		{
			ViewDefault();
		}

	}

	void ShowWarn()
	{
		MessageBoxWith2Buttons.Parameter param = new MessageBoxWith2Buttons.Parameter();
		param.title = ScriptLocalization.Get("id_uppercase_warning", true);
		param.content =  ScriptLocalization.Get("stronghold_appearance_restore_confirm_description", true);
		param.yes = ScriptLocalization.Get("id_uppercase_confirm", true);
		param.no = ScriptLocalization.Get("id_uppercase_cancel", true);
		param.yesCallback = ViewDefault;
		param.noCallback =  null;
		UIManager.inst.OpenPopup("MessageBoxWith2Buttons", param);
	}

	void ViewDefault()
	{
		Hashtable postData = Utils.Hash("uid", PlayerData.inst.uid);
		// The callback clears the city effect preview and does not read the success flag.
		RequestManager.inst.SendRequest("city:restoreDecoration", postData, delegate (bool success, object result) {
			cityDecorationVFX.Clear();

		}, true);
	}

	public void OnViewCity()
	{
		NGUITools.SetActive(target, false);
		NGUITools.SetActive(kingdomBt.gameObject, true);
		NGUITools.SetActive(cityBt.gameObject, false);
	}

	private void AddBuilding(string path, GameObject parent)
	{
		// The parent is activated even if the prefab fails to load; the item lists are disposed
		// and the building is added, set to 512 wide and scaled to 2 only when it loads.
		GameObject prefab = AssetManager.Instance.HandyLoad(path, null) as GameObject;
		NGUITools.SetActive(parent, true);
        
        if (prefab != null)
        {

			Clear();
			GameObject building = NGUITools.AddChild(parent, prefab);

			strongHoldDecoration = building.AddComponent<BuildingDecoration>();
			UI2DSprite sprite = building.GetComponent<UI2DSprite>();
			sprite.width = 512;
			Vector3 scale = building.transform.localScale;
			scale.x = 2f;
			scale.y = 2f;
			building.transform.localScale = scale;

        }
	}

	public void OnViewKingdom()
	{
		NGUITools.SetActive(target, true);
		NGUITools.SetActive(kingdomBt.gameObject, false);
		NGUITools.SetActive(cityBt.gameObject, true);
	}

	public void OnItemSelected(int itemId)
	{
		// Items with no Param1 are ignored; Param1 is the decoration value passed to both the
		// stronghold preview and the city effect preview.
		ItemStaticInfo data = ConfigManager.inst.DB_Items.GetItem(itemId);
		if (data != null && !string.IsNullOrEmpty(data.Param1))
		{
			strongHoldDecoration.PreView(data.Param1);
			cityDecorationVFX.UpdateUI(data.Param1,PlayerData.inst.playerCityData.level);
		}
	}

	public void OnAddGoldClicked()
	{
		Utils.PopUpCommingSoon();
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		AddEventHandler();
		bar.SelectedIndex = 0;
		UpdateUI();
	}

	void FocusBuilding()
	{
		// Also takes the BuildingDecoration from the stronghold, which the selection, city update
		// and hide handlers all use, so OnShow must run before any of them.
		CitadelSystem.inst.FocusConstructionBuilding(CitadelSystem.inst.MStronghold.gameObject, targetIcon, 3000);
		strongHoldDecoration = CitadelSystem.inst.MStronghold.gameObject.GetComponent<BuildingDecoration>();
	}

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		PreLoad();
		FocusBuilding();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
        CitadelSystem.inst.MoveCameraBackToNormal();

        // After ClearFlag, the player's saved decoration is applied again, so the look previewed
        // in the dialog is replaced when it hides.
        strongHoldDecoration.ClearFlag();
        strongHoldDecoration.UpdateUI(PlayerData.inst.playerCityData.decoration, 1f);
    }

	/// <summary>
	/// Preload the view of the stronghold.
	/// </summary>
	private void PreLoad()
	{
		string prefabName = string.Empty;
		DB.CityData cityData = PlayerData.inst.playerCityData;

		// Stronghold level becomes a prefab index clamped to the array: level 0 or 1 gives 0, and
		// a level past the end gives the last entry.
		int index = System.Math.Min(System.Math.Max(0,cityData.buildings.level_stronghold-1),MapUtils.CityPrefabNames.Length-1);
		prefabName = "Prefab/Tiles/"+ MapUtils.CityPrefabNames[index];
		GameObject prefab = AssetManager.Instance.HandyLoad(prefabName, null) as GameObject;
		if(prefab)
		{
			// Each preload destroys the earlier copy, so only one city effect object lives under
			// kingdomtarget.
			if (cityDecorationVFX != null)
			{
				Destroy(cityDecorationVFX.gameObject);
			}
			GameObject go =  Utils.DuplicateGOB(prefab, kingdomtarget.transform);
			cityDecorationVFX = go.GetComponent<CityDecorationVFX>();
			Vector3 scale = kingdomtarget.transform.localScale;
			scale.x = scale.y = GetScale(index);
			kingdomtarget.transform.localScale = scale;
		}
		// If the prefab fails to load, the instance from an earlier show is updated instead.
		cityDecorationVFX.UpdateUI(PlayerData.inst.playerCityData.decoration,PlayerData.inst.playerCityData.level);
	}
	/// <summary>
	/// Gets the origin scale.
	/// </summary>
	/// <returns>The origin scale.</returns>
	/// <param name="level">Level.</param>
	private float GetScale(int level)
	{
		// The argument is the prefab index, not the level: stronghold level 14 gives index 13,
		// which falls in the second band and returns 3.
		if(level <= 12)
		{
			return 4;
		}
		else if(level <= 15)
		{
			return 3;
		}
		else 
		{
			return 2.2f;
		}
	}
	private void OnUserDataUpdate(long uid)
	{
		// Updates for other users are ignored; only the local player's gold is shown.
		if (uid == PlayerData.inst.uid)
		{
			DB.UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
			gold.text = Utils.FormatThousands(userData.currency.gold.ToString());
		}
	}

	/// <summary>
	/// Each subscription here is undone in RemoveEventHandler from OnClose, so OnOpen and OnClose
	/// must stay paired or the handlers run twice.
	/// </summary>
	void AddEventHandler()
	{
		itemsShop.OnItemSelected += OnItemSelected;
		itemsHouse.OnItemSelected += OnItemSelected;
		bar.OnSelectedHandler += OnSelectedViewChange;
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
		DBManager.inst.DB_City.onDataUpdate += OnCityUpdate;
	}

	void OnCityUpdate(long cityID)
	{
		if (cityID == PlayerData.inst.playerCityData.cityId )
		{
			strongHoldDecoration.PreView(PlayerData.inst.playerCityData.decoration);
			cityDecorationVFX.UpdateUI(PlayerData.inst.playerCityData.decoration,PlayerData.inst.playerCityData.level);
			// The restore button is shown only while a decoration is applied, matching the check
			// in OnViewDefault.
			NGUITools.SetActive(defaultButton.gameObject, !string.IsNullOrEmpty(PlayerData.inst.playerCityData.decoration));
		}
	}

	void RemoveEventHandler()
	{
		itemsShop.OnItemSelected -= OnItemSelected;
		itemsHouse.OnItemSelected -= OnItemSelected;
		bar.OnSelectedHandler -= OnSelectedViewChange;
		DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
		DBManager.inst.DB_City.onDataUpdate -= OnCityUpdate;
	}



	void UpdateUI()
	{
		NGUITools.SetActive(defaultButton.gameObject, !string.IsNullOrEmpty(PlayerData.inst.playerCityData.decoration));
		title.text = ScriptLocalization.Get("stronghold_uppercase_appearance", true);
		itemsShop.SetData(ItemBag.ItemType.castle_display);
		itemsHouse.SetData(ItemBag.ItemType.castle_display);
		DB.UserData userData = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
		gold.text = Utils.FormatThousands(userData.currency.gold.ToString());
	}

	void OnSelectedViewChange(int index)
	{
		SetView();
	}

	void SetView()
	{
		// Tab 0 shows the shop list and tab 1 the warehouse list; any other index hides both.
		NGUITools.SetActive(itemsShop.gameObject, bar.SelectedIndex == 0);
		NGUITools.SetActive(itemsHouse.gameObject, bar.SelectedIndex == 1);
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
		Clear();
		RemoveEventHandler();
	}

	void Clear()
	{
		itemsShop.Dispose();
		itemsHouse.Dispose();
		
	}
}
