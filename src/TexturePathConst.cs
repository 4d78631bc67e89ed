using UnityEngine;

/// <summary>
/// 一些Item图标和其他图标的路径
/// </summary>
public class TexturePathConst {

    #region  icon

    /// <summary>
    /// 体能图标icon路径
    /// </summary>
    public const string ICON_POWER = "Texture/Reward/icon_power";

    /// <summary>
    /// 经验图标icon路径
    /// </summary>
    public const string ICON_DRAGON_EXP = "Texture/ItemIcons/item_dragon_exp";

    /// <summary>
    /// 光ICON
    /// </summary>
    public const string ICON_DRAGON_LIGHT = "Texture/Dragon/icon_dragon_power_light";

    /// <summary>
    /// 暗ICON
    /// </summary>
    public const string ICON_DRAONG_DARK = "Texture/Dragon/icon_dragon_power_dark";

    #endregion
}
