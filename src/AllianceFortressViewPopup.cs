/*
 * Lists alliance fortress benefits in a scrollable grid. First comes a burning-speed debuff row
 * from game config, then, if the alliance in the parameter is cached, three benefit rows from its
 * level config. Each row is cloned from m_BenefitItemPrefab into the grid and kept in m_ItemList
 * so OnClose can destroy them all.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using I2.Loc;

public class AllianceFortressViewPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public long allianceId;
    }

    public UIScrollView m_ScrollView;
    public UIGrid       m_Grid;
    public GameObject   m_BenefitItemPrefab;

    private Parameter m_Parameter = null;
    private List<AllianceFortressBenefitRenderer> m_ItemList = new List<AllianceFortressBenefitRenderer>();

    #region life cycle
    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);

        // UpdateUI reads allianceId from this parameter.
        m_Parameter = orgParam as Parameter;
        UpdateUI();
    }

    public override void OnClose(UIControler.UIParameter orgParam = null)
    {
        base.OnClose(orgParam);
        ClearData();
    }

    public void OnCloseButtonPressed()
    {
        UIManager.inst.ClosePopup(ID, null);
    }
    #endregion

    #region private
    private void UpdateUI()
    {
        AddWallFireDebuf();

        DB.AllianceData alliance = DB.DBManager.inst.DB_Alliance.Get(m_Parameter.allianceId);
        if (alliance != null)
        {
            Alliance_LevelInfo allianceLevel = ConfigManager.inst.DB_Alliance_Level.GetDataByLevel(alliance.allianceLevel);
            // Each of the three benefit slots is paired with a fixed property id that only
            // supplies its icon.
            AddBenefit(allianceLevel.benefit_name_1, allianceLevel.benefit_des_1, allianceLevel.benefit_value_des_1, "prop_resource_generation_percent");
            AddBenefit(allianceLevel.benefit_name_2, allianceLevel.benefit_des_2, allianceLevel.benefit_value_des_2, "prop_resource_storage_percent");
            AddBenefit(allianceLevel.benefit_name_3, allianceLevel.benefit_des_3, allianceLevel.benefit_value_des_3, "prop_resource_gather_percent");
        }

        m_Grid.Reposition();
        m_ScrollView.ResetPosition();
    }

    private void ClearData()
    {
        for (int i = 0, size = m_ItemList.Count; i < size; ++i)
        {
            AllianceFortressBenefitRenderer renderer = m_ItemList[i];

            // Detaching first takes the row out of the grid at once, since Destroy only finishes
            // at frame end.
            renderer.transform.parent = null;
            UnityEngine.Object.Destroy(renderer.gameObject);
        }

        m_ItemList.Clear();
    }

    /// <summary>
    /// Replaces the "0" parameter in the description with the value text, translates the name with
    /// Utils.XLAT and takes the icon from the property definition.
    /// </summary>
    private void AddBenefit(string name, string desc, string value, string benefitID)
    {
        PropertyDefinition property = ConfigManager.inst.DB_Properties[benefitID];

        GameObject go = Utils.DuplicateGOB(m_BenefitItemPrefab, m_Grid.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;

        Dictionary<string, string> replace = new Dictionary<string, string>();
        replace["0"] = value;
        string finalDesc = ScriptLocalization.GetWithPara(desc, replace, true);

        AllianceFortressBenefitRenderer renderer = go.GetComponent<AllianceFortressBenefitRenderer>();
        renderer.SetData(Utils.XLAT(name), finalDesc, property.ImagePath);
        m_ItemList.Add(renderer);
    }

    private void AddWallFireDebuf()
    {
        GameConfigInfo info = ConfigManager.inst.DB_GameConfig.GetData("burning_speed_percent");

        // add fire wall debuff
        string name = ScriptLocalization.Get("alliance_fort_features_alliance_burning_name", true);
        Dictionary<string, string> replace = new Dictionary<string, string>();
        // The config value is treated as a fraction and shown as a percent with two decimals, for
        // example 0.25 becomes "25.00%".
        replace["0"] = (info.Value * 100).ToString("f2") + "%";
        string desc = ScriptLocalization.GetWithPara("alliance_fort_features_alliance_burning_description", replace, true);

        GameObject go = Utils.DuplicateGOB(m_BenefitItemPrefab, m_Grid.transform);
        go.SetActive(true);
        go.transform.localScale = Vector3.one;

        AllianceFortressBenefitRenderer renderer = go.GetComponent<AllianceFortressBenefitRenderer>();
        // Unlike the benefit rows, this row uses a fixed icon path instead of a property
        // definition.
        renderer.SetData(name, desc, "Texture/Benefits/alliance_burn");
        m_ItemList.Add(renderer);
    }
    #endregion
}
