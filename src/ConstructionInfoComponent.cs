/*
 * Fills the upgrade-unlocks panel for a building. FeedContent stores the building and reward
 * object and picks a drawer from the building type: university lists research, the five troop
 * buildings list troops, fortress lists traps, and any other type hides the panel. Each drawer
 * first lists what the current level unlocks; the university and troop drawers otherwise search
 * higher levels for the first one that unlocks something and hide the panel if none does. Grid
 * items are cloned from the icon templates.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionInfoComponent : MonoBehaviour
{
    public UILabel status1Label;

    public UIGrid grid;

    public UIScrollView scrollView;

    public GameObject scrollTip;

    public Icon researchTemplate;
    public Icon unitTemplate;

    /// <summary>
    /// The scroll tip shows only above this count: three listed items show it, two keep it hidden.
    /// </summary>
    private const int SCROLL_TIP_SHOW_COUNT = 2;

    BuildingInfo buildingInfo;

    GameObject rewardObject;

    /// <summary>
    /// rewardObject is hidden only when the current level itself unlocks troops or traps; the
    /// university and look-ahead paths leave it as it is.
    /// </summary>
    public void FeedContent(BuildingInfo buildingInfo, GameObject rewardObject)
    {
        this.buildingInfo = buildingInfo;
        this.rewardObject = rewardObject;

        switch (buildingInfo.Type)
        {
            case "university":
                {
                    DrawUniversity();
                }
                break;
            case "barracks":
            case "range":
            case "stables":
            case "sanctum":
            case "workshop":
                {
                    DrawTroop();
                }
                break;
            case "fortress":
                {
                    DrawTrap();
                }
                break;
            default:
                {
                    // Building types without an unlock list hide the whole panel.
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    private void DrawUniversity()
    {
        // Re-activated on every call, since an earlier FeedContent may have hidden the panel.
        gameObject.SetActive(true);
        List<TechLevel> techLevel = ResearchManager.inst.GetUnlockTechLevel(buildingInfo.internalId);

        if (techLevel.Count > 0)
        {
            status1Label.text = Utils.XLAT("upgrade_unlocks_research");
            ClearGrid();
            //there are unlock techs in this building
            for (int j = 0; j < techLevel.Count; j++)
            {
                GameObject reasearchh = NGUITools.AddChild(grid.gameObject, researchTemplate.gameObject);
                reasearchh.SetActive(true);
                Icon icon = reasearchh.GetComponent<Icon>();
                icon.FeedData(new IconData(techLevel[j].Tech.IconPath, new string[] { techLevel[j].Name }));
            }

            scrollTip.SetActive(techLevel.Count > SCROLL_TIP_SHOW_COUNT ? true : false);
        }
        else
        {
            List<TechLevel> values = new List<TechLevel>();

            BuildingInfo nextBuildingInfo = null;

            // Scans from the next level up to level 30 and stops at the first level whose internal
            // id unlocks any tech: at level 5 with nothing at 6 and two techs at 7, the loop ends
            // with nextBuildingInfo at level 7 and values holding those two techs. At level 30 or
            // above the loop never runs, nextBuildingInfo stays null and the panel is hidden
            // below.
            for (int i = buildingInfo.Building_Lvl + 1; i <= 30; i++)
            {
                nextBuildingInfo = ConfigManager.inst.DB_Building.GetData(buildingInfo.Type, i);
                values = ResearchManager.inst.GetUnlockTechLevel(nextBuildingInfo.internalId);
                if (values.Count > 0)
                    break;
            }


            ClearGrid();
            //there are unlock techs in the next level
            for (int j = 0; j < values.Count; j++)
            {
                GameObject reasearchh = NGUITools.AddChild(grid.gameObject, researchTemplate.gameObject);
                reasearchh.SetActive(true);
                Icon icon = reasearchh.GetComponent<Icon>();
                icon.FeedData(new IconData(values[j].Tech.IconPath, new string[] { values[j].Name }));
            }

            scrollTip.SetActive(values.Count > SCROLL_TIP_SHOW_COUNT ? true : false);

            if (nextBuildingInfo != null && values.Count > 0)
            {
                // The found level fills the localized format string, e.g. 7 in the trace above.
                status1Label.text = string.Format(Utils.XLAT("upgrade_level_unlocks_troops_description"), nextBuildingInfo.Building_Lvl);
            }
            else
            {
                //nothing unlocked for uni.
                gameObject.SetActive(false);
            }
        }
        // Lays out the newly added icons and scrolls the list back to its start.
        grid.Reposition();
        scrollView.ResetPosition();
    }

    private void DrawTroop()
    {
        gameObject.SetActive(true);
        List<Unit_StatisticsInfo> values = ConfigManager.inst.DB_Unit_Statistics.GetUnitsUnlockedByBuilding(buildingInfo.Type, buildingInfo.Building_Lvl);
        if (values.Count > 0)
        {
            status1Label.text = Utils.XLAT("upgrade_unlocks_troops");
            rewardObject.SetActive(false);
            ClearGrid();
            //there are unlocked troops in this building
            for (int j = 0; j < values.Count; j++)
            {
                GameObject troop = NGUITools.AddChild(grid.gameObject, unitTemplate.gameObject);
                troop.SetActive(true);
                Icon icon = troop.GetComponent<Icon>();
                // Each troop icon gets two strings: the localized troop name and its tier passed
                // through GetRomaNumeralsBelowTen.
                icon.FeedData(new IconData(values[j].Troop_ICON, new string[] { Utils.XLAT(values[j].Troop_Name_LOC_ID), Utils.GetRomaNumeralsBelowTen(values[j].Troop_Tier) }));
            }

            scrollTip.SetActive(values.Count > SCROLL_TIP_SHOW_COUNT ? true : false);
        }
        else
        {
            List<Unit_StatisticsInfo> nextValues = new List<Unit_StatisticsInfo>();

            BuildingInfo nextBuildingInfo = null;

            // Same look-ahead as the university: checks the units unlocked by each higher level of
            // this type up to 30 and stops at the first non-empty list, which is then shown; when
            // no level yields units the panel is hidden.
            for (int i = buildingInfo.Building_Lvl + 1; i <= 30; i++)
            {
                nextBuildingInfo = ConfigManager.inst.DB_Building.GetData(buildingInfo.Type, i);
                nextValues = ConfigManager.inst.DB_Unit_Statistics.GetUnitsUnlockedByBuilding(nextBuildingInfo.Type, nextBuildingInfo.Building_Lvl);
                if (nextValues.Count > 0)
                    break;
            }

            ClearGrid();
            //there are unlocked troops in the next level
            for (int j = 0; j < nextValues.Count; j++)
            {
                GameObject troop = NGUITools.AddChild(grid.gameObject, unitTemplate.gameObject);
                troop.SetActive(true);
                Icon icon = troop.GetComponent<Icon>();
                icon.FeedData(new IconData(nextValues[j].Troop_ICON, new string[] { Utils.XLAT(nextValues[j].Troop_Name_LOC_ID), Utils.GetRomaNumeralsBelowTen(nextValues[j].Troop_Tier) }));
            }

            scrollTip.SetActive(nextValues.Count > SCROLL_TIP_SHOW_COUNT ? true : false);

            if (nextBuildingInfo != null && nextValues.Count > 0)
            {
                status1Label.text = string.Format(Utils.XLAT("upgrade_level_unlocks_troops_description"), nextBuildingInfo.Building_Lvl);
            }
            else
            {
                //nothing unlocked
                gameObject.SetActive(false);
            }
        }

        grid.Reposition();
        scrollView.ResetPosition();
    }

    private void DrawTrap()
    {
        gameObject.SetActive(true);
        // Traps have no look-ahead: when the fortress's current level unlocks nothing, the panel
        // is simply hidden.
        List<Unit_StatisticsInfo> values = ConfigManager.inst.DB_Unit_Statistics.GetUnitsUnlockedByBuilding(buildingInfo.Type, buildingInfo.Building_Lvl);
        if(values.Count > 0)
        {
            rewardObject.SetActive(false);
            status1Label.text = Utils.XLAT("upgrade_unlocks_traps");
            ClearGrid();
            //there are unlocked traps in this building
            for (int j = 0; j < values.Count; j++)
            {
                GameObject troop = NGUITools.AddChild(grid.gameObject, unitTemplate.gameObject);
                troop.SetActive(true);
                Icon icon = troop.GetComponent<Icon>();
                icon.FeedData(new IconData(values[j].Troop_ICON, new string[] { Utils.XLAT(values[j].Troop_Name_LOC_ID), Utils.GetRomaNumeralsBelowTen(values[j].Troop_Tier) }));
            }

            scrollTip.SetActive(values.Count > SCROLL_TIP_SHOW_COUNT ? true : false);
        }
        else
        {
            gameObject.SetActive(false);
        }

        grid.Reposition();
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Every path that adds icons calls this first, so icons from an earlier FeedContent do not
    /// pile up.
    /// </summary>
    void ClearGrid()
    {
        UIUtils.CleanGrid(grid);
    }
}
