/*
 * Moves a GameObject's local position toward an end point after an optional delay. Each frame
 * blends a decaying launch velocity with a pull toward the end that speeds up over time. Shoot
 * stores the parameters and starts the delay coroutine, then Update steps the motion until the end
 * is reached.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Shooter : MonoBehaviour {

    public class ShooterPara
    {
        public GameObject go;
        public Vector3 begin;
        public Vector3 end;
        public Vector3 initspeed;
        public float absorbBaseSpeed;
        public float absorbAcceleration;
        public float speedFactor = 20;
        public float reductionTime = 1;
        public Action onFinished;
    }

    ShooterPara sp;
    bool canShoot = false;
    Vector3 currentPos;
    Vector3 currentSpeed;
    float rTime;
    float abSpeed;
    float delaytime;
    public string shootname;

    public void Shoot(ShooterPara sp, float delay=0)
    {
        this.sp = sp;
        currentSpeed = sp.initspeed * sp.speedFactor;
        currentPos = sp.go.transform.localPosition;
        rTime = sp.reductionTime;
        abSpeed = sp.absorbBaseSpeed;
        StartCoroutine(Begin(delay));
    }

    IEnumerator Begin(float time)
    {
        yield return new WaitForSeconds(time);
        canShoot = true;
    }

	void Update () {
        if (!canShoot)
        {
            return;
        }
        // The pull grows linearly: base 2 with acceleration 4 reaches 6 after one second.
        abSpeed += sp.absorbAcceleration * Time.deltaTime;
        Vector3 absorbSpeed = (sp.end - sp.go.transform.localPosition).normalized * abSpeed;
        rTime -= Time.deltaTime;
        if (rTime < 0)
        {
            rTime = 0;
        }
        // Scaling by the remaining time every frame compounds. With reductionTime 1 and 0.1 s
        // frames, the speed is multiplied by 0.9, then 0.8, and is zero once rTime hits 0.
        currentSpeed = currentSpeed * rTime;

        Vector3 curSpeed = currentSpeed + absorbSpeed;
        currentPos = currentPos + curSpeed * Time.deltaTime;

        // A non-positive dot product means this step reached or crossed the end; the object is
        // then set to the local origin, stepping stops and onFinished runs.
        if (Vector3.Dot(currentPos - sp.end, sp.go.transform.localPosition - sp.end) <= 0)
        {
            sp.go.transform.localPosition = Vector3.zero;
            canShoot = false;
            if (sp.onFinished != null)
            {
                sp.onFinished();
            }
        }
        else
        {
            sp.go.transform.localPosition = currentPos;
        }
	}
}
