using UnityEngine;

/// <summary>
/// The details of the gem picked in the handbook: its name and level, its benefits, and the
/// experience it gives when fed to another gem.
/// </summary>
public class GemDetailedInfoRender : MonoBehaviour
{
    public UITexture icon;
    public UILabel gemName;
    public UILabel level;
    public UILabel benefits;
    public UILabel exp;

    public void Show(GemHandbookComponent component)
    {
        ConfigEquipmentGemInfo gemConfig = component == null ? null : component.gemConfigInfo;
        if (gemConfig == null)
            return;
        ItemStaticInfo item = ConfigManager.inst.DB_Items.GetItem(gemConfig.itemID);
        if (icon != null)
            BuilderFactory.Instance.HandyBuild(icon, gemConfig.IconPath);
        if (gemName != null)
            gemName.text = item == null ? string.Empty : item.LocName;
        if (level != null)
            level.text = Utils.XLAT("id_lv") + " " + gemConfig.level;
        if (benefits != null)
            benefits.text = GemManager.Instance.GetGemBenefitsDescription(gemConfig.benefits);
        if (exp != null)
            exp.text = string.Format("Exp +{0}", gemConfig.expContain);
    }
}
