/*
 * Shows the current city's wood, silver, food and ore in short thousands format, either as owned
 * amounts alone or as owned/cost pairs.
 */
using UnityEngine;
using DB;

public class BarracksResourcesComponent : MonoBehaviour
{


    public UILabel wood;

    public UILabel silver;

    public UILabel food;

    public UILabel ore;

    /// <summary>
    /// Fetched on first use and reused afterwards, so it stays bound to the city that was current
    /// at that time.
    /// </summary>
    private CityData cityData;


    public void UpdateOwnedResources()
    {
        if (cityData == null)
        {
            cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        }
        //拥有资源
        long t1 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long t2 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        long t3 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long t4 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);

        string wood = Utils.FormatShortThousandsLong(t1);
        string silver = Utils.FormatShortThousandsLong(t2);
        string food = Utils.FormatShortThousandsLong(t3);
        string ore = Utils.FormatShortThousandsLong(t4);
        //更新
        this.wood.text = wood;
        this.silver.text = silver;
        this.food.text = food;
        this.ore.text = ore;
    }

    /// <summary>
    /// Current amounts are read fresh from the cached city record on each call, and
    /// BuildLabelString builds each label from the truncated cost and the owned amount.
    /// </summary>
    public void UpdateCostResources(float wood, float silver, float food, float ore, bool updateColor = true)
    {
        if (cityData == null)
        {
            cityData = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
        }
        //拥有资源
        long t1 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD);
        long t2 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER);
        long t3 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD);
        long t4 = (long)cityData.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE);

        this.wood.text = BuildLabelString((long)wood, t1);
        this.silver.text = BuildLabelString((long)silver, t2);
        this.food.text = BuildLabelString((long)food, t3);
        this.ore.text = BuildLabelString((long)ore, t4);


    }


    string BuildLabelString(long cost, long own)
    {
        // When the cost exceeds what is owned, the owned part is wrapped in an NGUI color tag
        // closed by [-]; equal amounts count as affordable. Example: a cost of 500 with 300 owned
        // marks the 300.
        if (cost > own)
        {
            return "[FF0000]" + Utils.FormatShortThousandsLong(own) + "[-]/" + Utils.FormatShortThousands((int)cost);
        }
        else
        {
            return Utils.FormatShortThousandsLong(own) + "/" + Utils.FormatShortThousands((int)cost);
        }
    }

}
