/**
 * 简单的粒子播放器。
 */
using UnityEngine;
/// <summary>
/// Particle effect that attaches to a target with its own offset, rotation and scale, fast-forwards
/// its particles by startTime and plays them. Update finishes it once duration seconds have passed,
/// and -1 disables the limit. In the editor outside play mode it plays under its parent on Awake
/// and deletes itself when finished; otherwise finishing only stops it. A oneShot effect that has
/// played deletes itself when disabled.
/// </summary>
[ExecuteInEditMode]
public class SimpleVfx : VfxBase
{
    public Vector3 offset = Vector3.zero;
    public Vector3 rotation = Vector3.zero;
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// 播放开始时间
    /// </summary>
    public float startTime = 0;
    /// <summary>
    /// -1 means loop
    /// </summary>
    [Tooltip("-1 means loop")]
    public float duration = -1;
    /// <summary>
    ///  when is a one shot effect,it will play when enabled and delete when completed.
    /// </summary>
    public bool oneShot = false;
    /// <summary>
    /// Key passed to the target's GetDummyPoint to choose the attach point.
    /// </summary>
    public string dummyKey; //替代点的名称

    /// <summary>
    /// 是否在编辑状态下使用
    /// </summary>
    protected bool autoDelete;
    private bool played;

    void Awake()
    {
        autoDelete = Application.isEditor && !Application.isPlaying;
        if (autoDelete)
        {
            Play(transform.parent);
        }
    }

    void OnDisable()
    {
        if (oneShot && played)
        {
            Delete();
        }
    }

    public override void Play(Transform target)
    {
        Attach(target, offset, rotation, scale);
        PlayImpl(startTime);
        played = true;
    }

    public override void Play(IVfxTarget target)
    {
        // Unlike the base version, this does not store the IVfxTarget; it only resolves the attach
        // point.
        Play(target.GetDummyPoint(dummyKey));
    }
	
	protected virtual void Update ()
	{
        if (!IsPlaying || (duration >= 0 && (Time.time - StartTime) > duration))
        {
            OnFinish();
        }
	}

    public void OnFinish()
    {
        if (autoDelete)
        {
            Delete();
        }
        else
        {
            Stop();
        }
    }
}
