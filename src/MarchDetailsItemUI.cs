/*
 * Three small NGUI views for one troop or legend entry. MarchDetailSlot is filled through
 * write-only properties. The other two are filled through Set methods and each has a Clear that
 * releases the icon texture and hides the content object.
 */
using UnityEngine;

public class MarchDetailSlot : MonoBehaviour
{
    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    
    public UITexture TT_troopIcon;
    public UILabel LB_troopName;
    public UILabel LB_troopCount;

    /// <summary>
    /// Assigning a unit id looks up its statistics and loads the portrait from TEXTURE_PATH_PRE
    /// plus the unit's Image. It then sets the name from the localisation key made of the unit ID
    /// plus "_name".
    /// </summary>
    public string troopID 
    {
        set 
        {
            Unit_StatisticsInfo d = ConfigManager.inst.DB_Unit_Statistics.GetData(value);
            BuilderFactory.Instance.HandyBuild(TT_troopIcon, string.Format("{0}{1}", TEXTURE_PATH_PRE, d.Image), null, true, false, string.Empty);
            LB_troopName.text = I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", d.ID, "_name"), true);
        }
    }
     
    public int troopCount
    {
        set
        {
            // Formats the count through Utils.ConvertNumberToNormalString, whereas
            // MarchTroopItemUI shows the count's plain ToString.
            LB_troopCount.text = Utils.ConvertNumberToNormalString(value);
        }
    }

}

public class MarchLegendItemUI : MonoBehaviour
{
    public UITexture legendIconTexture;
    public UILabel legendLevel;
    public UILabel legendPower;
    public GameObject content;
    /// <summary>
    /// Shows the level with a "Lv." prefix (level 7 shows as "Lv.7"); the icon comes from the
    /// legend config looked up by LegendID.
    /// </summary>
    public void SetLengendInfo(DB.LegendData src)
    {
        LegendInfo info = ConfigManager.inst.DB_Legend.GetLegendInfo(src.LegendID);

        legendLevel.text = "Lv." + src.Level.ToString();
        legendPower.text = src.Power.ToString();

        BuilderFactory.Instance.HandyBuild(legendIconTexture, info.Icon, null, true, false, string.Empty);
    }


    public void Clear()
    {
        BuilderFactory.Instance.Release(legendIconTexture);
        NGUITools.SetActive(content, false);
    }
}

public class MarchTroopItemUI : MonoBehaviour
{
    public UITexture troopIcon;
    public UILabel troopName;
    public UILabel troopCount;
    public GameObject content;
    private const string TEXTURE_PATH_PRE = "Texture/Unit/portrait_unit_";

    public void SetTroopInfo(Unit_StatisticsInfo unit, int count)
    {

        BuilderFactory.Instance.HandyBuild(troopIcon, string.Format("{0}{1}", TEXTURE_PATH_PRE, unit.Image),null, true, false, string.Empty);
        troopName.text =  I2.Loc.ScriptLocalization.Get(string.Format("{0}{1}", unit.ID, "_name"), true);
        troopCount.text = count.ToString();
    }

    /// <summary>
    /// Releases the icon loaded by SetTroopInfo and hides content; MarchDetailDlg reactivates the
    /// item's children before filling it again.
    /// </summary>
    public void Clear()
    {
        BuilderFactory.Instance.Release(troopIcon);
        NGUITools.SetActive(content, false);
    }
}
