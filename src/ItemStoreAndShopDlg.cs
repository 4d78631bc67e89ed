/*
 * Container dialog that switches between a shop panel and an item store panel through a button
 * bar. It keeps the gold label in step with the local player's user data. On close it disposes
 * both panels and may queue a pending dragon knight level-up popup.
 */
using UnityEngine;
using UI;
using DB;

public class ItemStoreAndShopDlg : Dialog
{
	public UIButtonBar buttonBar;
	public ShopDlg shop;
	public ItemStoreDlg itemStore;
	public UILabel gold;
	
	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(orgParam);
		gold.text = PlayerData.inst.hostPlayer.Currency.ToString();
		buttonBar.OnSelectedHandler = OnSelectedHandler;
		OnSelectedHandler(1);
		AddEventHandler();
		ShowNpc();
	}

	/// <summary>
	/// The index argument is not read; the bar's SelectedIndex decides, where 1 means the shop
	/// panel and any other value the item store. The panel that is shown gets refreshed.
	/// </summary>
	void OnSelectedHandler(int index)
	{
		if(buttonBar.SelectedIndex == 1)
		{
			NGUITools.SetActive(shop.gameObject, true);
			NGUITools.SetActive(itemStore.gameObject, false);
			shop.Refresh();
		}
		else
		{
			NGUITools.SetActive(shop.gameObject, false);
			NGUITools.SetActive(itemStore.gameObject, true);
			itemStore.Refresh();
		}
	}

	private void OnUserDataUpdate(long uid)
	{
		if(uid == PlayerData.inst.uid)
		{
			DB.UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
			gold.text = Utils.FormatThousands(user.currency.gold.ToString());
		}
	}

	public void OnAddGoldHandler()
	{
		Utils.ShowIAPStore();
	}

	void AddEventHandler()
	{
		DBManager.inst.DB_User.onDataUpdate += OnUserDataUpdate;
	}
	
	void RemoveEventHandler()
	{
		DBManager.inst.DB_User.onDataUpdate -= OnUserDataUpdate;
	}
	
	/// <summary>
	/// IsLevelUp is cleared before the popup is queued, so a later close does not queue it again.
	/// </summary>
	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		RemoveEventHandler();
		shop.Dispose();
		itemStore.Dispose();
		ItemBag.Instance.ClearNewItems();
		DragonKnightData dragonKnightData = PlayerData.inst.dragonKnightData;
		if(dragonKnightData != null && dragonKnightData.IsLevelUp)
		{
		    dragonKnightData.IsLevelUp = false;
		    DragonKnightLevelUpPopup.Parameter param = new DragonKnightLevelUpPopup.Parameter();
		    param.dragonKnightData = dragonKnightData;
		    UIManager.inst.priorityPopupQueue.OpenPopup("DragonKnight/DragonKnightLevelUpPopup", param, 0);
		}
	}

	/// <summary>
	/// Sets the portrait texture only when the child at Content/npc exists and has a UITexture.
	/// </summary>
	void ShowNpc()
	{
		Transform t = transform.Find("Content/npc");
		if (t)
		{
			UITexture npcTexture = t.GetComponent<UITexture>();
			if (npcTexture)
			{
				Utils.SetPortrait(npcTexture, "Texture/STATIC_TEXTURE/tutorial_npc");
			}
		}
	}
}
