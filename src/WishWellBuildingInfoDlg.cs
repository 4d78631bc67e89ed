/*
 * Shows the wish well's per-level rewards. Five rows show food, wood, ore, silver and free wishes,
 * with fixed translated names and values from the wish well table for this building's level.
 */
using I2.Loc;
using UI;
using UnityEngine;

public class WishWellBuildingInfoDlg : BuildingInfoBaseDlg
{
    public UITexture texture1;
    public UILabel nameLabel1;
    public UILabel valueLabel1;
    public UITexture texture2;
    public UILabel nameLabel2;
    public UILabel valueLabel2;
    public UITexture texture3;
    public UILabel nameLabel3;
    public UILabel valueLabel3;
    public UITexture texture4;
    public UILabel nameLabel4;
    public UILabel valueLabel4;
    public UITexture texture5;
    public UILabel nameLabel5;
    public UILabel valueLabel5;
    public UIScrollView scrollView;

    protected override void UpdateUI()
    {
        base.UpdateUI();

        this.nameLabel1.text = ScriptLocalization.Get("wish_well_food");
        this.nameLabel2.text = ScriptLocalization.Get("wish_well_wood");
        this.nameLabel3.text = ScriptLocalization.Get("wish_well_ore");
        this.nameLabel4.text = ScriptLocalization.Get("wish_well_silver");
        this.nameLabel5.text = ScriptLocalization.Get("wish_well_free_wishes");

        // Values are looked up by the building's current level; the result is used without a null
        // check.
        var data = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(this.buildingInfo.Building_Lvl);

        this.valueLabel1.text = data.Food.ToString();
        this.valueLabel2.text = data.Wood.ToString();
        this.valueLabel3.text = data.Ore.ToString();
        this.valueLabel4.text = data.Silver.ToString();
        this.valueLabel5.text = data.FreeGem.ToString();

        // The scroll view is reset after the labels change so it fits the new text.
        this.scrollView.ResetPosition();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        // Only texture1 is released before the base dialog closes.
        BuilderFactory.Instance.Release(texture1);
        
        base.OnClose(orgParam);
    }
}
