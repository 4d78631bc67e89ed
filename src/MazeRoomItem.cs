/*
 * Drives the view of one maze room: door visibility from neighbour links, horizontal fitting to
 * the panel, shake animations, and alpha, scale and position changes. Set methods apply a value at
 * once. The matching To methods first snap to the start value, then begin an NGUI tween toward the
 * target over the given duration. RoomXRange stays zero until FitHorizonal has run.
 */
using UnityEngine;

public class MazeRoomItem : MonoBehaviour
{
    [SerializeField]
    protected UIWidget _rootFitHorizonal;

    [SerializeField]
    protected GameObject _rootLeftDoor;

    [SerializeField]
    protected GameObject _rootRightDoor;

    [SerializeField]
    protected GameObject _rootForwardDoor;

    [SerializeField]
    protected UIPanel _rootPanel;

    [SerializeField]
    protected UIWidget _rootWidget;

    [SerializeField]
    protected GameObject _rootShake;

    [SerializeField]
    protected Transform _leftDoorTransform;

    [SerializeField]
    protected Transform _rightDoorTransform;





    /// <summary>
    /// Width of the room in the fitted widget's units, computed by FitHorizonal; zero until then.
    /// </summary>
    protected float _roomXRange;

    public Vector3 LeftDoorPosition
    {
        get
        {
            return _leftDoorTransform.position;
        }
    }

    public Vector3 RightDoorPosition
    {
        get
        {
            return _rightDoorTransform.position;
        }
    }

    public float RoomXRange
    {
        get
        {
            return _roomXRange;
        }
    }

    public Transform GetShakeRoot()
    {
        return _rootShake.transform;
    }


    public void Shake()
    {
        // The shake clips play only if the shake root carries an Animation component.
        Animation anim = _rootShake.GetComponent<Animation>();
        if (anim)
        {
            anim.Play("MazeRoomShakeAnimation");
        }
    }

    public void SmallShakeRoom()
    {
        Animation anim = _rootShake.GetComponent<Animation>();
        if (anim)
        {
            anim.Play("MazeRoomShakeAnimation_Small");
        }
    }


    public void SetRoom(Room room)
    {
        // A null room hides all three doors; there is no backward door here.
        _rootLeftDoor.SetActive(room != null && room.LeftRoom != null);
        _rootRightDoor.SetActive(room != null && room.RightRoom != null);
        _rootForwardDoor.SetActive(room != null && room.ForwardRoom != null);
    }


    public void FitHorizonal()
    {
        // NGUI returns the sides in left, top, right, bottom order, relative to the given
        // transform, so indices 0 and 2 are the left and right edges.
        Vector3[] corners = _rootPanel.GetSides(_rootFitHorizonal.transform);
        float tPanelRealWidth = corners[2].x - corners[0].x;
        // Example: a panel spanning 1280 units over a widget 1024 wide gives scale 1.25 and a
        // range of 1280 / 1.25 = 1024.
        float tNeededScale = tPanelRealWidth / _rootFitHorizonal.width;
        _rootFitHorizonal.transform.localScale = new Vector3(tNeededScale, tNeededScale, 1);
        _roomXRange = tPanelRealWidth / tNeededScale;
    }

    public UIPanel GetRootPanel()
    {
        return _rootPanel;
    }

    public UIWidget GetRootWidget()
    {
        return _rootWidget;
    }


    #region Alpha
    public void SetAlpha(float alpha)
    {
        _rootPanel.alpha = alpha;
    }

    public void AlphaTo(float fromAlpha, float toAlpha, float duration)
    {
        // Snapping first makes the tween start from fromAlpha rather than the panel's current
        // alpha.
        SetAlpha(fromAlpha);
        TweenAlpha.Begin(_rootPanel.gameObject, duration, toAlpha);
    }
    #endregion


    #region Scale
    public void SetScale(float scale)
    {
        // Z scale stays 1, so only the two screen axes are scaled.
        _rootWidget.transform.localScale = new Vector3(scale, scale, 1);
    }

    public void ScaleTo(float fromScale, float toScale, float duration)
    {
        SetScale(fromScale);
        Vector3 to = new Vector3(toScale, toScale, 1);
        TweenScale.Begin(_rootWidget.gameObject, duration , to);
    }
    #endregion

    #region Move
    public void SetPosition(float xPosition, float yPosition)
    {
        // Only x and y change; the current z is kept.
        Vector3 pos = _rootWidget.transform.localPosition;
        pos.x = xPosition;
        pos.y = yPosition;
        _rootWidget.transform.localPosition = pos;
    }

    public void MoveTo(float xPosition, float yPosition, float tXPosition, float tYPosition, float duration)
    {
        SetPosition(xPosition, yPosition);
        // The target keeps the z of the start position.
        Vector3 tPos = _rootWidget.transform.localPosition;
        tPos.x = tXPosition;
        tPos.y = tYPosition;
        TweenPosition.Begin(_rootWidget.gameObject, duration, tPos);
    }
    #endregion
}
