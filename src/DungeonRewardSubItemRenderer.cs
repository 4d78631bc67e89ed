/*
 * One reward cell: the item icon, its localized name, and the count with thousands separators. One
 * of two frame sprites is shown, alternating by position. Null item info leaves the icon and
 * labels unchanged, but the frame is still set.
 */
using UnityEngine;

public class DungeonRewardSubItemRenderer : MonoBehaviour
{
    public UITexture itemTexture;
    public UILabel itemName;
    public UILabel itemCount;
    public UISprite itemFrame1;
    public UISprite itemFrame2;

	private ItemStaticInfo _itemInfo;
	private int _itemCount;
	private int _itemIndex;

	public void SetData(ItemStaticInfo itemInfo, int itemCount, int itemIndex)
	{
		_itemInfo = itemInfo;
		_itemCount = itemCount;
        _itemIndex = itemIndex;

		UpdateUI();
	}

    private void UpdateUI()
    {
        if (_itemInfo != null)
        {
            BuilderFactory.Instance.HandyBuild(itemTexture, _itemInfo.ImagePath, null, true, false, string.Empty);
            itemName.text = _itemInfo.LocName;
            itemCount.text = Utils.FormatThousands(_itemCount.ToString());
        }

        // An even index shows the first frame and an odd index the second; indexes 0, 1, 2 give
        // frames 1, 2, 1.
        NGUITools.SetActive(itemFrame1.gameObject, _itemIndex % 2 == 0);
        NGUITools.SetActive(itemFrame2.gameObject, _itemIndex % 2 == 1);
    }
}
