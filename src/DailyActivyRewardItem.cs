/*
 * Displays one reward entry as an icon plus an "X count" label. The icon is either an item texture
 * loaded through BuilderFactory or a resource-style sprite. Each setter shows one of the two icon
 * widgets and hides the other, and Clear releases the loaded texture.
 */
using UnityEngine;

public class DailyActivyRewardItem : MonoBehaviour
{
    public UITexture itemIcon;
    public UITexture background;
    public UISprite resourceIcon;
    public UILabel count;
    /// <summary>
    /// Item id from the last SetItem, used by OnShowTip. The other setters leave it unchanged.
    /// </summary>
    int _itemId;

    public void OnShowTip()
    {
        Utils.ShowItemTip(_itemId, transform); 
    }

    public void SetItem(int itemId, int count)
    {
        _itemId = itemId;

        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);

        // Item counts are shown without thousands separators, unlike the resource and experience
        // setters.
        this.count.text = "X " + count.ToString();

        BuilderFactory.Instance.HandyBuild(itemIcon, info.ImagePath, null, true, false, string.Empty);

        Utils.SetItemBackground(background, itemId);

        NGUITools.SetActive(resourceIcon.gameObject, false);
        NGUITools.SetActive(itemIcon.gameObject, true);
    }

    public void SetResource(string resourcName, int count)
    {
        this.count.text = "X " + Utils.FormatThousands(count.ToString());
        resourceIcon.spriteName = Utils.GetResoureSpriteName(resourcName);
        NGUITools.SetActive(resourceIcon.gameObject, true);
        NGUITools.SetActive(itemIcon.gameObject, false);
    }

    

    public void SetDragonEXP(int count)
    {
        this.count.text = "X " + Utils.FormatThousands(count.ToString());
        string imagePath = string.Empty;

        BuilderFactory.Instance.HandyBuild(itemIcon, imagePath, null, true, false, string.Empty);

        NGUITools.SetActive(resourceIcon.gameObject, false);
        NGUITools.SetActive(itemIcon.gameObject, true);
    }

    public void SetLordEXP(int count)
    {
        this.count.text = "X " + Utils.FormatThousands(count.ToString());
        // Lord experience uses a fixed sprite in the resource slot rather than a loaded texture.
        resourceIcon.spriteName = "icon_player_profile_exp";

        NGUITools.SetActive(resourceIcon.gameObject, true);
        NGUITools.SetActive(itemIcon.gameObject, false);
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(itemIcon);
    }
}
