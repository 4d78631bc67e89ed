/*
 * Keyboard driver for trying troop movement and parade-ground display in play mode. Q sends one
 * infantry group between the two Transforms along wayPointGraph. W sends five groups with
 * staggered start times. R copies the inspector values into one parade-ground slot. T writes
 * per-type counts into the shared ParadeGroundManager.troopsParam and applies them. A, S, D and F
 * send 100 infantry, ranged, cavalry or artyfar troops along the manager's cityPath, from its
 * startPoint1–4 to its endPoint. The Q and W paths use CityTroopsAnimManager.inst, while A–F go
 * through CitadelSystem.inst.
 */
using UnityEngine;

public class CityTroopsPathTest : MonoBehaviour {
	public SimplePath.WayPointGraph wayPointGraph;
    public Vector3 tmpStartPoint = new Vector3(-10 , -10 ,0);
    public Vector3 tmpEndPoint = new Vector3(31 , 51 , 0);

    public Transform startPoint;
    public Transform endPoint;

    public ParadeGroundManager groundManager;
    public ParadeGroundSlot groundSlot;

    public TroopType troopType;
    public int  infantryCount;
    public int rangedCount;
    public int cavarlyCount;
    public int artyCloseCount;
    public int artyFarCount;

    public int troopCount = 5;
    public int troopTotalCount = 10;
	
	// Update is called once per frame
	public void Update () {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // startTime is now, so the group starts on the first FixedUpdate after its model has
            // loaded.
            CityTroopsAnimManager.inst.SendTroops(wayPointGraph, startPoint.transform.position, endPoint.transform.position ,
                new CityTroopsAnimControler.Parameter(){startTime = Time.time , troopsCount = 10 , troopType = TroopType.class_infantry});
            
        }
        if (Input.GetKeyDown(KeyCode.W))
        {
            for (int i = 0; i < 5; i++)
            {
                // Start delays are 0, 1.5, 3, 4.5 and 6 seconds for i = 0 to 4. Each group gets
                // its own ID from the manager.
                CityTroopsAnimManager.inst.SendTroops(wayPointGraph, startPoint.transform.position, endPoint.transform.position,
                    new CityTroopsAnimControler.Parameter() { startTime = Time.time + i * 1.5f, troopsCount = 10, troopType = TroopType.class_infantry });
            }

        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            groundSlot.unitType = troopType;
            groundSlot.totalCount = troopTotalCount;
            groundSlot.troopCount = troopCount;
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            // Writes into a static dictionary shared with ParadeGroundManager, so later readers
            // see these values too.
            ParadeGroundManager.troopsParam[TroopType.class_infantry] = infantryCount;
            ParadeGroundManager.troopsParam[TroopType.class_cavalry] = cavarlyCount;
            ParadeGroundManager.troopsParam[TroopType.class_ranged] = rangedCount;
            ParadeGroundManager.troopsParam[TroopType.class_artyclose] = artyCloseCount;
            ParadeGroundManager.troopsParam[TroopType.class_artyfar] = artyFarCount;
            groundManager.SetParadeGround(ParadeGroundManager.troopsParam);
        }

        //步兵
		if (Input.GetKeyDown(KeyCode.A))
        {
            // startTime is left at 0, which Time.time has already passed, so movement begins as
            // soon as loading finishes.
            CitadelSystem.inst.cityTroopAnimManager.SendTroops(CitadelSystem.inst.cityTroopAnimManager.cityPath, CitadelSystem.inst.cityTroopAnimManager.startPoint1.position, CitadelSystem.inst.cityTroopAnimManager.endPoint.position,
                new CityTroopsAnimControler.Parameter() { troopType = TroopType.class_infantry, troopsCount = 100 });
        }

        //弓箭
        if (Input.GetKeyDown(KeyCode.S))
        {
            CitadelSystem.inst.cityTroopAnimManager.SendTroops(CitadelSystem.inst.cityTroopAnimManager.cityPath, CitadelSystem.inst.cityTroopAnimManager.startPoint2.position, CitadelSystem.inst.cityTroopAnimManager.endPoint.position,
                new CityTroopsAnimControler.Parameter() { troopType = TroopType.class_ranged, troopsCount = 100 });
        }
        //骑兵
        if (Input.GetKeyDown(KeyCode.D))
        {
            CitadelSystem.inst.cityTroopAnimManager.SendTroops(CitadelSystem.inst.cityTroopAnimManager.cityPath, CitadelSystem.inst.cityTroopAnimManager.startPoint3.position, CitadelSystem.inst.cityTroopAnimManager.endPoint.position,
                new CityTroopsAnimControler.Parameter() { troopType = TroopType.class_cavalry, troopsCount = 100 });
        }

        //投石车
        if (Input.GetKeyDown(KeyCode.F))
        {
            CitadelSystem.inst.cityTroopAnimManager.SendTroops(CitadelSystem.inst.cityTroopAnimManager.cityPath, CitadelSystem.inst.cityTroopAnimManager.startPoint4.position, CitadelSystem.inst.cityTroopAnimManager.endPoint.position,
                new CityTroopsAnimControler.Parameter() { troopType = TroopType.class_artyfar, troopsCount = 100 });
        }
	}
        

}
