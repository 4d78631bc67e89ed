/*
 * Gives the time-limit activity its UI data. The main config id and the description come from the
 * sub config of the current round. The detail view is picked by whether the activity has started
 * and whether ranking is open for it.
 */
using UnityEngine;
using DB;
using UI;

public class TimeLimtActivityUIData : RoundActivityUIData
{
    public TimeLimtActivityUIData() : base() { }

    public override ActivityType Type
    {
        get { return ActivityType.TimeLimit; }
    }

    public override int ActivityMainConfigID
    {
        // Looks up the current round's sub config and returns the main activity id it points to.
        get
        {
            var sub = ConfigManager.inst.DB_ActivityMainSub.GetData(CurrentRound.ActivitySubConfigID);
            return sub.ActivityMainID;
        }
    }

    public override string  GetNormalDesc()
    {
        // Before the start the base description is used; after it, the description is the
        // localized name of the current round's sub config.
        if(!IsStart())
        {
            return base.GetNormalDesc();
        }
        var sub = ConfigManager.inst.DB_ActivityMainSub.GetData(CurrentRound.ActivitySubConfigID);
        return sub.LocName;
    
    }

    public override void DisplayActivityDetail()
    {
        // Data is read as RoundActivityData; it is only used once the activity has started.
        var time_limit = Data as RoundActivityData;
        if (!IsStart())
        {
            ActivityNotStartPopup.Parameter p = new ActivityNotStartPopup.Parameter();
            p.baseData = this;
            UIManager.inst.OpenPopup("Activity/ActivityNotStartedPopup", p);
        }
        else
        {
            // Rounds with ranking open use the detail dialog with a rank view; the others use the
            // dialog without one.
            if (time_limit.IsOpenRanking)
            {
                ActivityDetailDlg.Parameter p = new ActivityDetailDlg.Parameter();
                p.data = time_limit;
                UIManager.inst.OpenDlg("Activity/ActivityDetailDlg",
                (UIControler.UIParameter)p, true, true, true);
            }
            else
            {
                ActivityDetailDlgWithoutRank.Parameter p = new ActivityDetailDlgWithoutRank.Parameter();
                p.data = time_limit;
                UIManager.inst.OpenDlg("Activity/ActivityDetailDlgWithoutRank",
                (UIControler.UIParameter)p, true, true, true);

            }
        }
    }
}
