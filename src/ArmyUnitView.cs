using UnityEngine;

/// <summary>
/// One troop model of a formation. It stands at its place in the formation, turns to the march
/// direction (the animator takes the direction as "x" and "y" in -1, 0 or 1), walks, and on
/// attack runs to its spot around the target, plays "attack" and fires its formation's missiles.
/// </summary>
public class ArmyUnitView : MonoBehaviour
{
    public class Param
    {
        public Transform parentTrans;
        public int dragonLevel;
        public DB.DragonData.Tendency dragonTendency;
    }

    private const string ANIMATOR_X = "x";
    private const string ANIMATOR_Y = "y";
    private const string ANIMATOR_ATTACK = "attack";
    private const string ANIMATOR_LEVEL = "level";
    private const string ANIMATOR_TENDENCY = "tendency";

    private ArmyFormationData _formationData;
    private Animator _animator;
    private Renderer[] _renderers;
    private ArmyView.LODLEVEL _lod = ArmyView.LODLEVEL.none;
    private Vector3 _dir = Vector3.right;
    private Vector3 _showPosition;
    private bool _waitingToShow;

    public void Setup(ArmyFormationData formationData, Param param)
    {
        _formationData = formationData;
        if (param.parentTrans != null)
        {
            transform.parent = param.parentTrans;
        }
        _animator = GetComponentInChildren<Animator>();
        _renderers = GetComponentsInChildren<Renderer>(true);
        if (_animator != null && formationData.type == MarchViewControler.TroopViewType.class_dragon)
        {
            _animator.SetInteger(ANIMATOR_LEVEL, param.dragonLevel);
            _animator.SetInteger(ANIMATOR_TENDENCY, (int)param.dragonTendency);
        }
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        if (_renderers == null)
        {
            return;
        }
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].enabled = visible;
            }
        }
    }

    private void ShowNow()
    {
        SetVisible(true);
    }

    private void HideNow()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Appears after the delay in seconds.
    /// </summary>
    public void Show(float delay)
    {
        CancelInvoke();
        _waitingToShow = false;
        if (delay > 0f)
        {
            Invoke("ShowNow", delay);
        }
        else
        {
            ShowNow();
        }
    }

    /// <summary>
    /// Appears once it has marched past the point where the column comes into view.
    /// </summary>
    public void Show(Vector3 showPosition)
    {
        CancelInvoke();
        _showPosition = showPosition;
        _waitingToShow = true;
        CheckShow();
    }

    private void Update()
    {
        if (_waitingToShow)
        {
            CheckShow();
        }
    }

    private void CheckShow()
    {
        if (Vector3.Dot(transform.position - _showPosition, _dir) >= 0f)
        {
            _waitingToShow = false;
            ShowNow();
        }
        else
        {
            SetVisible(false);
        }
    }

    public void Hide(float delay)
    {
        CancelInvoke();
        _waitingToShow = false;
        if (delay > 0f)
        {
            Invoke("HideNow", delay);
        }
        else
        {
            HideNow();
        }
    }

    public void SetTo(Vector3 localPosition)
    {
        transform.localPosition = localPosition;
    }

    public void Rotate(Vector3 dir)
    {
        _dir = dir;
        if (_animator == null)
        {
            return;
        }
        Vector2 vector = MarchViewControler.CalcVector3(dir);
        // The models face left; a march to the right mirrors them.
        Vector3 scale = transform.localScale;
        scale.x = Mathf.Abs(scale.x) * (vector.x <= 0f ? 1f : -1f);
        transform.localScale = scale;
        _animator.SetInteger(ANIMATOR_X, (int)vector.x);
        _animator.SetInteger(ANIMATOR_Y, (int)vector.y);
    }

    public void Move()
    {
        if (_animator != null)
        {
            _animator.SetBool(ANIMATOR_ATTACK, false);
        }
    }

    /// <summary>
    /// Takes the unit's spot around the target and attacks; ranged and siege units shoot at the
    /// target's centre.
    /// </summary>
    public void Attack(Vector3 attackPosition, Vector3 targetCenter)
    {
        SetTo(attackPosition);
        if (_formationData != null)
        {
            float scale = _formationData.unitAttackScale;
            transform.localScale = new Vector3(Mathf.Sign(transform.localScale.x) * scale, scale, scale);
        }
        if (_animator != null)
        {
            _animator.SetBool(ANIMATOR_ATTACK, true);
        }
        if (_formationData != null && _formationData.missileType != March.MarchSystem.MissileType.none && transform.parent != null)
        {
            MissileSystem missiles = MissileSystemManager.Instance.GetMissileSystem(_formationData.missileType.ToString());
            if (missiles != null)
            {
                missiles.Shoot(transform.position, transform.parent.TransformPoint(targetCenter));
            }
        }
    }

    public void SetRenderer(int sortingOrder, string sortingLayerName)
    {
        if (_renderers == null)
        {
            return;
        }
        for (int i = 0; i < _renderers.Length; i++)
        {
            if (_renderers[i] != null)
            {
                _renderers[i].sortingOrder = sortingOrder;
                _renderers[i].sortingLayerName = sortingLayerName;
            }
        }
    }

    /// <summary>
    /// Only the detailed level animates the model; below it the animator stands still.
    /// </summary>
    public void SetLOD(ArmyView.LODLEVEL lod)
    {
        _lod = lod;
        if (_animator != null)
        {
            _animator.enabled = _lod == ArmyView.LODLEVEL.high;
        }
    }

    public void Dispose()
    {
        CancelInvoke();
        _waitingToShow = false;
        SetVisible(false);
    }
}
