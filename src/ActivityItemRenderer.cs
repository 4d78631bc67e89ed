/*
 * Renders one activity entry in the activity list and rewrites its time text on every oscillator
 * second while fed. The text depends on the activity type: an in-progress notice or countdown for
 * the pit, fixed texts for festivals and alliance boss, or a generic countdown that stops ticking
 * once the activity has finished.
 */
using System.Collections.Generic;
public class ActivityItemRenderer : Icon
{
    public UILabel timeLabel;
    private int remainTime;
    public UILabel desc;

    public System.Action OnStartHandler;

    ActivityBaseUIData basedata;

    public override void FeedData(IComponentData data)
    {
        base.FeedData(data);
        basedata = (this.data as IconData).Data as ActivityBaseUIData;
        Process();
        // Removing before adding keeps an icon that is fed again from stacking duplicate tick
        // handlers.
        RemoveEventHandler();
        AddEventHandler();
    }

    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += Process;
    }

    /// <summary>
    /// The int parameter matches the oscillator's second event; its value is not used.
    /// </summary>
    private void Process(int time = 0)
    {
        int t = 0;
        switch (basedata.Type)
        {
            case ActivityBaseUIData.ActivityType.Pit:
                if (basedata.IsStart() && !basedata.IsFinish())
                {
                    timeLabel.text = Utils.XLAT("event_fire_kingdom_in_progress");
                }
                else
                {
                    t = basedata.GetRemainTime();
                    // The pit countdown fills placeholder "0" of the localized prefix text.
                    timeLabel.text = I2.Loc.ScriptLocalization.GetWithPara(basedata.TimePre, new Dictionary<string, string>() { {
                            "0",
                            Utils.FormatTime(t, true, false)
                            }} );
                }
                break;
            case ActivityBaseUIData.ActivityType.Festival:
                timeLabel.text = Utils.XLAT("event_in_progress_notice");
                break;
            case ActivityBaseUIData.ActivityType.AllianceBoss:
                timeLabel.text = ActivityManager.Intance.GetPortalTimeStr();
                break;
            default:
                t = basedata.GetRemainTime();
                if(basedata is RoundActivityUIData)
                {
                    RoundActivityUIData rau = basedata as RoundActivityUIData;
                    if(desc != null)
                    {
                        desc.text = rau.GetNormalDesc();
                    }
                }
                
                if (t > 0)
                {
                    // The generic countdown fills placeholder "1" instead. When no time remains,
                    // the last text stays, and a finished activity detaches the tick.
                    timeLabel.text = I2.Loc.ScriptLocalization.GetWithPara(basedata.TimePre, new Dictionary<string, string>() { {
                            "1",
                            Utils.FormatTime(t, true, true)
                            }} );
                }
                else if (basedata.IsFinish())
                {
                    RemoveEventHandler();
                }
                break;
        }
        
    }

    public override void Dispose()
    {
        base.Dispose();
        // Detaches the tick so a disposed icon stops updating.
        RemoveEventHandler();
    }

    public void OnClickHandler()
    {
        basedata.DisplayActivityDetail();
    }

    private void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= Process;
        }
    }
}
