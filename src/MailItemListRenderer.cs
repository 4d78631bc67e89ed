/*
 * One tappable row in the mail item list. SetData stores the item, its static info and the click
 * callback, loads the icon from ImagePath and shows the quantity. OnClicked passes the stored item
 * to the callback if one is set.
 */
using UnityEngine;

public class MailItemListRenderer : MonoBehaviour {

	#region Inspector

	public UITexture m_ItemIcon;
	public UILabel m_ItemCount;
	#endregion

	#region private fields
	private System.Action<DB.ConsumableItemData> m_Callback = null;
	private ItemStaticInfo m_ItemInfo = null;
	private DB.ConsumableItemData m_ItemData = null;
	#endregion

	public void SetData(DB.ConsumableItemData itemData, ItemStaticInfo itemInfo, System.Action<DB.ConsumableItemData> callback)
	{
		m_ItemData = itemData;
		m_ItemInfo = itemInfo;
		m_Callback = callback;
		BuilderFactory.Instance.HandyBuild (m_ItemIcon, m_ItemInfo.ImagePath, null);
		m_ItemCount.text = itemData.quantity.ToString ();
	}

	/// <summary>
	/// Read by MailItemListPopup.OnCustomSort to order the rows by Priority.
	/// </summary>
	public ItemStaticInfo ItemInfo {
		get {
			return m_ItemInfo;
		}
	}

	public void OnClicked()
	{
		if (m_Callback != null)
			m_Callback (m_ItemData);
	}
}
