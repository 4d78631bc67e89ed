/**
 * 简单的移动特效。
 */
using UnityEngine;
using System;

/// <summary>
/// Effect that glides linearly from its first world position to the position of `to` using iTween,
/// and then stops and notifies a listener.
/// </summary>
public class MoveVfx : VfxBase
{
    private Vector3 orginPoint = Vector3.zero;

    /// <summary>
    /// 起始坐标
    /// </summary>
    public Transform from;
    /// <summary>
    /// 目标坐标
    /// </summary>
    public Transform to;
    /// <summary>
    /// 动画时间
    /// </summary>
    public float duration = 10f;
    private bool init;
    /// <summary>
    /// The world position captured on the first Play, so that every replay starts from the same
    /// spot.
    /// </summary>
    private Vector3 vect = Vector3.zero;

    private float time;
    /// <summary>
    /// 延时
    /// </summary>
    [NonSerialized]
    public float delay = 0;
    /// <summary>
    /// 完成处理
    /// </summary>
    public Action<MoveVfx> OnMoveCompleteHandler;
    public override void Play(UnityEngine.Transform target)
    {
        gameObject.SetActive(true);
        base.Play(target);
        if (!init)
        {
            vect = gameObject.transform.position;
            init = true;
        }
        // base.Play has just reparented the object and zeroed its local position, so the saved
        // world start is restored here.
        gameObject.transform.position = vect;
        // x and y come from `to` while z stays at the start depth. The "oncomplete" string must
        // match the OnCompleteHandler method name.
        iTween.MoveTo(this.gameObject, iTween.Hash("x", to.position.x, "y", to.position.y, "z", vect.z, "time", duration, "easetype", "Linear", "isLocal", false, "oncomplete", "OnCompleteHandler", "delay", delay));
    }

    public void OnCompleteHandler()
    {
        // Stop deactivates the object before the listener is told.
        Stop();
        if (OnMoveCompleteHandler != null)
        {
            OnMoveCompleteHandler(this);
        }
    }


}
