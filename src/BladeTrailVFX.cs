/*
 * Sweeps a blade trail shader from 0 to 1 over _length seconds after each Play, writing the
 * material's _Percentage every frame until it reaches 1; Stop halts the sweep.
 */
using UnityEngine;

public class BladeTrailVFX : SimpleVfx
{
    [SerializeField]
    private MeshRenderer _renderer;
    [SerializeField]
    private float _length = 0.5f;
    private float _start;
    private bool _tween;
    public override void Play(Transform target)
    {
        base.Play(target);
        _renderer.material.SetFloat("_Percentage", 0);
        _start = Time.realtimeSinceStartup;
        _tween = true;
    }
    public override void Stop()
    {
        base.Stop();
        _tween = false;
    }
    protected override void Update()
    {
        base.Update();
        if (_tween)
        {
            float time = Time.realtimeSinceStartup;
            float delta = time - _start;
            // Uses unscaled real time, so Time.timeScale does not change the sweep speed. A
            // non-positive length completes at once, and 0.25 s into a 0.5 s length gives 0.5.
            float per = _length <= 0f ? 1f : delta / _length;
            _renderer.material.SetFloat("_Percentage", Mathf.Clamp01(per));
            if (per >= 1f)
            {
                _tween = false;
            }
        }
    }
}
