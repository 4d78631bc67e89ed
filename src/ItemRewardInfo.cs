/*
 * Fills an item reward cell from a Data record and stores its item id. Press, release and click
 * use that id to show or hide the item tooltip. The icon texture is built through BuilderFactory
 * and released again when the object is destroyed.
 */
using UnityEngine;

public class ItemRewardInfo : MonoBehaviour
{
	public class Data
	{
		public string name;
		public string icon;
		public float count;
		public int quality;
		public int itemId;
	}
	
	public UILabel name;
	public UITexture icon;
	public UILabel enhance;
	public UITexture background;
	public Transform border;

	/// <summary>
	/// Set by SeedData and read by the tooltip handlers, so seeding must happen first.
	/// </summary>
	int _itemId;

	public void SeedData (Data d)
	{
		_itemId = d.itemId;

		if ( null != name && d.name != null) {
			name.text = d.name;
		}
		
		if (null != enhance) {
			enhance.text = "x" + d.count;
		}
		if ( null != enhance && d.count == 0 ) {
			enhance.gameObject.SetActive (false);
		}
		
		if (d.icon != null) {
			BuilderFactory.Instance.Build(icon, d.icon, null);
		}
		
		Utils.SetItemNormalBackground(background, d.quality);
		Utils.SetItemNormalName(name, d.quality);
	}

	public void OnItemPress ()
	{
		Utils.DelayShowTip(_itemId, border, 0);
	}

	public void OnItemRelease ()
	{
		Utils.StopShowItemTip();
	}

	public void OnItemClick ()
	{
		Utils.ShowItemTip(_itemId, border, 0);
	}

    public void OnDestroy()
    {
        BuilderFactory.Instance.Release(icon);
    }
}
