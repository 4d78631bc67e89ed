/*
 * Shows one reward item's icon, count and background, and shows the item tip on press or click.
 */
using UnityEngine;

public class IAPDailyRewardItemRender : MonoBehaviour {

    public UILabel itemCount;
    public UITexture itemTexture;
    public UITexture border;

    private int itemId;

    /// <summary>
    /// Keeps the item id for the tip handlers, builds the icon texture and sets the background from
    /// the same id.
    /// </summary>
    public void SetData(ItemStaticInfo itemStaticInfo, int itemCount)
    {
        itemId = itemStaticInfo.internalId;
        this.itemCount.text = itemCount.ToString();
        BuilderFactory.Instance.Build(itemTexture, itemStaticInfo.ImagePath, null, true, false, true, string.Empty);
        Utils.SetItemBackground(border, itemStaticInfo.internalId);
    }

    /// <summary>
    /// Frees the icon texture built in SetData; the row's Release calls this before the row is
    /// destroyed.
    /// </summary>
    public void Release()
    {
        BuilderFactory.Instance.Release(itemTexture);
    }

    public void OnClickHandler()
    {
        Utils.ShowItemTip(this.itemId, border.transform, 0, 0, 0);
    }

    public void OnReleaseHandler()
    {
        Utils.StopShowItemTip();
    }

    public void OnPressHandler()
    {
        Utils.DelayShowTip(this.itemId, border.transform, 0, 0, 0);
    }
}
