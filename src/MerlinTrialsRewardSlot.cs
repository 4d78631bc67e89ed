/*
 * One reward cell that shows either an item, with its icon and a name colored by quality, or the
 * trials coin, with its fixed icon. Press and release show and stop a delayed tooltip, and a click
 * shows the tooltip at once. In every case the coin gets a custom tip built from the payload's
 * name, description and image, and items get the standard item tip.
 */
using UnityEngine;

public class MerlinTrialsRewardSlot : MonoBehaviour
{
    [SerializeField] ItemIconRenderer _itemIcon;
    [SerializeField] UILabel _itemName;
    [SerializeField] UILabel _itemCount;

    int _itemId;
    int _count;
    bool _isCoin;

    /// <summary>
    /// Both tooltip paths later branch on the stored id and coin flag.
    /// </summary>
    public void SetData(int itemId, int count, bool isCoin = false)
    {
        _itemId = itemId;
        _count = count;
        _isCoin = isCoin;

        // The count label is optional on the prefab, so it is written only when it is assigned.
        if (_itemCount)
        {
            _itemCount.text = count.ToString();
        }

        if (isCoin)
        {
            _itemIcon.SetData(MerlinTrialsPayload.Instance.MerlinCoinImagePath);
        }
        else
        {
            // The item name is set only when the item exists in config and the name label is
            // assigned; a coin cell never sets a name.
            _itemIcon.SetData(itemId, string.Empty, true);
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (itemInfo != null && _itemName != null)
            {
                _itemName.text = itemInfo.LocName;
                EquipmentManager.Instance.ConfigQualityLabelWithColor(_itemName, itemInfo.Quality);
            }
        }
    }

    public void OnItemPress()
    {
        if (_isCoin)
        {
            Utils.DelayShowCustomTip(
                new ItemTipCustomInfo.ItemTipData(string.Empty, MerlinTrialsPayload.Instance.MerlinCoinName, 
                    MerlinTrialsPayload.Instance.MerlinCoinDescription, MerlinTrialsPayload.Instance.MerlinCoinImagePath, string.Empty), transform);
        }
        else
        {
            // The delayed tip pairs with OnItemRelease, which stops it.
            Utils.DelayShowTip(_itemId, transform);
        }
    }

    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick()
    {
        if (_isCoin)
        {
            Utils.ShowCustomItemTip(
                new ItemTipCustomInfo.ItemTipData(string.Empty, MerlinTrialsPayload.Instance.MerlinCoinName,
                    MerlinTrialsPayload.Instance.MerlinCoinDescription, MerlinTrialsPayload.Instance.MerlinCoinImagePath, string.Empty), transform);
        }
        else
        {
            Utils.ShowItemTip(_itemId, transform);
        }
    }
}
