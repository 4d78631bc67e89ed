/*
 * Shows one troop type's portrait, localized name and count, and Clear releases the portrait
 * texture through BuilderFactory.
 */
using UnityEngine;

public class AllianceRallyTroopItem : MonoBehaviour
{
    public UILabel troopsName;
    public UITexture icon;
    public UILabel troopCount;

    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    public void SetTroopInfo(Unit_StatisticsInfo unit, int count)
    {
        BuilderFactory.Instance.HandyBuild(this.icon, string.Format("{0}{1}", TEXTURE_PATH_PRE, unit.Image));
        // The localization key is the unit ID followed by "_name".
        troopsName.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", unit.ID, "_name"), true);
        troopCount.text = count.ToString();
    }

    public void Clear()
    {
        BuilderFactory.Instance.Release(icon);
    }
}
