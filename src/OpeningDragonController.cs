/*
 * Plays one dragon march for the opening scene. Init creates an army view under the models parent;
 * once the view loads, it builds march data for a level-30 dragon of the chosen tendency and sets
 * the parent's scale. BeginMove arms the Move state. Update then lerps the view from the source
 * toward a point short of the target over movetime seconds, switches to Action, fires one attack
 * and returns to None. The md value carries positions between GenerateTroops, Update and the
 * direction helpers.
 */
using UnityEngine;
using System;
using DB;

public class OpeningDragonController : MonoBehaviour
{
    enum TroopState
    {
        None,
        Move,
        Action,
    }

    public Transform _modelsParent;
    public float scale;
    public float movetime = 1.0f;
    public Transform target;
    public Transform source;
    public DB.DragonData.Tendency dragonType;

    private Vector3 oldpos;
    private float beginMoveTime = 0f;
    /// <summary>
    /// Distance in world units by which the march stops short of the target, and the radius passed
    /// to the attack.
    /// </summary>
    public const float CITY_RADIUS = 2f;
    
    [HideInInspector]
    private MarchView _marchView;

    private MarchViewControler.Data md;

    private TroopState ts = TroopState.None;

    public void Init()
    {
        GameObject gob = new GameObject();
        gob.transform.parent = _modelsParent;
        gob.transform.localPosition = Vector3.zero;
        _marchView = gob.AddComponent<ArmyView>();
        gob.name = "army";
        _marchView.Init(() =>
        {
            GenerateTroops();
            _modelsParent.transform.localScale = new Vector3(scale, scale, scale);
        });
    }

    void Update()
    {
        if (ts == TroopState.Move)
        {
            // Until GenerateTroops fills md, the start time is pushed forward each frame, so the
            // lerp starts from zero once data exists instead of jumping ahead.
            if (md.marchData == null)
            {
                beginMoveTime = Time.time;
                return;
            }
            // Fraction of the trip done. Vector3.Lerp clamps it to 0..1, so with movetime 2 and
            // 0.5 s elapsed the view sits a quarter of the way along.
            double elasped = (Time.time - beginMoveTime) / movetime;
            _marchView.transform.position = Vector3.Lerp(md.startPosition, md.moveTargetPosition, (float)elasped);
            if (Time.time - beginMoveTime >= movetime)
            {
                // Snaps exactly onto the stop point, since the last lerped frame may fall short of
                // it.
                _marchView.transform.position = md.moveTargetPosition;
                ts = TroopState.Action;
            }
            else
            {
                oldpos = _marchView.transform.position;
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

        DB.MarchData mdd = new DB.MarchData();
        DB.DragonInfo dragon = new DB.DragonInfo();
        dragon.level = 30;
        dragon.tendency = dragonType;
        mdd.dragon = dragon;

        md.marchData = mdd;
        md.startPosition = source.position;
        md.endPosition = target.position;
        // Start and end must be set first because GetDeltaPosition reads them. With start (0,0,0)
        // and end (10,0,0), the stop point is (8,0,0).
        md.moveTargetPosition = CalcPoint(md.endPosition, -1);
        md.startTime = 0;
        md.endTime = movetime;

        _marchView.Setup(md, true, () =>
        {
            _marchView.Show();
            this.transform.position = md.startPosition;
            _marchView.Rotate(md.dirV3);
            Utils.SetLayer(_marchView.gameObject, LayerMask.NameToLayer("Cinematic"));
        });

    }

    /// <summary>
    /// Init loads asynchronously, so Update waits for md before it starts lerping.
    /// </summary>
    public void BeginMove()
    {
        Init();
        ts = TroopState.Move;
        beginMoveTime = Time.time;
        oldpos = _marchView.transform.position;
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
        Vector3 tpoint;

        float radius = 0;
        Vector3 deltaPos = GetDeltaPosition(out radius);

        tpoint = point + dir * deltaPos;

        return tpoint; 
    }

    private Vector3 GetDeltaPosition(out float radius)
    {
        // Unit direction from start to end, scaled by CITY_RADIUS. If the two points coincide,
        // Normalize yields zero, so the delta is zero.
        Vector3 delta = md.endPosition - md.startPosition;
        delta.Normalize();

        radius = CITY_RADIUS;
        Vector3 dir = delta * radius;
        
        return dir;
    }
    

    public void ReleaseTroops()
    {
        // Disposes, destroys and nulls the view, so a second call does nothing.
        if (_marchView != null && _marchView.gameObject != null)
        {
            _marchView.Dispose();
            UnityEngine.Object.Destroy(_marchView.gameObject);
            _marchView = null;
        }
    }
}
