/*
 * Closes gaps in a row of sibling objects that share a setterGroup. Each member saves its local
 * position in Awake, and in Start it gathers the group from its parent and sorts it by saved x,
 * highest first. On each Oscillator tick, members whose first child is active are moved onto the
 * group's leading saved positions. For example, with members saved at x 300, 200 and 100, if the
 * first member's child is inactive, the other two move to 300 and 200.
 */
using System.Collections.Generic;
using UnityEngine;
public class PositionAutoSetter : MonoBehaviour
{
    public GameObject posDependenceObj;
    public GameObject statusDependenceObj;

    public string setterGroup;
    Vector3 _originObjPosition = Vector3.zero;

    PositionAutoSetter _autoSetter;
    List<PositionAutoSetter> _autoSetterAllList;
    List<PositionAutoSetter> _autoSetterEnabledList = new List<PositionAutoSetter>();
    Transform _transformSelfStatus;
    public Transform TransformSelfStatus
    {
        get { return _transformSelfStatus; }
    }

    public Vector3 OriginObjPosition
    {
        get { return _originObjPosition; }
    }

    void Awake()
    {
        _originObjPosition = transform.localPosition;
    }

    void Start()
    {
        // Removing before adding keeps at most one subscription from this component.
        Oscillator.Instance.updateEvent -= OnTimeUpdateHandler;
        Oscillator.Instance.updateEvent += OnTimeUpdateHandler;
        _autoSetter = transform.GetComponent<PositionAutoSetter>();
        _transformSelfStatus = transform.GetChild(0);
        _autoSetterAllList = new List<PositionAutoSetter>(transform.parent.GetComponentsInChildren<PositionAutoSetter>());
        _autoSetterAllList = _autoSetterAllList.FindAll(x =>
        {
            return x.setterGroup == this.setterGroup;
        });
        // Every member sorts by OriginObjPosition, which each member saves in Awake, before any
        // Start runs, so the order does not depend on Start order.
        _autoSetterAllList.Sort((a, b) => { return b.OriginObjPosition.x.CompareTo(a.OriginObjPosition.x); });
    }
    void OnDestroy()
    {
        if(Oscillator.IsAvailable)
            Oscillator.Instance.updateEvent -= OnTimeUpdateHandler;
    }
    void OnTimeUpdateHandler(double time)
    {
        // The list is sorted by descending x, so its last member has the smallest saved x. Only
        // that member lays out the group, once per tick.
        if (_autoSetterAllList != null && _autoSetterAllList[_autoSetterAllList.Count - 1] == _autoSetter)
        {
            _autoSetterEnabledList.Clear();
            for (int i = 0; i < _autoSetterAllList.Count; i++)
            {
                if (_autoSetterAllList[i].TransformSelfStatus != null && _autoSetterAllList[i].TransformSelfStatus.gameObject.activeInHierarchy)
                {
                    _autoSetterEnabledList.Add(_autoSetterAllList[i]);
                }
            }
            for (int i = 0; i < _autoSetterEnabledList.Count; i++)
            {
                // The i-th visible member takes the i-th saved position of the full list, so
                // hidden members leave no gaps.
                _autoSetterEnabledList[i].SetCurrentPosition(_autoSetterAllList[i].OriginObjPosition);
            }
        }
    }

    void SetCurrentPosition(Vector3 position)
    {
        if (transform == null || position == transform.localPosition) return;
        transform.localPosition = position;
    }
}
