/*
 * One row of shop item renderers in the shop list. It fills its renderers from shop ids, keeps at
 * most one of them selected, and passes selection changes and custom buy actions upward through
 * its callbacks.
 */
using System;
using UnityEngine;
using DB;

public class ShopItemGroupRenderer : MonoBehaviour
{
	public ShopItemRenderer[] renderers;
	public Action<bool, int> OnSelectedHandler;
	public Action<int> OnCustomBuy;

	/// <summary>
	/// Mirrors the Selected state of the item that last reported a change, and is cleared by
	/// HideHightLight.
	/// </summary>
	public bool Selected
	{
		get;
		private set;
	}
	
	public void HideHightLight()
	{
		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].Selected = false;
		}
		Selected = false;
	}
	
	public void Dispose()
	{
		for(int i = 0; i < renderers.Length; i++)
		{
			renderers[i].Dispose();
		}
		OnSelectedHandler = null;
	}

	public bool Contains(int shopId)
	{
		for(int i = 0; i < renderers.Length; i++) 
		{
			if(renderers[i].Shop_ID == shopId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each positive id fills the renderer at the same position and attaches it to this object's
	/// drag scroll view. Renderers from the count of positive ids onward are then hidden; for
	/// example, ids [x] on a two-renderer row hide renderer 1.
	/// </summary>
	public void SetData(params int[] ids)
	{
		int subIdx = 0;
		UIDragScrollView dragScrollView = gameObject.GetComponent<UIDragScrollView>();
		for (int i = 0; i < ids.Length; i++)
		{
			if (ids[i] > 0)
			{
				subIdx++;
				renderers[i].FeedData(GetIconData(ids[i]));
				renderers[i].Selected = false;
				renderers[i].OnSelectedHandler = OnSelected;
				renderers[i].OnCustomBuy = OnCustomBuy;
				NGUITools.SetActive(renderers[i].gameObject, true);
				renderers[i].SetScrollView(dragScrollView.scrollView);
			}
		}
		
		if (renderers.Length > subIdx)
		{
			for (int i = subIdx; i < renderers.Length; i++)
			{
				NGUITools.SetActive(renderers[i].gameObject, false);
			}
		}
	}

	/// <summary>
	/// Deselects the other renderers, copies the item's state into Selected, and passes that state
	/// with the item's shop id to OnSelectedHandler.
	/// </summary>
	void OnSelected(ShopItemRenderer item)
	{
		for(int i = 0; i < renderers.Length; i++)
		{
			if(renderers[i] != item)
			{
				renderers[i].Selected = false;
			}
		}
		
		Selected = item.Selected; 
		if(OnSelectedHandler != null)
		{
			OnSelectedHandler(item.Selected, item.Shop_ID);
		}
	}

	private IconData GetIconData(int shopId)
	{
		ShopStaticInfo shopInfo = ConfigManager.inst.DB_Shop.GetShopDataByInternalId(shopId);
		ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(shopInfo.Item_InternalId);
		IconData iconData = new IconData();
		iconData.image = itemInfo.ImagePath;
		// Data holds the shop id that was passed in, not the item id.
		iconData.Data = shopId;
		iconData.contents = new string[2];
		iconData.contents[0] = itemInfo.LocName;
		iconData.contents[1] = itemInfo.LocDescription;
		return iconData;
	}
	
}
