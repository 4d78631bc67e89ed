/*
 * Fills one troop row by looking up the troop's config: the icon, the localized name and the tier
 * as a Roman numeral are set only when that config exists, while the count is always shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmbassySlotBarDetail : MonoBehaviour
{
    [System.Serializable]
    protected class Panel
    {
        public UITexture troopIcon;
        public UILabel troopName;
        public UILabel troopCount;
        public UILabel troopLevel;
    }

    [SerializeField]
    private Panel panel;
    
    public void Setup(string troopClass, int count)
    {
        Unit_StatisticsInfo info = ConfigManager.inst.DB_Unit_Statistics.GetData(troopClass);
        if (info != null)
        {
            BuilderFactory.Instance.HandyBuild(panel.troopIcon, info.Troop_ICON, null, true);
            panel.troopName.text = I2.Loc.ScriptLocalization.Get(info.Troop_Name_LOC_ID, true);
            panel.troopLevel.text = Utils.GetRomaNumeralsBelowTen(info.Troop_Tier);
        }
        // Written outside the null check, so an unknown troop class still shows its count.
        panel.troopCount.text = count.ToString();
    }

    /// <summary>
    /// Maps the five known troop classes to sprite names and returns an empty string for any other
    /// class.
    /// </summary>
    private string _GetTroopSpriteName(string troopClass)
    {
        switch(troopClass)
        {
            case "infantry":
                return "pic_infantry";
            case "ranged":
                return "pic_ranged";
            case "cavalry":
                return "pic_cavalry";
            case "artillery_close":
                return "pic_artillery_close";
            case "artillery_distance":
                return "pic_artillery_distant";
            default: return string.Empty;
        }
    }

    private static Dictionary<string, int> troopNameIdx;
    /// <summary>
    /// Returns the class string unchanged.
    /// </summary>
    private string _GetTroopName(string troopClass)
    {
        return troopClass;
    }
}
