/*
 * Fills one treasury row from a resource type and amount. The type string builds both the sprite
 * name, as type plus "_icon", and the localization key, as type plus "_name".
 */
using UnityEngine;

/// <summary>
/// item renderer of kingdom treasury
/// </summary>
public class KingdomTreasuryItemRenderer : MonoBehaviour
{
    public UISprite resSprite;
    public UILabel resName;
    public UILabel resAmount;

    private string _resType;
    private long _resAmount;

    public void SetData(string resType, long resAmount)
    {
        _resType = resType;
        _resAmount = resAmount;

        UpdateUI();
    }

    private void UpdateUI()
    {
        // An empty or null type leaves the row untouched. resName may be unassigned, while
        // resSprite and resAmount must be assigned.
        if (!string.IsNullOrEmpty(_resType))
        {
            resSprite.spriteName = _resType + "_icon";
            if (resName != null)
            {
                resName.text = Utils.XLAT(_resType + "_name");
            }
            resAmount.text = "[3FC526]" + Utils.FormatThousands(_resAmount.ToString()) + "[-]";
        }
    }
}
