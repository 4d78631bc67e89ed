using UnityEngine;

/// <summary>
/// One troop of a troop list (reports, scouting): its portrait and tier, how many there were,
/// and how many of them were lost when any were.
/// </summary>
public class TroopInfoBar : MonoBehaviour
{
    public UITexture icon;
    public UILabel levelLabel;
    public UILabel countLabel;
    public UILabel lostLabel;

    public void SetData(TroopInfo info, int count, int lost)
    {
        if (info != null)
        {
            BuilderFactory.Instance.HandyBuild(icon, info.m_Icon);
            levelLabel.text = Utils.GetRomaNumeralsBelowTen(info.m_Level);
        }
        countLabel.text = Utils.FormatThousands(count.ToString());
        lostLabel.text = lost > 0 ? "-" + Utils.FormatThousands(lost.ToString()) : string.Empty;
    }
}
