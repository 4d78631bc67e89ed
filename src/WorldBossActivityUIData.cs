/*
 * Gives the world boss activity its UI data. It reports the activity type and event key, takes its
 * start and end times from the world boss activity data, and builds the icon data for the list and
 * banner entries. To show details it either opens the dialog at once or, while the boss is active,
 * first requests boss data from the payload and opens the dialog when the boss info is ready.
 */
using UnityEngine;
using UI;

public class WorldBossActivityUIData : ActivityBaseUIData
{
    public WorldBossActivityUIData()
        : base()
    {

    }

    public override ActivityType Type
    {
        get { return ActivityType.WorldBoss; }
    }

    public override string EventKey
    {
        get { return "world_boss"; }
    }

    /// <summary>
    /// Casts the shared Data to WorldBossActivityData; StartTime and EndTime read through it.
    /// </summary>
    private WorldBossActivityData WorldBossData
    {
        get { return Data as WorldBossActivityData; }
    }

    public override int StartTime
    {
        get
        {
            return WorldBossData.StartTime;
        }
    }

    public override int EndTime
    {
        get
        {
            return WorldBossData.EndTime;
        }
    }

    public override IconData GetNormalIconData()
    {
        IconData iconData = new IconData();
        iconData.image = "Texture/Events/icon_world_boss";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("event_kingdom_giant_title");
        iconData.contents[1] = Utils.XLAT("event_kingdom_giant_one_line_description");
        // The list icon carries this object in Data so the entry can be traced back to its
        // activity; the banner icon below does not.
        iconData.Data = this;
        return iconData;
    }

    public override IconData GetADIconData()
    {
        IconData iconData = new IconData();
        iconData.image = "Texture/Events/world_boss_image_big";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("event_kingdom_giant_title");
        iconData.contents[1] = Utils.XLAT("event_kingdom_giant_one_line_description");
        return iconData;
    }

    public override void DisplayActivityDetail()
    {
        // While the boss is active, the dialog needs fresh boss info, so it opens from the data
        // callback; otherwise it opens straight away with no parameter.
        if (ActivityManager.Intance.worldBoss.IsStart())
        {
            // Any earlier subscription is removed first, so only one stays attached. The handler removes
            // itself only after the boss info is ready, so it may stay attached across several responses.
            WorldBossActivityPayload.Instance.OnRequestDataReceived -= OnRequestedDataReceived;
            WorldBossActivityPayload.Instance.OnRequestDataReceived += OnRequestedDataReceived;
            WorldBossActivityPayload.Instance.RequestData(null);
        }
        else
        {
            UIManager.inst.OpenDlg("KingdomBoss/WorldBossActivityDetailsDlg", null, true, true, true);
        }
    }

    /// <summary>
    /// Opens the details dialog with the payload's boss info once BossInfoReady is non-zero;
    /// responses before that are ignored. The handler is static, so removing and re-adding it does
    /// not depend on which UI data object attached it.
    /// </summary>
    private static void OnRequestedDataReceived()
    {
        if (WorldBossActivityPayload.Instance.BossInfoReady != 0)
        {
            WorldBossActivityPayload.Instance.OnRequestDataReceived -= OnRequestedDataReceived;
            WorldBossActivityDetailsDlg.Parameter param = new WorldBossActivityDetailsDlg.Parameter();
            param.bossDBInfo = WorldBossActivityPayload.Instance.BossDBInfo;
            UIManager.inst.OpenDlg("KingdomBoss/WorldBossActivityDetailsDlg", param, true, true, true);
        }
    }
}
