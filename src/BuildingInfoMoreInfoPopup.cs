/*
 * Fills a stats popup that lists a building type's benefit values for every level found in config.
 * OnShow passes the parameter's BuildingInfo to InitUI, which stores it and sets the title before
 * showAllBennifitInfo rebuilds the table. The current building's non-empty benefit IDs choose up
 * to two column titles. One cloned StatsRow is then added for each level record from DB_Building.
 * Watchtower and training buildings show per-level translated text in place of numeric values.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class BuildingInfoMoreInfoPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public BuildingInfo info;
    }
    
    public UILabel BigTitle;
    public UILabel StatsDescription;
    public UILabel LevelLabel;
    public GameObject mStatsPage;
    public GameObject StatsRow;
    public GameObject[] BennifitTitles;

    /// <summary>
    /// The building the popup was opened for; its Type picks which level records are loaded and its
    /// level picks the highlighted row.
    /// </summary>
    private BuildingInfo buildingInfo;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        // The cast uses as, so a parameter of another type leaves param null and InitUI fails on
        // it.
        BuildingInfoMoreInfoPopup.Parameter param = orgParam as BuildingInfoMoreInfoPopup.Parameter; 

        base.OnShow(orgParam);
        InitUI(param.info);
    }

    private void InitUI(BuildingInfo info)
    {
        buildingInfo = info;

        BigTitle.text = Utils.XLAT(info.Type + "_name");
        showAllBennifitInfo();
    }

    public void OnClosePressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }

    private void showAllBennifitInfo()
    {
        this.StatsDescription.text = Utils.XLAT(buildingInfo.Type + "_description");
        this.LevelLabel.text = Utils.XLAT("walls_info_more_level");

        // Rows from an earlier showing are destroyed before new clones are added under the same
        // table.
        Transform tableTransform = this.mStatsPage.GetComponentInChildren<UITable>().transform;
        for (int i = 0; i < tableTransform.childCount; i++)
        {
            UnityEngine.Object.Destroy(tableTransform.GetChild(i).gameObject);
        }

        // Empty ID slots are skipped, so the list is compacted; with only slots 1 and 3 filled,
        // slot 3's ID sits at index 1.
        List<string> benefitIdList = new List<string>();
        if (buildingInfo.Benefit_ID_1.Length > 0)
        {
            benefitIdList.Add(buildingInfo.Benefit_ID_1);
        }
        if (buildingInfo.Benefit_ID_2.Length > 0)
        {
            benefitIdList.Add(buildingInfo.Benefit_ID_2);
        }
        if (buildingInfo.Benefit_ID_3.Length > 0)
        {
            benefitIdList.Add(buildingInfo.Benefit_ID_3);
        }

        // Only two title objects are used; a third benefit ID gets no column and its title stays
        // untouched.
        for (int i = 0; i < 2; i++)
        {
            if (i < benefitIdList.Count)
            {
                // IDs are stored as strings and parsed to int to index DB_Properties, so a
                // non-numeric ID throws here.
                PropertyDefinition propertyDefinition = ConfigManager.inst.DB_Properties[int.Parse(benefitIdList[i])];
                this.BennifitTitles[i].SetActive(true);
                this.BennifitTitles[i].GetComponent<UILabel>().text = propertyDefinition.Name;
            }
            else
            {
                this.BennifitTitles[i].SetActive(false);
            }
        }

        // The template row is hidden so only the activated clones appear in the table.
        this.StatsRow.SetActive(false);
        List<BuildingInfo> buildingInfoList = new List<BuildingInfo>();

        // Level records are looked up by keys such as "walls_1" up to "walls_30"; missing levels
        // are skipped, so the list can be shorter than 30.
        for (int level = 1; level <= 30; level++)
        {
            string type = buildingInfo.Type + "_" + level;
            BuildingInfo info = ConfigManager.inst.DB_Building.GetData(type);
            if (info != null)
            {
                buildingInfoList.Add(info);
            }
        }

        // Each clone is parented to the table with unit local scale and labelled with its record's
        // own Building_Lvl.
        for (int i = 0; i < buildingInfoList.Count; i++)
        {
            BuildingInfo info = buildingInfoList[i];

            GameObject go = GameObject.Instantiate(this.StatsRow) as GameObject;
            go.SetActive(true);
            go.transform.parent = tableTransform;
            go.transform.localScale = Vector3.one;
            Transform level = go.transform.Find("Level");
            level.GetComponent<UILabel>().text = info.Building_Lvl.ToString();

            // Values are compacted with the same empty-slot rule as the IDs, so index j pairs with
            // the j-th title when the row has the same filled slots.
            List<double> benfitValueList = new List<double>();
            if (info.Benefit_ID_1.Length > 0)
            {
                benfitValueList.Add(info.Benefit_Value_1);
            }
            if (info.Benefit_ID_2.Length > 0)
            {
                benfitValueList.Add(info.Benefit_Value_2);
            }
            if (info.Benefit_ID_3.Length > 0)
            {
                benfitValueList.Add(info.Benefit_Value_3);
            }

            for (int j = 0; j < 2; j++)
            {
                if (j < benefitIdList.Count)
                {
                    PropertyDefinition propertyDefinition = ConfigManager.inst.DB_Properties[int.Parse(benefitIdList[j])];

                    // Watchtower rows show a translated line per level, keyed by appending the
                    // level number to "watchtower_ability_level", and are left aligned.
                    if (buildingInfo.Type == "watchtower")
                    {
                        UILabel value = go.transform.Find("Value_" + j).GetComponent<UILabel>();
                        value.text = Utils.XLAT("watchtower_ability_level" + info.Building_Lvl);
                        value.alignment = NGUIText.Alignment.Left;
                    }
                    else
                    {
                        // Training buildings follow the same pattern with a key built from their
                        // own type, e.g. "barracks_effect_level5".
                        if (IsTrainingBuilding())
                        {
                            UILabel value = go.transform.Find("Value_" + j).GetComponent<UILabel>();
                            value.text = Utils.XLAT(buildingInfo.Type + "_effect_level" + info.Building_Lvl);
                            value.alignment = NGUIText.Alignment.Left;
                        }
                        else
                        {
                            // Other buildings format the raw benefit value through the property
                            // definition for that column.
                            go.transform.Find("Value_" + j).GetComponent<UILabel>().text = propertyDefinition.ConvertToDisplayString(benfitValueList[j]);
                        }
                    }
                }
                else
                {
                    // Columns with no title are cleared so a clone never shows leftover template
                    // text.
                    go.transform.Find("Value_" + j).GetComponent<UILabel>().text = string.Empty;
                }
            }

            // The highlight uses list position, not the record's level, so it matches the current
            // level only when no lower level was skipped.
            if (i + 1 == buildingInfo.Building_Lvl)
            {
                go.transform.Find("CurrentItemBackGround").GetComponent<UISprite>().enabled = true;
            }
            else
            {
                go.transform.Find("CurrentItemBackGround").GetComponent<UISprite>().enabled = false;
            }
        }

        // The table is asked to lay out the new rows again.
        tableTransform.GetComponent<UITable>().repositionNow = true;
    }

    /// <summary>
    /// The five types whose rows show translated per-level text instead of numbers.
    /// </summary>
    private bool IsTrainingBuilding()
    {
        return this.buildingInfo.Type == "barracks" || this.buildingInfo.Type == "range" || this.buildingInfo.Type == "stables" || this.buildingInfo.Type == "workshop" || this.buildingInfo.Type == "fortress";
    }
}
