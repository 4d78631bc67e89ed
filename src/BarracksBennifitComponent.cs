/*
 * Fills one section of barracks bonus rows for a troop type, choosing the section by
 * bennifitSource. The troop word from the type string fills eight property key patterns. Each key
 * found in the property config shows its name and, except in the other section, its value from the
 * local benefit entry for that key. The no-bonus label shows only when no key matched.
 */
using DB;
using System.Collections.Generic;

/// <summary>
/// 军营属性加成
/// </summary>
public class BarracksBennifitComponent : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Decides both the section title and which part of the benefit entry supplies the values.
    /// </summary>
    public BarracksBennifitSource bennifitSource;
    public UILabel title;
    public UILabel noBenifitLabel;
    public UILabel[] nameLabels;
    public UILabel[] valueLabels;

    /// <summary>
    /// The title lookup in UpdateUI indexes this map directly, so a source missing here throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<BarracksBennifitSource, string> titleKeyDic = new Dictionary<BarracksBennifitSource, string>()
    {
        { BarracksBennifitSource.HERO_SKILL, "id_barracks_bonuses_heroskills" },
        { BarracksBennifitSource.RESEARCH, "id_barracks_bonuses_research" },
        { BarracksBennifitSource.BUILDING, "id_barracks_bonuses_building" },
        { BarracksBennifitSource.OTHERS, "id_barracks_bonuses_other" }
    };

    /// <summary>
    /// Row order matches nameLabels and valueLabels by index. The loop runs over nameLabels.Length,
    /// so there can be at most eight name labels and at least as many value labels.
    /// </summary>
    public static string[] BENNIFITKEYS = new string[]
    {
        "prop_{0}_health" ,
        "prop_{0}_attack" ,
        "prop_{0}_defense" ,
        "prop_{0}_speed" ,
        "prop_{0}_load" ,
        "prop_{0}_upkeep" ,
        "prop_{0}_training_time" ,
        "prop_{0}_healing_time"
    };

    public void UpdateUI( string type )
    {
        // Takes the text after the first underscore, so "unit_infantry" gives "infantry" and the
        // key "prop_infantry_health". With no underscore, IndexOf returns -1 and the whole string
        // is used.
        string cName = type.Substring( type.IndexOf( "_" ) + 1 );
        title.text = I2.Loc.ScriptLocalization.Get( titleKeyDic[bennifitSource], true );

        bool showBenifit = false;
        for ( int i = 0; i < nameLabels.Length; i++ )
        {
            string nameKey = string.Format( BENNIFITKEYS[i], cName );
            // The benefit entry is dereferenced in the first three sections whenever the property
            // exists, so those keys need a matching entry.
            BenefitInfo benefitInfo = DBManager.inst.DB_Local_Benefit.Get( nameKey );
            switch ( bennifitSource )
            {
                case BarracksBennifitSource.HERO_SKILL:
                    if( ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )] != null )
                    {
                        nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )].Name;
                        valueLabels[i].text = benefitInfo.hero.value.ToString();
                        showBenifit = true;
                    }
                    else
                    {
                        nameLabels[i].text = string.Empty;
                        valueLabels[i].text = string.Empty;
                    }
                    break;
                case BarracksBennifitSource.RESEARCH:
                    if( ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )] != null )
                    {
                        nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )].Name;
                        valueLabels[i].text = benefitInfo.research.value.ToString();
                        showBenifit = true;
                    }
                    else
                    {
                        nameLabels[i].text = string.Empty;
                        valueLabels[i].text = string.Empty;
                    }
                    break;
                case BarracksBennifitSource.BUILDING:
                    if( ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )] != null )
                    {
                        nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )].Name;
                        valueLabels[i].text = benefitInfo.building.value.ToString();
                        showBenifit = true;
                    }
                    else
                    {
                        nameLabels[i].text = string.Empty;
                        valueLabels[i].text = string.Empty;
                    }
                    break;
                case BarracksBennifitSource.OTHERS:
                    if( ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )] != null )
                    {
                        nameLabels[i].text = ConfigManager.inst.DB_Properties[string.Format( BENNIFITKEYS[i], cName )].Name;
                        // This section lists property names only; its value column is always
                        // blank.
                        valueLabels[i].text = string.Empty;
                        showBenifit = true;
                    }
                    else
                    {
                        nameLabels[i].text = string.Empty;
                        valueLabels[i].text = string.Empty;
                    }
                    break;
            }
        }

        // Rows with no property are blanked, and the label appears only when every row was blank.
        noBenifitLabel.enabled = !showBenifit;
    }
}
