/// <summary>
/// One row of the wish well level table. SetData writes the level and its food, wood, ore, silver
/// and gem amounts into six labels as plain integer text.
/// </summary>
public class BuildingInfoWishWellMoreInfoItemRenderer : UnityEngine.MonoBehaviour
{
    public UILabel m_Level;
    public UILabel m_Food;
    public UILabel m_Wood;
    public UILabel m_Ore;
    public UILabel m_Silver;
    public UILabel m_Gem;

    public void SetData(int level, int food, int wood, int ore, int silver, int gem)
    {
        m_Level.text = level.ToString();
        m_Food.text = food.ToString();
        m_Wood.text = wood.ToString();
        m_Ore.text = ore.ToString();
        m_Silver.text = silver.ToString();
        m_Gem.text = gem.ToString();
    }
}
