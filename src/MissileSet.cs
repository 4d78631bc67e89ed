/*
 * Fires missiles in volleys, paced by one Animator created from MissileSystem. Shoot prepares a
 * missile and queues it. Update, called each frame, starts a volley when the set is idle, missiles
 * are queued and ShootInterval has passed since the last volley ended. A volley moves up to
 * MaxShoot queued missiles into the active list, plays ShootStateName from the start, and each
 * frame moves every active missile's asset to follow the Animator; when layer 0's normalizedTime
 * reaches 1, the active missiles are destroyed and the timer restarts. Animation events are
 * forwarded to the active missiles.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissileSet {
    
    private MissileSystem _system;

    private Animator _animation;
    private AnimationEventHandler _animationEventHandler;

    private string _shootStateName;

    private float _shootInterval;
    private int _maxShoot;

    private bool _isPlaying = false;

    /// <summary>
    /// Holds missiles that are prepared and inactive, waiting for a volley. Shoot adds at the end
    /// and PlayAnimation takes from the front.
    /// </summary>
    private LinkedList<Missile> _waitList = new LinkedList<Missile>();
    private List<Missile> _missiles = new List<Missile>();

    /// <summary>
    /// Stores Time.time when the last volley ended. It stays -1 until then, so the first volley is
    /// not delayed.
    /// </summary>
    private float _stopTimestamp = -1;

    public MissileSet(MissileSystem system)
    {
        if(null == system)
        {
            Debug.LogError("Create Missile Set Error:Missile System must exist.");
        }

        _system = system;
        _animation = _system.CreateAnimation();
        // The handler is subscribed here, and it is unsubscribed and destroyed in Dispose.
        _animationEventHandler = Utils.EnsureComponent<AnimationEventHandler>(_animation.gameObject);
        if (_animationEventHandler != null)
        {
            _animationEventHandler.OnAnimationEvent += OnAnimationEvent;
        }

        _isPlaying = false;
    }

    public float ShootInterval
    {
        get { return _shootInterval; }
        set { _shootInterval = value; }
    }

    public string ShootStateName
    {
        get { return _shootStateName; }
        set { _shootStateName = value; }
    }

    public int MaxShoot
    {
        get { return _maxShoot; }
        set { _maxShoot = value; }
    }

    public void Update()
    {
        UpdateAnimation();
    }

    public void Clear()
    {
        foreach (Missile missile in _waitList)
        {
            _system.DestoryMissile(missile);
        }
        _waitList.Clear();
        // Ending the volley also destroys the active missiles, disables the Animator and restarts
        // the interval timer.
        OnAnimationEnd();
    }

    public void Dispose()
    {
        Clear();
        if (_animationEventHandler != null)
        {
            _animationEventHandler.OnAnimationEvent -= OnAnimationEvent;
            Object.Destroy(_animationEventHandler);
        }
        _system.DestoryAnimation(_animation);
        // After Dispose the set holds no system or Animator and cannot be used again.
        _system = null;
        _animation = null;
    }

    public void Shoot(Vector3 source, Vector3 target, int tag = 0)
    {
        Missile missile = _system.CreateMissile();
        if (missile == null)
        {
            return;
        }
        missile.normlizedAnimation = _animation;
        missile.PrepareShoot(source, target);
        missile.tag = tag;
        _waitList.AddLast(missile);
    }

    public void Stop(int tag = 0)
    {
        Missile missile = null;
        LinkedListNode<Missile> current = _waitList.First;
        LinkedListNode<Missile> node = null;
        LinkedListNode<Missile> next = null;
        while (current != null)
        {
            // Next is read before Remove because a removed node no longer links into the list.
            // Only queued missiles with the tag are destroyed; missiles already in flight keep
            // going.
            next = current.Next;
            if (current.Value.tag == tag)
            {
                missile = current.Value;
                _system.DestoryMissile(missile);
                _waitList.Remove(current);
            }
            current = next;
        }
    }

    public void PlayMissleAnimation(string name, float time = 0)
    {
        Missile missile = null;
        for (int i = 0; i < _missiles.Count; i++)
        {
            missile = _missiles[i];
            missile.PlayAnimation(name, time);
        }
    }

    private void UpdateMissiles()
    {
        Missile missile = null;

        for (int i = 0; i < _missiles.Count; i++)
        {
            missile = _missiles[i];
            missile.UpdateAnimation();
        }
    }

    private void ClearMissiles()
    {
        Missile missile = null;
        for (int i = 0; i < _missiles.Count; i++)
        {
            missile = _missiles[i];
            _system.DestoryMissile(missile);
        }
        _missiles.Clear();
    }

    public void PlayAnimation()
    {
        // Missiles are taken in first-in, first-out order. For example, 5 queued with MaxShoot 3
        // moves the first three, and the other two wait for a later volley. The Animator still
        // plays when MaxShoot is 0.
        while (_waitList.Count > 0 && _missiles.Count < MaxShoot)
        {
            Missile missile = _waitList.First.Value;
            _waitList.RemoveFirst();
            missile.OnStartShoot();
            _missiles.Add(missile);
        }
        _isPlaying = true;
        _animation.enabled = true;
        _animation.Play(_shootStateName, -1, 0);
        _animation.speed = _system.GenerateRandomAnimationSpeed();
        _animation.Update(0.1f);   //保证播放时的正确性
    }


    public void UpdateAnimation()
    {
        if (_isPlaying)
        {
            UpdateMissiles();
            if (_animation.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f)
            {
                OnAnimationEnd();
            }
        }
        else
        {
            if (_waitList.Count > 0)
            {
                // With ShootInterval 0.5 and the last volley ending at 3.0, the next volley starts
                // on the first Update after Time.time passes 3.5.
                if (_stopTimestamp <= 0 || Time.time - _stopTimestamp > _shootInterval)
                {
                    PlayAnimation();
                }
            }
        }
    }

    public void OnAnimationEnd()
    {
        _isPlaying = false;
        ClearMissiles();
        _animation.enabled = false;
        _animation.speed = 1f;
        _stopTimestamp = Time.time;
    }


    private void OnAnimationEvent(AnimationEvent e)
    {
        if (e == null && _isPlaying)
        {
            return;
        }
        PlayMissleAnimation(e.stringParameter, e.floatParameter);
    }
}
