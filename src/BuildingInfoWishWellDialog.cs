/*
 * Shows the wish well's level against a cap of 30, along with the food, wood, ore, silver and
 * free-wish amounts that the wish well config gives for that level. On show, it looks up the
 * city's wish well building and asks CitadelSystem to focus the selected building against m_Pivot.
 * It also subscribes to job_complete messages, and unsubscribes again on hide. A completed job for
 * this same building refreshes the labels. The more-info button opens a popup built from the
 * building's config row.
 */
using System.Collections;
using UI;
using I2.Loc;

public class BuildingInfoWishWellDialog : Dialog
{
    private const int MAX_WISHWELL_LEVEL = 30;

    public UILabel m_Level;
    public UIWidget m_Pivot;

    public UILabel m_Food;
    public UILabel m_Wood;
    public UILabel m_Ore;
    public UILabel m_Silver;
    public UILabel m_Gem;

    CityManager.BuildingItem m_BuildingItem;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // Cached because UpdateUI, OnJobCompleted and OnMoreInfoButtonPressed all read its level
        // and id, so they assume a wish well exists.
        m_BuildingItem = CityManager.inst.GetBuildingFromType("wish_well");
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, m_Pivot, 0f);
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
        UpdateUI();
    }

    public override void OnHide(UI.UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Removing the handler keeps a hidden dialog from refreshing labels on later job messages,
        // and each show adds it again.
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
    }

    public void OnMoreInfoButtonPressed()
    {
        // The config key is the type and level joined by an underscore, so type wish_well at level
        // 4 gives wish_well_4.
        string bar_id = m_BuildingItem.mType + "_" + m_BuildingItem.mLevel;
        BuildingInfo data = ConfigManager.inst.DB_Building.GetData(bar_id);
        BuildingInfoMoreInfoBasePopup.Parameter p = new BuildingInfoMoreInfoBasePopup.Parameter();
        p.info = data;
        UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", p);
    }

    private void OnJobCompleted(object result)
    {
        Hashtable data = result as Hashtable;
        int eventType = 0;

        if (data != null && data.ContainsKey("event_type") && int.TryParse(data["event_type"].ToString(), out eventType))
        {
            // Only event types 30 and 31 are handled, and the building id is then matched against
            // this well so jobs on other buildings are ignored.
            if (eventType == 30 || eventType == 31)
            {
                long buildingID = long.Parse(data["building_id"].ToString());
                if (buildingID == m_BuildingItem.mID)
                {
                    UpdateUI();
                }
            }
        }
    }

    void UpdateUI()
    {
        // Level 7 shows as 7/30.
        m_Level.text = string.Format("{0}/{1}", m_BuildingItem.mLevel, MAX_WISHWELL_LEVEL);
        WishWellData data = ConfigManager.inst.DB_WishWell.GetWishWellDataByLevel(m_BuildingItem.mLevel);
        m_Food.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_food", true), data.Food);
        m_Wood.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_wood", true), data.Wood);
        m_Ore.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_ore", true), data.Ore);
        m_Silver.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_silver", true), data.Silver);
        m_Gem.text = string.Format("{0}: {1}", ScriptLocalization.Get("wish_well_free_wishes", true), data.FreeGem);
    }
}
