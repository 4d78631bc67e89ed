/*
 * Fills an item tooltip header from the static item config: it sets the name and description
 * labels, colours the name by quality, and loads the item image and a quality background through
 * BuilderFactory. Each SetData should later be paired with Dispose.
 */
using UnityEngine;

/// <summary>
/// Item tip base info.
/// </summary>
public class ItemTipBaseInfo : MonoBehaviour
{
    #region Public Fields

    public UITexture icon;
    public UITexture background;
    public UILabel itemName;
    public UILabel itemDesc;

    #endregion Public Fields

    #region Public Methods

    public void SetData(int itemId)
    {
        _itemId = itemId;
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(itemId);
        itemName.text = info.LocName;
        itemDesc.text = info.LocDescription;
        EquipmentManager.Instance.ConfigQualityLabelWithColor(itemName, info.Quality);
        BuilderFactory.Instance.Build(icon, info.ImagePath, null);
        BuilderFactory.Instance.Build(background, Utils.GetQualityImagePath(info.Quality), null);
    }

    #endregion Public Methods

    #region Private Fields

    private int _itemId;

    #endregion Private Fields

    /// <summary>
    /// Releases the two textures that SetData built on icon and background.
    /// </summary>
    public void Dispose()
    {
        BuilderFactory.Instance.Release(icon);
        BuilderFactory.Instance.Release(background);
    }
}
