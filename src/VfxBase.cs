/*
 * Base effect component that VfxManager tracks by Guid. Play attaches the object under a
 * transform, records the start time, activates it and starts every child ParticleSystem. Stop
 * clears both targets, deactivates the object and marks it as not playing. Delete also destroys
 * it. As a recyclable object, its finalize step clears the particles.
 */
using UnityEngine;

public class VfxBase : MonoBehaviour, IVfx,IRecycle
{
    public long Guid { get; set; }

    private IVfxTarget _target;

    private Transform _rawTarget;

    public bool IsAlive
    {
        get
        {
            // Unity's object checks turn false once the component or object is destroyed, so a
            // destroyed effect counts as dead.
            return this && this.gameObject && IsPlaying;
        }
    }

    private bool _isPlaying;

    private float _startTime;

    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    protected float StartTime
    {
        get { return _startTime; }
    }

    protected IVfxTarget Target
    {
        get { return _target; }
    }

    protected Transform RawTarget
    {
        get { return _rawTarget; }
    }

    public virtual void Play(Transform target)
    {
        Attach(target, Vector3.zero, Vector3.zero, Vector3.one);
        PlayImpl(0);
    }

    public virtual void Play(IVfxTarget target)
    {
        if (target == null)
            return;

        _target = target;
        // Calls the virtual Play(Transform), so a subclass's placement rules apply.
        Play(target.transform);
    }

    public virtual void Pause()
    {

    }

    public virtual void Resume()
    {

    }

    public virtual void Stop()
    {
        _target = null;
        _rawTarget = null;

        // Deactivating the object also halts its particles and its Update.
        gameObject.SetActive(false);

        _isPlaying = false;
    }

    public virtual void ResetSelf()
    {
        ResetParticles(this.gameObject);
    }

    protected void Delete()
    {
        Stop();
        Destroy(gameObject);
    }

    protected void PlayImpl(float time)
    {
        // StartTime is what SimpleVfx's duration check measures from.
        _startTime = Time.time;
        _isPlaying = true;
        gameObject.SetActive(true);
        PlayParticles(this.gameObject, time);
    }

    public void Attach(Transform target, Vector3 offset, Vector3 rotation, Vector3 scale)
    {
        _rawTarget = target;

        // Passing a null target sets the parent to null, which detaches the object to the scene
        // root.
        if (gameObject && transform)
        {
            transform.parent = _rawTarget;
            transform.localPosition = offset;
            transform.localRotation = Quaternion.Euler(rotation);
            transform.localScale = scale;
        }
    }

    private void PlayParticles(GameObject obj, float time)
    {
        if (obj == null)
            return;

        var particels = obj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particels.Length; ++i)
        {
            // Simulate advances each system by time seconds (0 starts it fresh), and Play then
            // resumes it from there.
            particels[i].Simulate(time);
            particels[i].Play();
        }
    }

    private void ResetParticles(GameObject obj)
    {
        if (obj == null)
            return;

        var particels = obj.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particels.Length; ++i)
        {
            // Clearing removes live particles so that a recycled instance does not show the
            // previous ones.
            particels[i].Clear();
        }
    }

    public void OnInitialize()
    {
        
    }

    public void OnFinalize()
    {
        ResetSelf();
    }

    /// <summary>
    /// Explicit implementation that exposes the component's GameObject through IVfx.
    /// </summary>
    GameObject IVfx.gameObject
    {
        get { return gameObject; }
    }
}
