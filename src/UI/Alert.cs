/*
 * Static helpers that show an error-type CommonBlocker system blocker with a message. The
 * one-argument form uses the exclude_title_icon display; the two-argument form sets a title and
 * uses exclude_icon. Both return true.
 */
namespace UI
{
    public class Alert
    {
        public static bool Show(string description)
        {
            CommonBlocker.Parameter p = new CommonBlocker.Parameter();
            p.type = CommonBlocker.CommonBlockerType.error;
            p.displayType = CommonBlocker.TypeDisplay.exclude_title_icon;
            p.descriptionText = description;
            UIManager.inst.ShowSystemBlocker("CommonBlocker", p);
            return true;
        }

        public static bool Show(string description, string title)
        {
            CommonBlocker.Parameter p = new CommonBlocker.Parameter();
            p.type = CommonBlocker.CommonBlockerType.error;
            p.displayType = CommonBlocker.TypeDisplay.exclude_icon;
            p.descriptionText = description;
            p.title = title;
            UIManager.inst.ShowSystemBlocker("CommonBlocker", p);
            return true;
        }
    }
}
