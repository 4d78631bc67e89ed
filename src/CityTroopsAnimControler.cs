/*
 * Moves one group of troop sprites along a list of waypoints and reports when the group arrives.
 * StartMoving works out the troop count, scale and formation offsets from the troop type, then
 * starts an asynchronous prefab load. FixedUpdate does nothing until OnTroopLoadFinished has
 * created the animators and set isSetuped. After that, it waits for the start time and moves the
 * group one segment at a time. CalcStep sets up each segment and turns the sprites to face its
 * direction. After the last point it raises troopReachDes and asks CityTroopsAnimManager.inst to
 * destroy this controller by its ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CityTroopsAnimControler : MonoBehaviour
{
    /// <summary>
    /// Reciprocal of CITY_TROOPS_VELOCITY, so a distance times this gives seconds at 100 units per
    /// second.
    /// </summary>
    public const float ONE_OVER_CITY_TROOPS_VELOCITY = 0.01f;
    public const float CITY_TROOPS_VELOCITY = 100.0f;

    /// <summary>
    /// Settings passed by value into StartMoving. startTime is compared against Time.time, and
    /// CityTroopsAnimManager.SendTroops overwrites ID before the call.
    /// </summary>
    public struct Parameter
    {
        public int troopsCount;
        public TroopType troopType;
        public float startTime;

        public int ID;
    }

    /// <summary>
    /// Raised once, when the final waypoint is passed, with the troop type and the troopsCount
    /// given in Parameter.
    /// </summary>
    public event Action<TroopType,int> troopReachDes;

    Vector3[] _points;
    float[] _timePoints;
    float[] _oneOverTimeLength;
    float _startTime;
    bool _startFlag;
    int _troopsCount;
    Vector3[] _troopDeltaPosition;
    /// <summary>
    /// A segment needs two points, so shorter lists are rejected in StartMoving.
    /// </summary>
    int MIN_POINTS_COUNT = 2;
    private static Vector3[] troopDeltaPosition1 = new Vector3[]{
            new Vector3(0,0,0)
    };
    /// <summary>
    /// Four sprite offsets in a diamond around the group centre, with small z differences between
    /// them. Each table has exactly four entries, which matches the _troopsCount of 4 that indexes
    /// it.
    /// </summary>
    private static Vector3[] troopDeltaPosition2 = new Vector3[]{
            new Vector3(0.5f,0,0),
            new Vector3(0,0.5f,0.1f),
            new Vector3(-0.5f,0,0.05f),
            new Vector3(0,-0.5f,-0.1f)
    };
    /// <summary>
    /// Same diamond as troopDeltaPosition2 but tighter (±0.4 instead of ±0.5). The cavalry case
    /// uses the wider table.
    /// </summary>
    private static Vector3[] troopDeltaPosition4 = new Vector3[]{
            new Vector3(0.4f,0,0),
            new Vector3(0,0.4f,0.1f),
            new Vector3(-0.4f,0,0.05f),
            new Vector3(0,-0.4f,-0.1f)
    };
    Vector3 _troopScale;
    TroopType _troopsType;
    int _troopNumber;

    Vector3 stepStartPoint;
    Vector3 stepEndPoint;

    float stepStartTime;
    float stepOneOverTime;

    int stepIndex;

    /// <summary>
    /// Indexed by the integer value of TroopType in CreateTroopsModel, so the enum order must match
    /// these five paths.
    /// </summary>
    string[] TroopViewPath = {
        "Prefab/TroopModels/Infantry",
        "Prefab/TroopModels/Archer",
        "Prefab/TroopModels/Knight",
        "Prefab/TroopModels/Mage",
        "Prefab/TroopModels/Catapult"
    };
	
    public int ID { get; private set; }

    public void StartMoving(List<Vector3> points, Parameter param)
    {
		ID = param.ID;
        // ID is stored before this check. With fewer than two points, no model is loaded and
        // isSetuped stays false, so FixedUpdate never moves the group.
        if (points.Count < MIN_POINTS_COUNT)
        {
            return;
        }
        _points = points.ToArray();
        _timePoints = new float[points.Count];
        _oneOverTimeLength = new float[points.Count - 1];

        _timePoints[0] = _startTime = param.startTime;

        for (int i = 1,cnt = _points.Length; i < cnt; ++i)
        {
            // Each point's time is the previous time plus the distance divided by 100. For
            // example, points (0,0,0) and (300,400,0) are 500 apart, so the second time is
            // startTime + 5.
            _timePoints[i] = _timePoints[i - 1] + (_points[i] - points[i - 1]).magnitude * ONE_OVER_CITY_TROOPS_VELOCITY;
            _oneOverTimeLength[i - 1] = 1.0f / (_timePoints[i] - _timePoints[i - 1]);
        }

        _troopsType = param.troopType ;
		_troopNumber = param.troopsCount;
        // A type not listed here, such as class_artyclose, leaves _troopsCount at its initial 0,
        // so no sprites are created, though the group still moves.
        switch (_troopsType)
        {
            case TroopType.class_infantry:
                _troopsCount = 4;
                _troopScale = new Vector3(0.3f, 0.3f, 0.3f);
                _troopDeltaPosition = troopDeltaPosition4;
                break;
            case TroopType.class_ranged:
                _troopsCount = 4;
                _troopScale = new Vector3(0.27f, 0.27f, 0.27f);
                _troopDeltaPosition = troopDeltaPosition4;
                break;
            case TroopType.class_cavalry:
                _troopsCount = 4;
                _troopScale = new Vector3(0.26f, 0.26f, 0.26f);
                _troopDeltaPosition = troopDeltaPosition2;
                break;
			case TroopType.class_artyfar:
                _troopsCount = 4;
                _troopScale = new Vector3(0.19f, 0.19f, 0.19f);
                _troopDeltaPosition = troopDeltaPosition4;
                break;
        }
		
        // Runs after the switch because the load callback reads _troopsCount, _troopScale and
        // _troopDeltaPosition.
        CreateTroopsModel(param.troopType);
    }


    /// <summary>
    /// One Animator per sprite, created in OnTroopLoadFinished. CalcStep only touches them after
    /// isSetuped guarantees they exist.
    /// </summary>
    Animator[] animators;

    /// <summary>
    /// Returns false once stepIndex has no following point. With three points, indexes 0 and 1 are
    /// segments and index 2 ends the trip.
    /// </summary>
    bool CalcStep()
    {
        if (stepIndex >= _points.Length - 1)
        {
            return false;
        }
        stepStartPoint = _points[stepIndex];
        stepEndPoint = _points[stepIndex + 1];
        Vector3 stepDir = stepEndPoint - stepStartPoint;
		// z is zeroed so the depth difference between points does not affect facing or speed.
		stepDir.z = 0f;
        stepDir.Normalize();
        stepStartTime = Time.time;
        Vector3 deltaV = stepEndPoint - stepStartPoint;
        deltaV.z = 0;
        // Inverse of the segment duration. A 250-unit segment gives 100/250 = 0.4, so ratio in
        // FixedUpdate reaches 1 after 2.5 seconds.
        stepOneOverTime = CITY_TROOPS_VELOCITY / deltaV.magnitude;
		
		for (int i = 0; i < _troopsCount; i++)
		{
			 // Makes the x scale negative when moving right past 0.38, and positive otherwise.
			 animators[i].transform.localScale = new Vector3(Mathf.Abs(animators[i].transform.localScale.x) * ( stepDir.x > 0.38f ? -1 : 1), animators[i].transform.localScale.y, animators[i].transform.localScale.z);
			// The 0.38 threshold maps each axis to -1, 0 or 1. Direction (0.6, 0.8) gives x=1,
			// y=1, and direction (0.2, -0.98) gives x=0, y=-1.
			animators[i].SetInteger("x", stepDir.x < -0.38f ? -1 : (stepDir.x < 0.38f ? 0 : 1));
			animators[i].SetInteger("y", stepDir.y < -0.38f ? -1 : (stepDir.y < 0.38f ? 0 : 1));
			animators[i].SetBool("attack", false);
		}
	
        return true;
    }

    bool isSetuped = false;
	
    public void FixedUpdate()
    {
		if (!isSetuped)
		{
			return;
		}
        if (!_startFlag)
        {
            // The first segment is timed from the frame that notices the start time, not from
            // param.startTime itself.
            if (Time.time >= _startTime)
            {
                _startFlag = true;
                stepIndex = 0;
                CalcStep();
            }
        }
        else
        {
            // Progress through the current segment, from 0 at its start to 1 at its end.
            float ratio = (Time.time - stepStartTime) * stepOneOverTime;
            if (ratio < 1)
            {
                transform.position = Vector3.Lerp(stepStartPoint, stepEndPoint, ratio);
            }
            else
            {
                ++stepIndex;
                if (CalcStep())
                {
                    // Snaps to the new segment's start. Any time past the old segment's end is
                    // dropped, because CalcStep restarts the clock.
                    transform.position = stepStartPoint;
                }
                else
                {
                    // The event fires before destruction. DestoryTroops then removes the manager's
                    // handler.
                    if (troopReachDes != null)
                    {
                        troopReachDes(_troopsType,_troopNumber);
                    }
                    //重置部队信息
                    CityTroopsAnimManager.inst.DestoryTroops(ID);
                }
            }
        }
		ID2 = ID;
    }
	

    /// <summary>
    /// Loads the prefab for the type, or the first path for any other value. If the load fails,
    /// nothing is created and the group never starts moving.
    /// </summary>
    public void CreateTroopsModel(TroopType troopType)
    {
        switch (troopType)
        {
            case TroopType.class_infantry:
            case TroopType.class_ranged:
            case TroopType.class_cavalry:
            case TroopType.class_artyclose:
            case TroopType.class_artyfar:
                AssetManager.Instance.LoadAsync(TroopViewPath[(int)troopType], (obj, ret) =>
                {
                    if (ret)
                    {
                        OnTroopLoadFinished(obj);
						// The asset path is unloaded once the copies have been instantiated from
						// it.
						AssetManager.Instance.UnLoadAsset(TroopViewPath[(int)troopType]);
                    }
                });
                break;
            default:
                AssetManager.Instance.LoadAsync(TroopViewPath[0], (obj, ret) =>
                {
                    if (ret)
                    {
                        OnTroopLoadFinished(obj);
						AssetManager.Instance.UnLoadAsset(TroopViewPath[0]);
                    }
                });
                break;
        }
    }
    public int ID2;

    /// <summary>
    /// Creates _troopsCount copies as children at the formation offsets and forces full alpha and
    /// default sorting. Only then does it enable movement by setting isSetuped, with _startFlag
    /// cleared so the start time is checked first.
    /// </summary>
    void OnTroopLoadFinished(UnityEngine.Object orgTroops)
    {
        animators = new Animator[_troopsCount];
        for (int i = 0; i < _troopsCount; ++i)
        {
            GameObject aniObj = Instantiate(orgTroops) as GameObject;
            aniObj.name = "Troop";
            aniObj.transform.parent = transform;
            aniObj.transform.localPosition = _troopDeltaPosition[i];
            aniObj.transform.localScale = _troopScale;
            var sprite = aniObj.GetComponent<SpriteRenderer>();
            var color = sprite.color;
            color.a = 1;
            sprite.color = color;
            sprite.sortingLayerName = "Default";
            sprite.sortingOrder = 0;
            animators[i] = aniObj.GetComponent<Animator>();
			animators[i].SetInteger("x",1);
        }
        _startFlag = false;
		isSetuped = true;
    }
}
