/*
 * Shows one reward entry: a count label such as "x3" and an icon chosen by item id or by image
 * path.
 */
using UnityEngine;

public class Item2RewardInfo : MonoBehaviour
{

	public class Data
	{
		public int itemid;
		public float count;
		public string image;
	}

	public ItemIconRenderer icon;
	public UILabel enhance;

	public void SeedData (Data d)
	{
		if (null != enhance) {
			enhance.text = "x" + d.count;
		}
		if (null != enhance && 0 == d.count) {
			enhance.gameObject.SetActive ( false );
		}
		if (null != icon) {
			// Positive ids render from item data. Zero or negative ids fall back to d.image.
			if (d.itemid > 0) {
				icon.SetData (d.itemid, string.Empty);
			} else {
				icon.SetData (d.image);
			}
		}
	}
}
