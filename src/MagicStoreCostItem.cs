/*
 * Shows one cost item: its icon, its quality background and how many the player holds in the bag.
 */
using UnityEngine;

public class MagicStoreCostItem : MonoBehaviour
{
    public UITexture background;
    public UITexture icon;
    public UILabel count;
    private int _itemId;

    void SetUI(string iconPath, int itemCount, int quality = 0)
    {
        BuilderFactory.Instance.Build(icon, iconPath, null, true, false, true, string.Empty);
        BuilderFactory.Instance.Build(background, Utils.GetQualityImagePath(quality), null, true, false, true, string.Empty);
        count.text = itemCount.ToString();
    }

    public void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }

    /// <summary>
    /// Rebuilds only when the id changes. Because _itemId starts at 0, SetData(0) on a new instance
    /// does nothing, and an unknown id leaves the UI untouched.
    /// </summary>
    public void SetData(int itemId)
    {
        if (_itemId != itemId)
        {
            _itemId = itemId;
            ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
            if (info != null)
            {
                int itemCount = ItemBag.Instance.GetItemCount(_itemId);
                SetUI(info.ImagePath, itemCount, info.Quality);
            }
        }
    }

    /// <summary>
    /// Updates only the count label, for bag changes where the icon and quality stay the same.
    /// </summary>
    public void Refresh()
    {
        int itemCount = ItemBag.Instance.GetItemCount(_itemId);
        count.text = itemCount.ToString();
    }
}
