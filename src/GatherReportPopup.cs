/*
 * Shows a resource-gathering report read from the popup's parameter hashtable. Init sets the
 * header image, then fills the tile name, the gathered resources and the reward items in that
 * order, and finally resets the table layout. Each section is blanked or hidden when its data is
 * absent. OnLocationClicked moves to the coordinates of the WarMessage passed as the mail.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using Pathfinding.Serialization.JsonFx;
using UI;

public class GatherReportPopup : BaseReportPopup
{
    private WarMessage message;
    public UILabel tileNameLabel;
    public ResourceComponent resourceComponent;
    public GatherItemComponent gatherItemComponent;
    public GameObject items;

    public TableContainer tableContainer;

    private void Init()
    {
        BuilderFactory.Instance.HandyBuild(headerTexture, "Texture/GUI_Textures/gather_report_header");

        ConfigInfo();

        ConfigResources();

        ConfigReward();

        tableContainer.ResetPosition();
    }

    private void ConfigInfo()
    {
        if (param.hashtable.ContainsKey("resource_id"))
        {
            // The value's string form is parsed, so a value that is not a number throws
            // FormatException. A known id shows "Lv." plus the level and the localized tile name,
            // and an unknown id blanks the label.
            int tile_id = int.Parse(param.hashtable["resource_id"].ToString());
            Tile_StatisticsInfo info = ConfigManager.inst.DB_Tile_Statistics.GetData(tile_id);
            if (info != null)
            {
                tileNameLabel.text = "Lv." + info.Level + " " + Utils.XLAT(info.Tile_Name_LOC_ID);
            }
            else {
                tileNameLabel.text = string.Empty;
            }
        }
        else {
            tileNameLabel.text = string.Empty;
        }
    }

    private void ConfigResources()
    {
        // "as" yields null for a missing key or a value that is not a Hashtable, and either case
        // hides the component.
        Hashtable res = param.hashtable["resource"] as Hashtable;
        if (res != null)
        {
            resourceComponent.FeedData<ResourceComponentData>(res);
            resourceComponent.gameObject.SetActive(true);
        }
        else
        {
            resourceComponent.gameObject.SetActive(false);
        }
    }

    private void ConfigReward() {
        // Any one of the three keys shows the section. A missing dragon_attr or rewards entry is
        // passed as null, and the whole hashtable is passed as the third argument.
        if (param.hashtable.ContainsKey("dragon_attr") ||
            param.hashtable.ContainsKey("rewards") ||
            param.hashtable.ContainsKey("kingdom_coin"))
        {
            items.SetActive(true);
            gatherItemComponent.FeedData(new GatherItemComponentData
                (param.hashtable["dragon_attr"] as Hashtable,
                  param.hashtable["rewards"] as Hashtable, param.hashtable));
        }
        else
        {
            items.SetActive(false);
        }
    }

    public void OnLocationClicked()
    {
        // This local hides the field. If the mail is not a WarMessage, the cast gives null and
        // reading k throws.
        WarMessage message = param.mail as WarMessage;
        GoToTargetPlace(message.k, message.x, message.y);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Init();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
}
