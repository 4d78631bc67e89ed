/*
 * Plays a skill effect: a source view runs an animation, and its animation events fire effects on
 * the source and on a target. A SkillEffectPlayer runs one playback at a time, and Play registers
 * it with the singleton SkillEffectManager. Once Startup hooks the manager to the oscillator, the
 * manager updates each registered player so that timed effects can stop. A player ends when its
 * time runs out or, if no time is set, at the end-of-animation event.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillEffectData
{
    public string animation;

    public string sourceVfx;

    public string targetVfx;

    /// <summary>
    /// Compared with each animation event's intParameter; -1 matches only an event that sends -1.
    /// </summary>
    public int sourceEventId = -1;

    public int targetEventId = -1;

    public bool faceTarget = true;

    /// <summary>
    /// Duration in seconds counted from Play; -1 means the effect ends with the source animation
    /// instead.
    /// </summary>
    public float time = -1f;
}

public class SkillEffectEvent
{
    public enum Type
    {
        OnStart,

        OnEnd,

        OnSourceActionEnd,
    }
}

public class SkillEffectManager
{
    private static SkillEffectManager _instance;

    private Dictionary<long, SkillEffectPlayer> _playerDict = new Dictionary<long, SkillEffectPlayer>();

    /// <summary>
    /// Removals wait here because Stop can run inside OnUpdate's loop over the dictionary, and
    /// removing an entry during that enumeration would break it.
    /// </summary>
    private Queue<long> _deleteQueue = new Queue<long>();

    public static SkillEffectManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SkillEffectManager();
            }
            return _instance;
        }
    }

    public void Startup()
    {
        Oscillator.Instance.secondEvent += OnUpdate;
    }

    public void Terminate()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnUpdate;
        }
        RemoveAll();
    }

    private void OnUpdate(int delta)
    {
        // Players that time out queue their own removal, which is applied only after this loop
        // ends.
        Dictionary<long, SkillEffectPlayer>.ValueCollection.Enumerator it = _playerDict.Values.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.Update();
        }

        while (_deleteQueue.Count > 0)
        {
            long playerId = _deleteQueue.Dequeue();
            _playerDict.Remove(playerId);
        }
    }

    public SkillEffectPlayer Get(long playerId)
    {
        SkillEffectPlayer player = null;
        if (_playerDict.TryGetValue(playerId, out player))
        {
            return player;
        }
        return null;
    }

    public void Add(SkillEffectPlayer player)
    {
        if (player == null)
        {
            return;
        }
        // Dictionary.Add throws on a duplicate Guid, so a player is added once per Play.
        _playerDict.Add(player.Guid, player);
    }

    public void Remove(SkillEffectPlayer player)
    {
        if (player == null)
        {
            return;
        }
        _deleteQueue.Enqueue(player.Guid);
    }

    public void StopAll(bool clearAllVfx = false)
    {
        var iter = _playerDict.Values.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.Stop(clearAllVfx);
        }
        // Each Stop only queues a removal; RemoveAll then empties both the queue and the
        // dictionary.
        RemoveAll();
    }

    public void RemoveAll()
    {
        _deleteQueue.Clear();
        _playerDict.Clear();
    }
}

public class SkillEffectPlayer
{
    #region Push Event
    public event SkillEffectEventHandler OnEvent;
    #endregion

    private long _guid;

    private SpriteView _source;

    private IVfxTarget _target;

    private IVfx _sourceVfx;

    private IVfx _targetVfx;

    private SkillEffectData _data;

    private bool _isPlaying = false;

    private DummyPoint _dummyPoint = null;

    private float _startTime = -1f;

    private HashSet<long> _vfxIds = new HashSet<long>();

    public long Guid
    {
        get
        {
            return _guid;
        }
    }

    public virtual void SetData(SkillEffectData data)
    {
        _data = data;
    }

    public virtual bool Play(SpriteView source, Vector3 position)
    {
        _dummyPoint = DummyPoint.Create(position);
        if (!Play(source, _dummyPoint))
        {
            DummyPoint.Destory(_dummyPoint);
            _dummyPoint = null;
            return false;
        }
        return true;
    }

    public virtual bool Play(SpriteView source, IVfxTarget target = null)
    {
        if (_data == null || source == null)
        {
            return false;
        }

        if (_isPlaying)
        {
            return false;
        }
        _isPlaying = true;
        // A fresh ID is drawn on every Play, so the same object gets a new manager key each time.
        _guid = ClientIdCreater.CreateLongId(ClientIdCreater.IdType.SKILL_EFFECT);

        _source = source;
        _target = target;

        if (_data.faceTarget && target != null)
        {
            _source.FaceTo(target.transform);
        }

        _source.OnAnimationEvent += OnSourceAnimationEvent;
        _source.PlayAnimation(_data.animation, 0.5f);
        _startTime = Time.time;
        SkillEffectManager.Instance.Add(this);
        TriggerEvent(SkillEffectEvent.Type.OnStart);
        return true;
    }

    public virtual void Update()
    {
        if (!_isPlaying)
        {
            return;
        }
        // Example: with time 3 and Play at 10.0, Stop runs on the first manager tick after
        // Time.time passes 13.0.
        if (_data.time != -1f)
        {
            if (Time.time - _startTime > _data.time)
            {
                Stop();
            }
        }
    }

    public virtual void Stop(bool clearAllVfx = false)
    {
        if (!_isPlaying)
        {
            return;
        }

        // OnEnd fires before teardown, so handlers still see the source and target set.
        TriggerEvent(SkillEffectEvent.Type.OnEnd);
        SkillEffectManager.Instance.Remove(this);
        if (clearAllVfx)
        {
            ClearAllVfx();
        }
        // Unsubscribing keeps later events from the released source out of this player.
        _source.OnAnimationEvent -= OnSourceAnimationEvent;
        _source = null;
        _target = null;
        _startTime = -1;
        _isPlaying = false;
        if (_dummyPoint != null)
        {
            DummyPoint.Destory(_dummyPoint);
            _dummyPoint = null;
        }
    }

    public virtual void Clear(bool clearAllVfx = true)
    {
        Stop(clearAllVfx);
        // With no data, later Play calls return false until SetData is called again.
        _data = null;
    }

    private void TriggerEvent(SkillEffectEvent.Type type, object param = null)
    {
        if (OnEvent != null)
        {
            OnEvent(type, null);
        }
    }

    protected virtual void OnSourceAnimationEvent(AnimationEvent e)
    {
        if (e == null)
        {
            return;
        }

        // The checks are independent, so an event whose ID equals both sourceEventId and
        // targetEventId fires both effects.
        if (e.intParameter == _data.sourceEventId)
        {
            TriggerSourceVfx();
        }

        if (e.intParameter == _data.targetEventId)
        {
            TriggerTargetVfx();
        }

        // int.MaxValue equals AnimationEventHandler.EndEventId, the end-of-animation marker.
        if (e.intParameter == int.MaxValue)
        {
            OnSourceAnimationEnd();
        }
    }

    protected virtual void OnSourceAnimationEnd()
    {
        TriggerEvent(SkillEffectEvent.Type.OnSourceActionEnd);

        // Only untimed effects stop here; timed ones run on until Update sees their time pass.
        if (_data.time == -1f)
        {
            Stop();
        }
    }

    protected virtual void TriggerSourceVfx()
    {
        PlayVfx(_data.sourceVfx, _source);
    }

    protected virtual void TriggerTargetVfx()
    {
        PlayVfx(_data.targetVfx, _target);
    }

    protected void PlayVfx(string asset, IVfxTarget target)
    {
        if (string.IsNullOrEmpty(asset) || target == null)
        {
            return;
        }
        // Each effect's ID is kept so that ClearAllVfx can delete it later; Stop does this only
        // when clearAllVfx is true.
        long guid = VfxManager.Instance.CreateAndPlay(asset, target);
        IVfx vfx = VfxManager.Instance.GetVfxByGuid(guid);
        if (vfx != null && target != null)
        {
            // The effect takes the target's layer, so it renders with the same camera culling as
            // the target.
            Utils.SetLayer(vfx.gameObject, target.transform.gameObject.layer);
        }
        _vfxIds.Add(guid);
    }

    protected void ClearAllVfx()
    {
        var iter = _vfxIds.GetEnumerator();
        while (iter.MoveNext())
        {
            VfxManager.Instance.Delete(iter.Current);
        }
        _vfxIds.Clear();
    }
}
