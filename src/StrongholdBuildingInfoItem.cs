/*
 * Fills one row with a building name passed through Utils.XLAT and the building's level as plain
 * text.
 */
using UnityEngine;

public class StrongholdBuildingInfoItem : MonoBehaviour 
{
    public UILabel mBuildingName;
    public UILabel mBuildingLevel;
    
    public void SetDetails(string buildingName, int buildingLevel)
    {
        mBuildingName.text = Utils.XLAT(buildingName);
        mBuildingLevel.text = buildingLevel.ToString();
    }
}
