/*
 * Builds the kingdom war entry. The countdown and prefix key come from the KingdomWarActivityData
 * in Data (RemainTime and IsInWar), not from a time window. StartTime and EndTime are not
 * overridden, so the base IsStart and IsFinish still use the zero window. Selecting it opens the
 * kingdom war popup with that data. The normal icon has its own art and text, while the AD icon
 * uses the alliance boss art and text.
 */
using System;
using UI;
public class KingdomWarActivityUIData : ActivityBaseUIData
{
    private KingdomWarActivityData _kingdomData;


    public KingdomWarActivityUIData()
    { }

    public override ActivityType Type
    {
        get
        {
            return ActivityType.KingdomWar;
        }
    }

    public override string EventKey
    {
        get
        {
            return "kingdom_war_activity";
        }
    }

    /// <summary>
    /// Caches the record after the first successful cast. A failed cast is retried on the next
    /// read.
    /// </summary>
    private KingdomWarActivityData KingdomData
    {
        get
        {
            if (_kingdomData == null)
            {
                _kingdomData = Data as KingdomWarActivityData;
            }
            return _kingdomData;
        }
    }

    public override void DisplayActivityDetail()
    {
        KingdomWarPopup.Parameter parameter = new KingdomWarPopup.Parameter();
        parameter.data = this.KingdomData;
        UIManager.inst.OpenPopup("Activity/KingdomWarEventPopup", parameter);
    }

    /// <summary>
    /// Defers to the base, which returns null.
    /// </summary>
    public override IconData GetUnstartIconData()
    {
        return base.GetUnstartIconData();
    }
    public override IconData GetNormalIconData()
    {
        IconData iconData = new IconData();
        iconData.image = "Texture/Events/icon_cross_kingdom_war";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("throne_invasion_title");
        iconData.contents[1] = Utils.XLAT("throne_invasion_prepare_one_liner");
        iconData.Data = this;
        return iconData;
    }
    public override IconData GetADIconData()
    {
        IconData iconData = new IconData();

        // These are the same image and text keys that the alliance boss AD icon uses.
        iconData.image = "Texture/Events/alliance_boss_image_big";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("alliance_portal_challenge_title");
        iconData.contents[1] = Utils.XLAT("alliance_portal_challenge_one_line_description");
        return iconData;
    }
    /// <summary>
    /// Returns RemainTime as stored, without checking IsStart or the window.
    /// </summary>
    public override int GetRemainTime()
    {
        return this.KingdomData.RemainTime;
    }
    /// <summary>
    /// Picks the prefix from IsInWar alone, replacing the base window test.
    /// </summary>
    public override string TimePre
    {
        get
        {
            if (this.KingdomData.IsInWar)
            {
                return "throne_invasion_started";
            }
            else
            {
                return "throne_invasion_not_started";
            }
        }
    }
}
