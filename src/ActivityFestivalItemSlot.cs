/*
 * Shows one festival reward item as an icon and a localized name. Setup looks up the item, builds
 * its texture and remembers the ID that the tip handlers use. Release frees the texture built by
 * Setup.
 */
using System;
using UnityEngine;

public class ActivityFestivalItemSlot : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UITexture itemIcon;

		public UILabel itemName;

		public UISprite border;
	}

	private int _itemId;

	[SerializeField]
	private ActivityFestivalItemSlot.Panel panel;

	/// <summary>
	/// An unknown ID changes nothing, so the slot keeps its previous ID, icon and name.
	/// </summary>
	public void Setup(int itemId)
	{
		ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(itemId);
		if (item != null)
		{
			this._itemId = itemId;
			BuilderFactory.Instance.Build(this.panel.itemIcon, item.ImagePath, null, true, false, true, string.Empty);
			this.panel.itemName.text = item.LocName;
		}
	}

	public void Release()
	{
		BuilderFactory.Instance.Release(this.panel.itemIcon);
	}

	public void OnIconClick()
	{
		Utils.ShowItemTip(this._itemId, this.panel.border.transform, 0L, 0L, 0);
	}

	public void OnIconPress()
	{
		Utils.DelayShowTip(this._itemId, this.panel.border.transform, 0L, 0L, 0);
	}

	public void OnIconRelease(Icon icon)
	{
		Utils.StopShowItemTip();
	}

	/// <summary>
	/// Fills only the icon and name references from the children named icon and name. The border
	/// used by the tips is not set here.
	/// </summary>
	private void Reset()
	{
		Transform transform = base.transform.FindChild("icon");
		this.panel.itemIcon = transform.GetComponent<UITexture>();
		transform = base.transform.FindChild("name");
		this.panel.itemName = transform.GetComponent<UILabel>();
	}
}
