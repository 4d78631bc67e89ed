/*
 * Shows one resource line of a war report. SetItem turns the count into a short thousands label
 * and looks up hero equipment config by the numeric type for the sprite, falling back to the
 * default sprite name when the asset filename is empty.
 */
using UnityEngine;

public class WarReportResItem : MonoBehaviour
{
    private const string defaultItem = "helmet";

    public UISprite spriteIcon;
    public UILabel labelCount;

    private Hero_EquipmentData _item;

    public void SetItem(string type, string count)
    {
        int my = int.Parse(count);
        labelCount.text = Utils.FormatShortThousands(my);

		_item = ConfigManager.inst.DB_Hero_Equipment.GetData(int.Parse (type));
		spriteIcon.spriteName = !string.IsNullOrEmpty(_item.Asset_Filename) ? _item.Asset_Filename : defaultItem;  
    }

    #region Tooltip
    /// <summary>
    /// Press and hover both route to the same tooltip show and hide pair.
    /// </summary>
    public void OnPress(bool isDown)
    {
        if (isDown)
        {
            ShowTooltip();
        }
        else
        {
            HideTooltip();
        }
    }

    public void OnHover(bool isOver)
    {
        if (isOver)
        {
            ShowTooltip();
        }
        else
        {
            HideTooltip();
        }
    }

    private void ShowTooltip()
    {
    }

    private void HideTooltip()
    {
    }
    #endregion
}
