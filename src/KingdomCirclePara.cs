/*
 * Groups a list of circle button parameters with a circle mode, tile data and march data.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using I2.Loc;

public class KingdomCirclePara
{
    public List<CityCircleBtnPara> tList = new List<CityCircleBtnPara>();
    public CircleMode mode;
    public TileData tData;
    public DB.MarchData marchData;
}
