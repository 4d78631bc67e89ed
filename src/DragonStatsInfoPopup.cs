/*
 * Shows two boost lines for the player's dragon. Each line joins the level boost from the
 * DragonInfo passed in with either the dark or the light tendency boost, looked up from the
 * dragon's current tendency.
 */
using UnityEngine;
using UI;
using DB;

public class DragonStatsInfoPopup : Popup 
{
    public static string DRAGON_STATS_INFO_POPUP = "Dragon/DragonStatsInfoPopup";

    public class Parameter : UI.Popup.PopupParameter
    {
        public DragonInfo dragonInfo;
    }

    public UILabel boostLabel1;
    public UILabel boostLabel2;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter p = orgParam as Parameter;
        UpdateUI(p.dragonInfo);
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    private void UpdateUI(DragonInfo dragonInfo)
    {
        ConfigDragonTendencyBoostInfo boostInfo = ConfigManager.inst.DB_ConfigDragonTendencyBoost.GetData(PlayerData.inst.dragonData.tendency);

        // Both labels begin with the same level boost; only the appended tendency part differs.
        boostLabel1.text = string.Format("{0:P2}", dragonInfo.level_boost) + this.ConfigBoost(boostInfo.dark_boost);
        boostLabel2.text = string.Format("{0:P2}", dragonInfo.level_boost) + this.ConfigBoost(boostInfo.light_boost);
    }

    /// <summary>
    /// Parses with invariant culture, so "0.05" reads the same in any locale. Zero and above render
    /// green with a plus; negatives render red with a minus and the magnitude, so -0.1 shows as
    /// minus 10.00 percent.
    /// </summary>
    private string ConfigBoost(string boost)
    {
        float v = float.Parse(boost, System.Globalization.CultureInfo.InvariantCulture);
        if (v >= 0)
        {
            return "[00FF00FF]" + "+" + string.Format("{0:P2}", v);
        }
        else
        {
            return "[FF0000FF]" + "-" + string.Format("{0:P2}", -v);
        }
    }

    public void OnCloseButtonClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
