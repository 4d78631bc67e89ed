/*
 * Maps clickable city plots to numeric slots and lets other code find, show, hide or pick a free
 * plot. Each plot takes its SlotId in Awake from its GameObject name, and the static helpers
 * search the CitadelSystem MapRoot hierarchy by that id. A click goes out through the shared
 * static onPlotClicked callback with the plot kind as 1 or 2, the GameObject and any hint
 * parameter, and then the hint is disposed. GetIdlePlot returns the first plot of a zone or, for
 * certain building types, the matching plot closest to an existing building.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CityPlotController : MonoBehaviour
{
    /// <summary>
    /// The numeric values 1 and 2 are the zone ints that GetIdlePlot accepts and that onPlotClicked
    /// receives as its first argument.
    /// </summary>
    public enum PLOT_TYPE
    {
        PLOT_RURAL = 1,
        PLOT_URBAN = 2
    }
    public PLOT_TYPE mPlotType = PLOT_TYPE.PLOT_RURAL;
    public Int32 SlotId;
    /// <summary>
    /// Static, so every plot shares one listener; while it is null a click only disposes the hint.
    /// </summary>
    public static Action<Int32, GameObject, string> onPlotClicked = null;
	/// <summary>
	/// Add does not check for duplicates, so hiding the same plot twice stores it twice, and each
	/// Remove takes out one entry.
	/// </summary>
	private static List<CityPlotController> _hiddenList = new List<CityPlotController>();

    void Awake()
    {
        // Replace drops every "Plot", so "Plot12" gives "12" and SlotId 12. Convert.ToInt32 throws
        // FormatException if the rest is not a number.
        string objName = this.name.Replace("Plot", string.Empty);
        SlotId = Convert.ToInt32(objName);
    }

	/// <summary>
	/// Only forgets the hidden entries; plots that were deactivated stay inactive.
	/// </summary>
	public static void Clear()
	{
		_hiddenList.Clear();
	}

    /// <summary>
    /// Reactivates this plot without removing it from _hiddenList.
    /// </summary>
    public void Reset()
    {
        gameObject.SetActive(true);
        
    }

    public void OnPlotClicked()
	{
        if (onPlotClicked != null)
		{
            // Finds the child named "Hint(Clone)", the name Unity gives an instantiated Hint
            // prefab.
            Transform hitNode = this.transform.FindChild("Hint(Clone)");
            if (null != hitNode)
            {
                // The "as string" cast yields null when Para holds some other type.
                string para = hitNode.GetComponent<HintPrefab>().Para as string;
                // Rural maps to 1 and every other plot type maps to 2.
                onPlotClicked(mPlotType == PLOT_TYPE.PLOT_RURAL ? 1 : 2, gameObject, para);
            }
            else
            {
                onPlotClicked(mPlotType == PLOT_TYPE.PLOT_RURAL ? 1 : 2, gameObject, null);
            }
		}
        // Runs whether or not a listener is set.
        LinkerHub.Instance.DisposeHint(transform);
    }

	/// <summary>
	/// Returns Vector3.zero when no plot matches, which callers cannot tell apart from a plot at
	/// the origin.
	/// </summary>
	public static Vector3 GetPlotPos(int slotid)
	{
		var plot = GetPlot(slotid);
		// Unity's bool conversion is false for both null and destroyed objects.
		if(plot)
		{
			return plot.transform.position;
		}
		else
        {
            return Vector3.zero;
        }
	}

	public static void SetVisible(int slotid, bool bVisible)
	{
		var plot = GetPlot(slotid);
		if(null == plot)
		{
			return;
		}
		if(!bVisible)
		{
			_hiddenList.Add(plot);
			plot.gameObject.SetActive(false);
		}
		else
		{
			_hiddenList.Remove(plot);
			plot.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The search includes inactive plots (true), so a plot hidden by SetVisible can still be found
	/// and shown again. It scans the whole hierarchy on each call and returns the first plot whose
	/// SlotId matches.
	/// </summary>
	static private CityPlotController GetPlot(int slotid)
	{
		if(null == CitadelSystem.inst.MapRoot)
		{
			return null;
		}
		var plots = CitadelSystem.inst.MapRoot.GetComponentsInChildren<CityPlotController>(true);
		foreach(var plot in plots)
		{
			if(plot.SlotId == slotid)
			{
				return plot;
			}
		}
		return null;
	}

    //通过地块类型获取首个空白地块
    public static CityPlotController GetIdlePlot(int tarZone, string tarBuilding = null)
    {
        // Any zone other than 1 or 2 returns null at once.
        if (tarZone != (int)PLOT_TYPE.PLOT_RURAL && tarZone != (int)PLOT_TYPE.PLOT_URBAN) return null;

        //优化选择最近距离空置地块
        CityPlotController[] plots = CitadelSystem.inst.MapRoot.GetComponentsInChildren<CityPlotController>(false);

        // The plot array holds only active plots (false), so hidden plots are never chosen. With
        // no building given, the first plot of the zone in hierarchy order is returned.
        if (tarBuilding == null)
        {
            foreach (var curItem in plots)
            {
                if(tarZone == (int)curItem.mPlotType) return curItem;
            }
        }
        else
        {
            // The best distance starts at float.MaxValue, so the first matching plot always wins.
            // If no plot of the zone exists, cpc stays null.
            PlotPara param = new PlotPara();
            param.distance = float.MaxValue;

            // Military buildings measure distance from the barracks.
            if ("stables" == tarBuilding || "range" == tarBuilding || "workshop" == tarBuilding)
            {
                BuildingController building = CitadelSystem.inst.GetBuildingByType("barracks");
                if (null != building)
                {
                    var standPos = building.transform.position;
                    // Only x and y count. With the barracks at (0,0) and plots at (3,4) and (1,1),
                    // the distances are 5 and about 1.41, so the second plot wins.
                    UnityEngine.Vector2 standPos2D = new UnityEngine.Vector2(standPos.x, standPos.y);

                    foreach (var curItem in plots)
                    {
                        if (tarZone == (int)curItem.mPlotType)
                        {
                            var stepPos = curItem.transform.position;
                            UnityEngine.Vector2 stepPos2D = new UnityEngine.Vector2(stepPos.x, stepPos.y);
                            float distance = UnityEngine.Vector2.Distance(standPos2D, stepPos2D);
                            // The strict "<" keeps the earlier plot when two distances tie.
                            if (distance < param.distance)
                            {
                                param.distance = distance;
                                param.cpc = curItem;
                            }
                        }
                    }
                }
                else
                {
                    // With no barracks there is no point to measure from, so the first plot of the
                    // zone is used.
                    foreach (var curItem in plots)
                    {
                        if (tarZone == (int)curItem.mPlotType) return curItem;
                    }
                }
            }
            else if ("farm" == tarBuilding || "lumber_mill" == tarBuilding || "house" == tarBuilding || "mine" == tarBuilding)
            {
                // Resource buildings measure from whichever building of the same type
                // GetBuildingByType returns.
                BuildingController building = CitadelSystem.inst.GetBuildingByType(tarBuilding);
                if (null != building)
                {
                    var standPos = building.transform.position;
                    UnityEngine.Vector2 standPos2D = new UnityEngine.Vector2(standPos.x, standPos.y);

                    foreach (var curItem in plots)
                    {
                        if (tarZone == (int)curItem.mPlotType)
                        {
                            var stepPos = curItem.transform.position;
                            UnityEngine.Vector2 stepPos2D = new UnityEngine.Vector2(stepPos.x, stepPos.y);
                            float distance = UnityEngine.Vector2.Distance(standPos2D, stepPos2D);
                            if (distance < param.distance)
                            {
                                param.distance = distance;
                                param.cpc = curItem;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var curItem in plots)
                    {
                        if (tarZone == (int)curItem.mPlotType) return curItem;
                    }
                }
            }
            else
                foreach (var curItem in plots)
                {
                    if (tarZone == (int)curItem.mPlotType) return curItem;
                }

            // Either the nearest plot or null.
            return param.cpc;
        }

        return null;
    }

    /// <summary>
    /// Holds the running best distance and the plot found at that distance during the nearest-plot
    /// search.
    /// </summary>
    class PlotPara
    {
        public float distance;
        public CityPlotController cpc;
    }
}
