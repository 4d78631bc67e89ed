/*
 * Board for the pressure test. It switches on its cinematic camera when asked to play. It also
 * spawns extra marches by cloning a source marker and a troop controller, then starting the
 * clone's move.
 */
using UnityEngine;
using System;

public class PresureController : MonoBehaviour
{
	const float radius = 1000f;
	
	const string sourcename = "source1";
	const string troopname = "force1";

    public Camera cinematicCamera;

    public void PlayAction(int action)
    {
        // The action number is not used; the camera is switched on only if it is off.
        if (!cinematicCamera.gameObject.activeSelf)
        {
            cinematicCamera.gameObject.SetActive(true);
        }
    }

    private void BeginAttack()
    {
        OpeningTroopController[] ots = GetComponentsInChildren<OpeningTroopController>();
        foreach (OpeningTroopController ot in ots)
        {
            ot.StartCoroutine(ot.BeginMove());
        }
    }
	
	public void GenerateOneTroop(bool needdragon = true, bool needtroop = true)
	{
		GameObject vnew = Utils.FindChild(this.gameObject, sourcename);
		GameObject nnew = Utils.DuplicateGOB(vnew, vnew.transform.parent);
		
		// Picks a random spot on a circle of radius 1000 in the local XY plane; 90 degrees gives
		// (0, 1000, 0).
		float deg = UnityEngine.Random.Range(0f, 360f);
		double dhu = deg * Math.PI / 180.0;
		float dy = (float)Math.Sin(dhu) * radius;
		float dx = (float)Math.Cos(dhu) * radius;
		
		nnew.transform.localPosition = new Vector3(dx, dy, 0);

		GameObject vnewtroop = Utils.FindChild(this.gameObject, troopname);
		GameObject nnewtroop = Utils.DuplicateGOB(vnewtroop, vnewtroop.transform.parent);

		OpeningTroopController otc = nnewtroop.GetComponent<OpeningTroopController>();
		// The clone keeps the template's target and takes the new marker as its source.
		otc.source = nnew.transform;
        otc.hasDragon = needdragon;
        otc.hasCavalry = needtroop;
        otc.hasInfantry = needtroop;
        otc.hasRanged = needtroop;
        otc.hasSiege = needtroop;
		otc.StartCoroutine(otc.BeginMove());
	}
}
