/*
 * Measures resource goals. For quests, formulas containing "resource_collect" use the stats
 * lookup. Other quest formulas name a resource type, either as the whole formula or, when '@' is
 * present, as the text after '='. Their progress is the summed hourly generation of all buildings
 * of that type against Count. For achievements, "resource_collect@type=all" reads the
 * resources_collected profile counter and anything else uses the stats lookup. Quests use the
 * building prefab icon, achievements the base texture.
 */
using System;
using System.Collections.Generic;
using DB;

public class QuestResourcePresent : BasePresent
{
    double gen_boost;
	double generateSpeed;
	double baseGenSpeed;
    
    public QuestResourcePresent()
    {
    }

    private static float ONE_HOUR = 3600f;

    public override void Refresh()
    {
        if(this.Data.Type == PresentData.DataType.Quest)
        {
            string formula = this.Formula;
            // The position of '@' decides whether the type is cut out after '=' or the whole
            // formula is used.
            int and = formula.IndexOf('@');
            if(formula.IndexOf("resource_collect") >-1)
            {
                this.UseStats();
            }
            else
            {
                string type = formula;
                if(and >-1)
                {
                    int index =  formula.IndexOf('=');
                    // With '@' but no '=', no progress is computed and the previous values stay as
                    // they were.
                    if(index > -1){
                        type = formula.Substring(index+1, formula.Length - index-1);
                        ShowCalcResProgress(type);
                    }
                }
                else
                {
                    ShowCalcResProgress(type);
                }
            }
        }
        else if(this.Formula == "resource_collect@type=all")
        {   
            int totalCount = this.Count;
            int currentCount = (int)DBManager.inst.DB_UserProfileDB.Get("resources_collected");
            if(currentCount > totalCount){
                currentCount = totalCount;
            }
            ProgressValue = (float)(currentCount)/(float)(totalCount);
            ProgressContent = currentCount + "/" + totalCount;
        }
        else
        {
            this.UseStats();
        }
    }
    /// <summary>
    /// Maps food, wood, ore and silver to building type names; any other input gives an empty
    /// string, which is then passed to GetBuildingsByType.
    /// </summary>
    private string GetBuildType(string type)
    {
        string buildType =string.Empty;
        switch(type)
        {
            case "food":
            buildType = "farm";
            break;
            case "wood":
                buildType = "lumber_mill";
                break;
            case "ore":
                buildType ="mine";
                break;
            case "silver":
                buildType = "house";
                break;
        }
        return buildType;
    }

    /// <summary>
    /// Sums GenerateSpeedInHour over every building of the mapped type, clamps the sum to Count and
    /// shows the integer part. Example: buildings at 120.5 and 80 per hour give 150/150 with Count
    /// 150, and 200/500 with 0.401 for Count 500.
    /// </summary>
    private void ShowCalcResProgress(string type)
    {
        int totalCount = this.Count;
        int currentCount = 0;
        List<CityManager.BuildingItem> buildItems = CityManager.inst.GetBuildingsByType(GetBuildType(type));
        double speedPerMin = 0;
        for(int i= 0; i< buildItems.Count; i++)
        {
            CityManager.BuildingItem bi = buildItems[i];
            ResouceGenSpeedData genSpeed = new ResouceGenSpeedData();
            genSpeed.SetData(buildItems[i]);
            speedPerMin += genSpeed.GenerateSpeedInHour;
        }
        if(speedPerMin > totalCount)
        {
            speedPerMin = totalCount;
        }
        ProgressValue = (float)(speedPerMin)/totalCount;
        ProgressContent = ((int)speedPerMin)+"/"+totalCount;
    }

    /// <summary>
    /// Maps a resource name to its calc_&lt;name&gt;_generation key, or an empty string for any
    /// other name.
    /// </summary>
    private string GetKey(string type)
    {
        string key = string.Empty;
        switch(type)
        {
            case "food":
                key = "calc_food_generation";
                break;
            case "wood":
                key = "calc_wood_generation";
                break;
            case "ore":
                key = "calc_ore_generation";    
                break;
            case "silver":
                key = "calc_silver_generation";   
                break;
        }
        return key;
    }

	public override int IconType
	{
		get{
            if (Data.Type == PresentData.DataType.Achievement)
                return base.IconType;
            else
                return ICON_GAMEOBJECT;
		}
	}
}
