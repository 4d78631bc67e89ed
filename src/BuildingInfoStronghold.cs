/*
 * Stronghold details dialog. OnShow takes the building item from its parameter, loads the
 * BuildingInfo for its type and level, and calls Show. Show focuses the camera on the selected
 * building and rebuilds a stacked list of urban and rural building levels. It then draws the march
 * capacity benefit and the stronghold level against the maximum, and starts listening for city
 * renames. Update runs every frame and switches between the cancel-upgrade and move buttons
 * depending on whether the selected building has an unfinished job.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;
using DB;
using I2.Loc;
using Random = UnityEngine.Random;

public class BuildingInfoStronghold : Dialog
{
    public class Parameter : DialogParameter {
        public CityManager.BuildingItem buildingItem;
    }
    //-----------------------------------------------
    public UIWidget mBuildingIcon;
    public float zoomFocusDis;

    public GameObject mBuildingItemHeaderPrefab;
    public GameObject mBuildingItemPrefab;
    public GameObject mCityPanel;
    public GameObject mCancelUpgrade;
    public GameObject mBuildingMove;
    public UIGrid mButtomGroup;

    [Serializable]
	public class DetailsCityPanel {
		public UILabel mCityName;
		public UILabel mKingdom;
		public UILabel mLocation;
	}
	public DetailsCityPanel mDetailsCityPanel = new DetailsCityPanel();
    public UILabel mStrongholdLevel;

    public UILabel benefitNameLabel;
    public UILabel benefitValueLabel;

    protected BuildingInfo buildingInfo;
    protected CityManager.BuildingItem buildingItem;

    /// <summary>
    /// Rows built by Show; destroyed and cleared at the start of each Show so reopening does not
    /// stack duplicates.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();

    public void Update()
    {
        // Nothing to update while no building is selected.
        if (BuildingController.mSelectedBuildingItem == null)
            return;

        long upgradeJobId = BuildingController.mSelectedBuildingItem.mBuildingJobID;
        // A positive job id whose job is unfinished means an upgrade is running, so cancelling is
        // offered instead of moving.
        if (upgradeJobId > 0 && JobManager.Instance.GetUnfinishedJob(upgradeJobId)) {
            mCancelUpgrade.SetActive(true);
            mBuildingMove.SetActive(false);
        } else {
            mCancelUpgrade.SetActive(false);
            mBuildingMove.SetActive(true);
        }
        // The grid is laid out again every frame because the visible buttons may have changed.
        mButtomGroup.repositionNow = true;
    }


    public void Show()
    {
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, mBuildingIcon, zoomFocusDis);
        foreach (var item in items) {
            GameObject.Destroy(item);
        }
        items.Clear();

        ArrayList mUrbanBuildingsByLevel = new ArrayList();
        ArrayList mRuralBuildingsByLevel = new ArrayList();
        CityManager.inst.GetBuildingLevelData(mRuralBuildingsByLevel, mUrbanBuildingsByLevel);

        // The template header itself serves as the urban section title; only the rural header is
        // duplicated.
        mBuildingItemHeaderPrefab.GetComponent<LabelBinder>().SetLabels(Utils.XLAT("stronghold_buildinfo_uppercase_bonuses_urban_building"));

        // Rows stack downward from the template's y, one row height each. With y 0 and height 40,
        // three urban rows sit at 0, -40 and -80, and the rural header at -120.
        float y = mBuildingItemPrefab.transform.localPosition.y;
        float height = mBuildingItemPrefab.GetComponent<UIWidget>().height;
        foreach (StrongholdInfoDlg.BuildingLevelInfo item in mUrbanBuildingsByLevel) {
            var e = Utils.DuplicateGOB(mBuildingItemPrefab);
            Utils.SetLPY(e, y);
            y -= height;
            e.SetActive(true);
            var itemScript = e.GetComponent<StrongholdBuildingInfoItem>();
            itemScript.SetDetails(Utils.XLAT(item.mName), item.mLevel);
            items.Add(e);
        }

        var z = Utils.DuplicateGOB(mBuildingItemHeaderPrefab);
        z.GetComponent<LabelBinder>().SetLabels(Utils.XLAT("stronghold_buildinfo_uppercase_bonuses_rural_building"));
        Utils.SetLPY(z, y);
        // The rural header moves y down by its own height, not by the row height.
        y -= z.GetComponent<UIWidget>().height;
        items.Add(z);

        foreach (StrongholdInfoDlg.BuildingLevelInfo item in mRuralBuildingsByLevel) {
            var e = Utils.DuplicateGOB(mBuildingItemPrefab);
            Utils.SetLPY(e, y);
            y -= height;
            e.SetActive(true);
            var itemScript = e.GetComponent<StrongholdBuildingInfoItem>();
            itemScript.SetDetails(Utils.XLAT(item.mName), item.mLevel);
            items.Add(e);
        }

        // Benefit_ID_1 is stored as text and must parse as an integer property id.
        DrawBenefit(buildingInfo.Benefit_Value_1, benefitNameLabel, benefitValueLabel, Int32.Parse(buildingInfo.Benefit_ID_1), "prop_march_capacity_base_value", "calc_march_capacity");

        int currentLevel = CityManager.inst.GetHighestBuildingLevelFor("stronghold");
        int maxLevel = ConfigManager.inst._DB_Building.GetMaxLevelByType("stronghold");
        // The bracketed tag sets the color of the text that follows it, so the maximum level is
        // drawn differently from the current one.
        mStrongholdLevel.text = string.Format("LV. {0}[aaaaaa]/{1}", currentLevel, maxLevel);

        // Removed in OnHide, which runs however the dialog closes or hides.
        GameEngine.Instance.events.OnCityRenamed += OnCityRenamed;
    }
    public void OnBackBtnPressed()
    {
        UIManager.inst.CloseDlg();
    }

    public void OnRenameCityBtnPressed()
    {
        UIManager.inst.OpenDlg("CityInfoRename");
    }

    public void OnMoreInfoBtnPressed()
    {
        BuildingInfoMoreInfoBasePopup.Parameter param = new BuildingInfoMoreInfoBasePopup.Parameter();
        param.info = this.buildingInfo;
        UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", param);
    }

    public void OnMovingBuildingBtnPressed()
    {
        // The move manager is prepared and its placement circle shown before the dialog closes.
        BuildingMoveManager.Instance.Init();
        BuildingMoveManager.Instance.ShowMovableCircle();
        UIManager.inst.CloseDlg();
    }

    public void OnCancelUpgradeBtnPressed()
    {
        var para = new Dictionary<string, string>();
        para.Add("building_name", Utils.XLAT(this.buildingInfo.Building_LOC_ID));

        MessageBoxWithIconAnd2Buttons messageBox = PopupManager.Instance.Open<MessageBoxWithIconAnd2Buttons>("MessageBoxWithIconAnd2Buttons");
        messageBox.Initialize(Utils.XLAT("construction_uppercase_cancel_upgrade"),
                              ScriptLocalization.GetWithPara("construction_cancel_upgrade_description", para, true),
                              Utils.XLAT("construction_cancel_upgrade_warning"),
                              Utils.XLAT("id_uppercase_yes"),
                              Utils.XLAT("id_uppercase_no"),
                              this.OnCancelConstructionYes,
                              null);
    }

    private void OnCancelConstructionYes()
    {
        // The dialog closes only once the cancel completes, through the callback.
        CityManager.inst.CancelBuild(BuildingController.mSelectedBuildingItem.mID, () => 
        {
            UIManager.inst.CloseDlg(null);
        });
    }

    public void OnCityRenamed(string newName)
    {
        mDetailsCityPanel.mCityName.text = Utils.XLAT("City Name") + ": [aaaaaa]" + newName;
    }

    void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string benefitID, string caclID,
                        UITexture texture = null)
    {
        // get name and image
        PropertyDefinition prop = ConfigManager.inst.DB_Properties[benefitInternalID];
        // display name
        nameLabel.text = prop.Name;
        // The texture is optional; the icon is only built when one is passed.
        if (texture != null)
        BuilderFactory.Instance.HandyBuild(texture, prop.ImagePath, null);

        // The value line shows the current benefit followed by the absolute gap between it and the
        // value calculated from the local benefit total with caclID. For example, current 100 and
        // calculated 130 display as 100 then 30.
        double current = benifitValue;
        float total = DBManager.inst.DB_Local_Benefit.Get(benefitID).total;
        float next = ConfigManager.inst.DB_BenefitCalc.GetFinalData(total, caclID);
        string tmp = "";

        if (prop.Format == PropertyDefinition.FormatType.Percent) {
            valueLabel.text = prop.ConvertToDisplayString(current) + tmp + prop.ConvertToDisplayString(Math.Abs(next - current), true);
        } else {
            valueLabel.text = prop.ConvertToDisplayString(current) + tmp + prop.ConvertToDisplayString(Math.Abs(next - current), true);
        }

    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        buildingItem = (orgParam as Parameter).buildingItem;
        // The key joins type and level with an underscore, for example stronghold_5.
        string key = buildingItem.mType + "_" + buildingItem.mLevel.ToString();
        this.buildingInfo = ConfigManager.inst.DB_Building.GetData(key);
        this.Show();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        GameEngine.Instance.events.OnCityRenamed -= OnCityRenamed;
    }
}
