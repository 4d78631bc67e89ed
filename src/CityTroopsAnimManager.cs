/*
 * Singleton that creates, tracks and removes troop-movement controllers and keeps, in cityTroops,
 * a per-type count of troops still on their way. SendTroops finds a waypoint path, adds the count,
 * builds a container holding a CityTroopsAnimControler, subscribes to its arrival event, registers
 * it under a new ID and starts it moving. On arrival OnCityTroopsArrived subtracts the count and
 * forwards onTroopArraived; the controller then calls DestoryTroops with its ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CityTroopsAnimManager : MonoBehaviour
{
    private Dictionary<int, CityTroopsAnimControler> _troops;
    public SimplePath.WayPointGraph cityPath;
    public SimplePath.WayPointGraph paradeGroundPath;
    public Dictionary<TroopType,int> cityTroops = new Dictionary<TroopType, int>();

    public Transform startPoint1;
    public Transform startPoint2;
    public Transform startPoint3;
    public Transform startPoint4;
    public Transform endPoint;

    /// <summary>
    /// Set in Awake, so the last manager to wake is the one returned by inst.
    /// </summary>
    private static CityTroopsAnimManager _inst;
    public static CityTroopsAnimManager inst
    {
        get
        {
            return _inst;
        }
    }
    public event Action<TroopType, int> onTroopArraived;
    /// <summary>
    /// Starts at 1 and only grows, so IDs are not reused even after ClearTroops.
    /// </summary>
    private int troopsIDCount = 1;
    
    public void Awake()
    {
        _inst = this;
        _troops = new Dictionary<int, CityTroopsAnimControler>();

    }
	
    public void SendTroops(SimplePath.WayPointGraph wayPointGraph, Vector3 startPosition, Vector3 endPosition, CityTroopsAnimControler.Parameter param )
    {
		List<Vector3> wayPoints = SimplePath.GraphManager.Search(wayPointGraph, startPosition,endPosition);
        if (cityTroops.ContainsKey(param.troopType))
        {
            cityTroops[param.troopType] += param.troopsCount;
        }
        else
        {
            cityTroops.Add(param.troopType, param.troopsCount);
        }
		GameObject controlerContainer = new GameObject("CityTroopAnim");
		// Parented under the graph, so the controller's world-space waypoints are followed by a
		// child of that graph.
		controlerContainer.transform.parent = wayPointGraph.transform;
		CityTroopsAnimControler troopAnim = controlerContainer.AddComponent<CityTroopsAnimControler>();
        troopAnim.troopReachDes += OnCityTroopsArrived;
        _troops.Add(troopsIDCount , troopAnim);
        // Parameter is a struct copy, so the ID must be written here, before StartMoving, for the
        // controller to store it.
        param.ID = troopsIDCount;
        ++troopsIDCount;
		troopAnim.StartMoving(wayPoints,param);
        // For infantry, (85,85,1) × 0.8 gives a scale of (68, 68, 0.8). All other types stay at
        // (85, 85, 1).
        controlerContainer.transform.localScale = new Vector3(85 ,85,1) * _GetFactorOfMovingMode(param.troopType) ;
        //通知阅兵场刷新城内部队的显示
        CitadelSystem.inst.paradeGroundManager.FreshCityTroops();
    }

    private float _GetFactorOfMovingMode(TroopType type)
    {
        switch (type)
        {
            case TroopType.class_infantry:
                return 0.8f ;
            case TroopType.class_ranged:
            case TroopType.class_cavalry:
                return 1.0f;
            case TroopType.class_artyfar:
                return 1.0f;
            default:
                return 1.0f;
        }
    }

    /// <summary>
    /// 城内部队到达目的地回调
    /// </summary>
    /// <param name="troopType">类型</param>
    /// <param name="troopCount">数量</param>
    public void OnCityTroopsArrived(TroopType troopType, int troopCount)
    {
        // Counts are reduced only for a type already present. An unknown type is still forwarded
        // to listeners.
        if (cityTroops.ContainsKey(troopType))
        {
            cityTroops[troopType] -= troopCount;
        }
        if (onTroopArraived != null)
        {
            onTroopArraived(troopType, troopCount);
        }
    }


    /// <summary>
    /// An unknown ID is ignored. The handler is removed before the object is destroyed.
    /// </summary>
    public void DestoryTroops(int ID)
    {
        if (_troops.ContainsKey(ID))
        {
            _troops[ID].troopReachDes -= OnCityTroopsArrived;
            GameObject aniObj = _troops[ID].gameObject;
            _troops.Remove(ID);
            Destroy(aniObj);
        }
    }

    public void ClearTroops()
    {
        // Keys are copied first because DestoryTroops removes entries from _troops, which cannot
        // change while it is being enumerated.
        List<int> troopIds = new List<int>();
        foreach (var item in _troops.Keys)
        {
            troopIds.Add(item);
        }
        for (int i = 0; i < troopIds.Count; i++)
        {
            DestoryTroops(troopIds[i]);
        }
        _troops.Clear();

        // Destroyed groups never raise arrival, so the in-transit counts are reset here instead.
        cityTroops.Clear();
    }




}
