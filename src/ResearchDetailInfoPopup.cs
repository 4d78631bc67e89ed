/*
 * Popup that fills its title, description and icon from the TechLevel in its parameter and lists
 * every level of that research, one line each.
 */
using System.Collections.Generic;
using System.Text;
using UI;
using UnityEngine;

/// <summary>
/// The levels of a research: for each level the bonus it gives and the power it adds, the
/// level the player stands at marked.
/// </summary>
public class ResearchDetailInfoPopup : Popup
{
    public class UIParam : PopupParameter
    {
        public TechLevel techLevel;
    }

    public UILabel titleLabel;
    public UILabel descriptionLabel;
    public UILabel levelsLabel;
    public UITexture researchIcon;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        UIParam param = orgParam as UIParam;
        // Without a TechLevel the popup keeps its previous contents.
        if (param == null || param.techLevel == null)
            return;
        TechLevel techLevel = param.techLevel;
        titleLabel.text = techLevel.Name;
        descriptionLabel.text = techLevel.Desc;
        BuilderFactory.Instance.HandyBuild(researchIcon, techLevel.Tech.IconPath, null);

        // The player's current level of this research; the matching line is set apart in the list
        // below.
        int rank = ResearchManager.inst.Rank(techLevel.Tech);
        StringBuilder levels = new StringBuilder();
        List<TechLevel> list = ResearchManager.inst.TechLevelList(techLevel.Tech.InternalID);
        for (int i = 0; i < list.Count; i++)
        {
            TechLevel level = list[i];
            // Only the first effect is shown, and a level without effects gets an empty bonus
            // column.
            string bonus = level.Effects.Count > 0 ? level.Effects[0].Property.ConvertToDisplayString(level.Effects[0].Modifier, false) : string.Empty;
            string line = string.Format("{0}  {1}  {2}", level.Level, bonus, Utils.FormatThousands(ResearchManager.inst.GetPowerAdded(level).ToString()));
            levels.AppendLine(level.Level == rank ? "[00ff00]" + line + "[-]" : line);
        }
        levelsLabel.text = levels.ToString();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Releases the icon that HandyBuild loaded in OnShow; each show builds it again.
        BuilderFactory.Instance.Release(researchIcon);
    }

    public void OnCloseBtnClick()
    {
        UIManager.inst.ClosePopup(ID);
    }
}
