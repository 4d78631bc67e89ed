/*
 * Drives one troop march in the opening and in the pressure test. Init creates an army view; once
 * it loads, GenerateTroops fills march data with the enabled tier-10 unit types, a start at the
 * source and a stop point CITY_RADIUS short of the target. BeginMove waits begintime seconds,
 * makes sure the view exists, starts the Move state and draws a path. Update lerps the view over
 * movetime and, if needAttack is set, fires one attack. Setup freezes the animators until
 * BeginMove turns them back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class OpeningTroopController : MonoBehaviour
{
    public enum PathType
    { 
        None,
        Player,
        Ally,
        Enemy,
    }

    enum TroopState
    {
        None,
        Move,
        Action,
    }

    public Transform _modelsParent;
    public Transform target;
    public Transform source;
    public float movetime = 1.0f;
    public float begintime = 1.0f;
    public bool hasDragon = false;
    public bool hasCavalry = true;
    public bool hasRanged = true;
    public bool hasInfantry = true;
    public bool hasSiege = true;
    /// <summary>
    /// When true, Start builds the army early and BeginMove only re-enables animators. When false,
    /// BeginMove builds the army and waits for its troops.
    /// </summary>
    public bool needInit;
    public bool needAttack = true;
    public float CITY_RADIUS = 2f;

    public DB.DragonData.Tendency dragonType;

    private float beginMoveTime = 0f;
    public GameObject PathPlayer;
    public GameObject PathAlly;
    public GameObject PathEnemy;
    public PathType pt;
    [HideInInspector]
    private MarchView _marchView;

    private MarchViewControler.Data md;

    private TroopState ts = TroopState.None;

	void Start ()
    {
        if (needInit)
        {
            Init();
        }
	}

    public void Init()
    {
        GameObject go = new GameObject();
        go.transform.parent = _modelsParent;
        go.transform.localPosition = Vector3.zero;
        _marchView = go.AddComponent<ArmyView>();
        go.name = "army";
        _marchView.Init(() =>
        {
            GenerateTroops();
        });
    }

    void Update()
    {
        if (ts == TroopState.Move)
        {
            // Vector3.Lerp clamps the fraction, so with movetime 1 and 0.3 s elapsed the view is
            // 30% of the way along. BeginMove sets Move only after its begintime wait, and, when
            // it builds the army itself, only after the troops exist.
            double elasped = (Time.time - beginMoveTime) / movetime;
            _marchView.transform.position = Vector3.Lerp(md.startPosition, md.moveTargetPosition, (float)elasped);
            if (Time.time - beginMoveTime >= movetime)
            {
                _marchView.transform.position = md.moveTargetPosition;
                // On arrival the march either triggers one attack in the next block during this
                // same frame, or simply stops.
                if (needAttack == true)
                    ts = TroopState.Action;
                else
                    ts = TroopState.None;
            }
        }

        if (ts == TroopState.Action)
        {
            AttackTarget();
            ts = TroopState.None;
        }
    }

    private void GenerateTroops()
    {
        md = new MarchViewControler.Data();
        DB.TroopsInfo ti;
        ti = new DB.TroopsInfo();
        // Keys follow the pattern type_t10. Each enabled type gets a Unit built with the same
        // arguments, so turning all four flags off leaves an empty dictionary.
        ti.troops = new  System.Collections.Generic.Dictionary<string, Unit>();

        Unit unit;
        if (hasCavalry)
        {
            unit = new Unit("cavalry", 10, 100000);
            ti.troops.Add("cavalry_t10", unit);
        }
        if (hasRanged)
        {
            unit = new Unit("ranged", 10, 100000);
            ti.troops.Add("ranged_t10", unit);
        }
        if (hasInfantry)
        {
            unit = new Unit("infantry", 10, 100000);
            ti.troops.Add("infantry_t10", unit);
        }
        if (hasSiege)
        {
            unit = new Unit("siege", 10, 100000);
            ti.troops.Add("siege_t10", unit);
        }
        
        md.troops = ti;
        md.startPosition = source.position;
        md.endPosition = target.position;
        // Start and end must be set first because GetDeltaPosition reads them. Start (0,0,0), end
        // (0,0,10) and radius 2 give a stop point of (0,0,8).
        md.moveTargetPosition = CalcPoint(md.endPosition, -1);
        md.startTime = 0;
        md.endTime = movetime;

        _marchView.Setup(md, true, () =>
        {
            _marchView.Show();
            this.transform.position = md.startPosition;
            _marchView.Rotate(md.dirV3);
            Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
            // Animators are frozen half a second after setup, so the troop stands still until
            // BeginMove calls ShiftAnimator(true). ShiftAnimator ignores both calls while the
            // cinematic manager is not running.
            Utils.ExecuteInSecs(0.5f, () => { ShiftAnimator(false); });
        });

    }
    
    public void ShiftAnimator(bool sts)
    {
        if (!OpeningCinematicManager.Instance.IsRunning)
        {
            return;
        }

        // Only Animators on active objects under this controller are returned.
        Animator[] animators = GetComponentsInChildren<Animator>();
        if (animators != null)
        {
            foreach (Animator animator in animators)
            {
                animator.enabled = sts;
            }
        }
    }

    public IEnumerator BeginMove()
    {
        yield return new WaitForSeconds(begintime);

        if (!needInit)
        {
            Init();
            while (md.troops == null)
                yield return null;
        }
        else
        {
            ShiftAnimator(true);
        }

        // With needInit off, Init is asynchronous, so md's troops are awaited above before Update starts
        // moving.
        ts = TroopState.Move;
        beginMoveTime = Time.time;
        // The path needs md's start and end, which are set by this point.
        CreatePath();
    }

    private void AttackTarget()
    {
        float radius = 0;

        Vector3 dir = GetDeltaPosition(out radius);

        _marchView.Action(0, dir, radius);

        Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
    }

    private Vector3 CalcPoint(Vector3 point, int dir)
    {
        float radius = 0;
        Vector3 deltaPos = GetDeltaPosition(out radius);

        return point + dir * deltaPos;
    }

    private Vector3 GetDeltaPosition(out float radius)
    {
        Vector3 delta = md.endPosition - md.startPosition;
        delta.Normalize();

        radius = CITY_RADIUS;
        return delta * radius;
    }

    public void CreatePath()
    {
        GameObject path = null;
        if (pt == PathType.Player)
        {
            path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathPlayer");
        }
        else if (pt == PathType.Ally)
        {
            path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathAlly");
        }
        else if (pt == PathType.Enemy)
        {
            // Enemy paths use a different prefab when the IsDaltonOff setting is false.
            if (SettingManager.Instance.IsDaltonOff)
            {
                path = MapUtils.Instantiate("Prefab/Kingdom/MarchPathEnemy");
            }
            else
            {
                path = MapUtils.Instantiate("Prefab/Kingdom/PathEnemyDalton");
            }
        }
        else if (pt == PathType.None)
        {
            // None draws no path.
            return;
        }

        MarchPathScroll mps = path.GetComponent<MarchPathScroll>();
        mps.SetPath(md.startPosition, md.endPosition, this.transform);
        Utils.SetLayer(path, gameObject.layer);
    }

    public void ReleaseTroops()
    {
        if (_marchView != null && _marchView.gameObject != null)
        {
            _marchView.Dispose();
            UnityEngine.Object.Destroy(_marchView.gameObject);
            _marchView = null;
        }
    }
}
