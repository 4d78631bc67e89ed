/*
 * Fills a help popup's title and description from the help config entry named by the opening
 * parameter, localizing both, and then resets the scroll view. A non-empty string id selects the
 * entry; otherwise the numeric internalId is used. When descParam is given, the description goes
 * through ScriptLocalization.GetWithPara with those values instead of plain XLAT translation.
 */
using UnityEngine;
using UI;

// A generic popup for help.
// fill in the title and description with a help ID.

public class HelpPopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        /// <summary>
        /// Takes precedence over internalId whenever it is neither null nor empty.
        /// </summary>
        public string id = string.Empty;
        /// <summary>
        /// Only read when id is null or empty; it defaults to 0.
        /// </summary>
        public int internalId;
        /// <summary>
        /// Stays null unless the caller sets it; a non-null dictionary switches the description to
        /// parameter substitution.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> descParam = null;

        /// <summary>
        /// Named help ids that callers can put in Parameter.id.
        /// </summary>
        public struct Description
        {
            public const string DragonSkill = "help_dragon_skill";
            public const string DragonAssignSkills = "help_dragon_skill";
            public const string WishingWell = "help_dragon_skill";
            public const string DailyRewards = "help_dragon_skill";
            public const string Hospital = "help_dragon_skill";
            public const string VIP = "help_dragon_skill";
            public const string AllianceStore = "help_dragon_skill";
            public const string AllianceStoreItemList = "help_dragon_skill";
            public const string LimitIntegralEvents1 = "help_dragon_skill";
            public const string LimitIntegralEvents2 = "help_dragon_skill";
            public const string LimitIntegralEvents3 = "help_dragon_skill";
            public const string BuildingInfoBouns = "help_dragon_skill";
            public const string AllianceOverview = "help_dragon_skill";
            public const string AllianceTech = "help_dragon_skill";
            public const string AlianceHelp = "help_dragon_skill";
            public const string AlianceReinforce = "help_dragon_skill";
            public const string AllianceWarRally = "help_dragon_skill";
            public const string AllianceTrading = "help_dragon_skill";
            public const string EquipmentSetEnhancement = "help_equipment_set_enhancement";
        }
    }

    [System.Serializable]
    protected class Panel
    {
        public UILabel title;
        public UILabel description;
        public UIScrollView scrollView;
    }

    /// <summary>
    /// OnShow uses the title, description and scroll view without null checks, so all three must be
    /// assigned.
    /// </summary>
    [SerializeField] private Panel panel = new Panel();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter param = orgParam as Parameter;

        // Without a Parameter, or when the config has no matching entry, the labels keep their
        // earlier text, but the scroll view is still reset.
        if (null != param)
        {
            if (!string.IsNullOrEmpty(param.id))
            {
                HelpInfo info = ConfigManager.inst.DB_Help.GetData(param.id);
                if (null != info)
                {
                    panel.title.text = Utils.XLAT(info.title);
                    if (null == param.descParam)
                    {
                        panel.description.text = Utils.XLAT(info.description);
                    }
                    else
                    {
                        panel.description.text = I2.Loc.ScriptLocalization.GetWithPara(info.description, param.descParam, true);
                    }
                }
            }
            else
            {
                HelpInfo info = ConfigManager.inst.DB_Help.GetData(param.internalId);
                if (null != info)
                {
                    panel.title.text = Utils.XLAT(info.title);
                    if (null == param.descParam)
                    {
                        panel.description.text = Utils.XLAT(info.description);
                    }
                    else
                    {
                        panel.description.text = I2.Loc.ScriptLocalization.GetWithPara(info.description, param.descParam, true);
                    }
                }
            }
        }

        panel.scrollView.ResetPosition();
    }

    public void OnCloseClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
