/// <summary>
/// Shows the result of one wish. The gain is formatted with thousands separators, and the critical
/// multiplier appears as "x" plus its number only when it is above 1, so a multiplier of 1 hides
/// that label. The icon texture is picked by resource type (food, wood, ore, silver or steel), and
/// any other type leaves the icon as it is. OnFinished destroys the object.
/// </summary>
public class WishWellAnimController : UnityEngine.MonoBehaviour
{
    public UILabel m_Quantity;
    public UILabel m_Critical;
    public UITexture m_Icon;

    public void SetData(string type, int gain, int critical)
    {
        var gainStr = Utils.FormatThousands(gain.ToString());
        var criticalStr = Utils.FormatThousands(critical.ToString());
        m_Quantity.text = gainStr;
        m_Critical.text = "x" + criticalStr;
        m_Critical.gameObject.SetActive(critical > 1);
        SetTexture(type);
    }

    public void OnFinished()
    {
        UnityEngine.Object.Destroy(this.gameObject);
    }
    
    private void SetTexture(string type)
    {
        switch (type)
        {
            case "food":
                BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/food_icon");
                break;
            case "wood":
                BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/wood_icon");
                break;
            case "ore":
                BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/ore_icon");
                break;
            case "silver":
                BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/silver_icon");
                break;
            case "steel":
                BuilderFactory.Instance.HandyBuild(m_Icon, "Texture/BuildingConstruction/steel_icon");
                break;
            default:
                break;
        }
    }
}
