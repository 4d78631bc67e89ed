/*
 * Builds the pit event entry. The window comes from the PitActivityData in Data. The countdown
 * prefix is one fixed key in every state, and ShowADTime is false. Selecting the entry hands off
 * to PitExplorePayload.Instance to show the pit scene instead of opening a dialog.
 */
using System;

public class PitActivityUIData : ActivityBaseUIData
{
    public PitActivityUIData()
    { }

    public override ActivityType Type
    {
        get
        {
            return ActivityType.Pit;
        }
    }
    /// <summary>
    /// The property has the same name as its type. It casts Data again on every read without
    /// caching.
    /// </summary>
    private PitActivityData PitActivityData
    {
        get
        {
            return this.Data as PitActivityData;  
        }
    }

    public override string EventKey
    {
        get
        {
            return "abyss";
        }
    }

    /// <summary>
    /// Returns the same key before, during and after the window, replacing the base start/finish
    /// choice.
    /// </summary>
    public override string TimePre
    {
        get
        {
            return "event_fire_kingdom_opens_in";
        }
    }
    public override IconData GetNormalIconData()
    {
        IconData iconData = new IconData();
        iconData.image = "Texture/Events/icon_pit_explore";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("event_fire_kingdom_title");
        iconData.contents[1] = Utils.XLAT("event_fire_kingdom_one_line_description");
        iconData.Data = this;
        return iconData;
    }

    public  override int StartTime
    {
        get
        {
            return this.PitActivityData.StartTime;
        }
    }

    public override int EndTime
    {
        get
        {
            return this.PitActivityData.EndTime;
        }
    }
    /// <summary>
    /// Same value as FestivalActivityUIData.
    /// </summary>
    public override bool ShowADTime
    {
        get { return false; }
    }

    public override IconData GetADIconData()
    {
        IconData iconData = new IconData();
        iconData.image = "Texture/Events/pit_explore_image_big";
        iconData.contents = new string[2];
        iconData.contents[0] = Utils.XLAT("event_fire_kingdom_title");
        iconData.contents[1] = Utils.XLAT("event_fire_kingdom_one_line_description");
        return iconData;
    }
    
    public override void DisplayActivityDetail()
    {
        PitExplorePayload.Instance.ShowPitActivityScene();
    }
}
