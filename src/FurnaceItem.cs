/*
 * Shows one bag item as a grid cell with its icon, quality frame and count. A click opens
 * ItemUseOrBuyPopup in use mode. The amount chosen there comes back through OnSelectedItem, is
 * kept in _useCount and is forwarded to OnItemSelected. Refresh and Clear later match the shown
 * count to the bag.
 */
using UnityEngine;
using UI;

public class FurnaceItem : MonoBehaviour
{
	public UITexture background;
	public UITexture icon;
	public UILabel count;

	private int _itemId;

	public GameObject selectedGo;

    private int _useCount;

	public System.Action<int, int> OnItemSelected;

	/// <summary>
	/// Tab index of the owning list, set by the dialog when it creates the cell; -1 until then.
	/// </summary>
	public int containIndex = -1;

	private void SetUI(string iconPath , int itemCount , int quality = 0)
	{
        BuilderFactory.Instance.Build(icon, iconPath, null, true, false, true);
        BuilderFactory.Instance.Build(background, Utils.GetQualityImagePath(quality), null, true, false, true);
        count.text = itemCount.ToString();
    }

	public void Dispose()
	{
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }

	public void SetData(int itemId)
	{
		_itemId = itemId;

		// The id is stored even when no config row exists, but then the visuals are left
		// unchanged.
		var itemData = ConfigManager.inst.DB_Items.GetItem(itemId);
		if (itemData != null)
		{
            var myCount = ItemBag.Instance.GetItemCount(_itemId);
            SetUI(itemData.ImagePath, myCount, itemData.Quality);
        }
	}

	public void Refresh()
	{
		long count = ItemBag.Instance.GetItemCount(_itemId);
        // Shows the smaller of the owned and chosen amounts. Owning 10 with 3 chosen shows 3, and
        // owning 2 with 3 chosen shows 2. With nothing chosen it shows the owned count.
        if (_useCount > 0 && count > 0)
        {
            count = Mathf.Min((int)count, _useCount);
        }
		this.count.text = count.ToString();
	}
    
	/// <summary>
	/// Drops the selection. When the bag no longer holds the item, it hides the whole cell and
	/// returns false, which tells the caller to reposition the grid.
	/// </summary>
	public bool Clear()
	{
        var myCount = ItemBag.Instance.GetItemCount(_itemId);
        _useCount = 0;
        if (myCount <= 0)
        {
            NGUITools.SetActive(gameObject, false);
            return false;
        }
        this.count.text = myCount.ToString();
        NGUITools.SetActive(selectedGo, false);
		return true;
	}

	public void OnClickHandler()
	{
        ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
        parameter.item_id = _itemId;
        parameter.type = ItemUseOrBuyPopup.Parameter.Type.UseItem;
        // Allows choosing zero, which OnSelectedItem treats as cancelling the selection.
        parameter.canZero = true;
        parameter.onSelectItemsCallBack = OnSelectedItem;
        UIManager.inst.OpenPopup("ItemUseOrBuyPopup", parameter);
	}

    /**
     * count == 0 代表是取消选择
     */
    private void OnSelectedItem(int itemId, int count)
    {
        NGUITools.SetActive(selectedGo, count > 0);
        _useCount = count;
        if (null != OnItemSelected)
        {
            OnItemSelected(itemId, count);
        }
        if (count == 0)
        {
            count = ItemBag.Instance.GetItemCount(itemId);
        }
        this.count.text = count.ToString();
    }

	public void OnItemPress()
	{
        Utils.DelayShowTip(_itemId, transform);
	}

	public void OnItemRelease()
	{
		Utils.StopShowItemTip();
	}

}
