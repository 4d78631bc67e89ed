/*
 * Drives a model view through a five-step state machine, from a bare GameObject to a loaded,
 * visible model. Each SetState call walks the states one at a time between the current and the
 * target state, running the forward or backward hook keyed by the state being left, so OnCreate,
 * OnInitialize, OnLoad and OnShow build the view up and OnHide, OnUnload, OnFinalize and OnDestory
 * tear it down in reverse. Requests made during a transition, and the synchronous load callback,
 * are queued and run once the transition finishes. Visibility, animation, offset, layer and scale
 * set while an asset is still loading are stored and applied when the model arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
 *  Component for displaying sprites
 */

public class SpriteView :
    IVfxTarget
{
    // Restricted state transition
    //   Invalid <-> Created <-> Initialized <-> Loaded <-> Displayed
    public enum State
    {
        /// <summary>
        /// SetState steps through these values as ints and IsLoaded compares them with &gt;=, so
        /// they must stay in this order and contiguous from 0.
        /// </summary>
        Invalid = 0,  // Invalid state
        Created = 1,  // GameObject created
        Initialized = 2,  // SpriteViewData loaded
        Loaded = 3,  // Main asset loaded
        Displayed = 4,  // Model is displayed on the screen 
    };

    // Events

    public event Action<State, State> OnStateChange;

    /// <summary>
    /// Raised for each AnimationEvent the model's AnimationEventHandler reports, which happens only
    /// while a model with an Animator is loaded.
    /// </summary>
    public event Action<AnimationEvent> OnAnimationEvent;

    // Fields

    private State _state = State.Invalid;

    /// <summary>
    /// Desired visibility, kept even when nothing is loaded so SyncModelState can show the model
    /// once it arrives.
    /// </summary>
    private bool _isVisible = true;

    /// <summary>
    /// Set by Load (false) or LoadAsync (true) and read by OnInitialize to choose the loading path.
    /// </summary>
    private bool _isAsyncLoad = true;

    private GameObject _gameObject;

    /// <summary>
    /// Instance of the main asset, created in OnLoad and destroyed in OnUnload; null outside Loaded
    /// and Displayed.
    /// </summary>
    private GameObject _model;

    private Vector3 _modelOffset = Vector3.zero;

    private SpriteViewData _viewData;

    /// <summary>
    /// Caller's completion callback, invoked by LoadCallback with the result whether or not loading
    /// succeeded; Load clears it.
    /// </summary>
    private Action<bool, UnityEngine.Object> _callback;

    /// <summary>
    /// Holds the loaded asset only between LoadCallback and OnLoad, which clears it after
    /// instantiating.
    /// </summary>
    private UnityEngine.Object _mainAsset;

    /// <summary>
    /// Bumped by OnFinalize on every step back from Initialized; an async load compares it with the
    /// value it captured to detect that the view was unloaded or reloaded before the asset arrived.
    /// </summary>
    private int _loadVersion = 0;

    // State transition

    private bool _inStateTransition = false;

    /// <summary>
    /// Hooks keyed by the state being left: forward hooks run while moving to a higher state, back
    /// hooks while moving to a lower one; null entries mark the ends of the chain.
    /// </summary>
    private Dictionary<State, Action> _forwardAction = new Dictionary<State, Action>();

    private Dictionary<State, Action> _backAction = new Dictionary<State, Action>();

    /// <summary>
    /// Deferred work added by SafeCall and drained by TriggerDelayedAction at the end of each
    /// SetState.
    /// </summary>
    private Queue<Action> _actionQueue = new Queue<Action>();

    // Render components

    private Transform _transform;

    private Animator _animator;

    private AnimationEventHandler _animationEventHandler;

    /// <summary>
    /// The animation name and the trigger exclude each other: setting one clears the other, and
    /// SyncAnimationState replays whichever is set once a model loads.
    /// </summary>
    private string _currentAnimation = null;

    private float _animtionStartTime = -1;

    private string _animtionStateTrigger = null;

    private Collider _collider;

    private bool _colliderEnabled = false;

    /// <summary>
    /// Radius used when the sphere collider is created; ColliderSize can change it before any
    /// collider exists.
    /// </summary>
    private float _colliderSize = 1f;

    private Renderer _mainRenderer;

    private ParticleScaler _particelScaler;

    // VFX

    private HashSet<long> _vfxIds = new HashSet<long>();

	/// <summary>
	/// The hook tables are built before the first SetState, then Invalid to Created runs OnCreate
	/// and makes the root GameObject; no asset is loaded yet.
	/// </summary>
	public SpriteView()	{
		// Setup state transition action
		SetupActionMap();

		InitailzeStateMachine();

		// Create render object
		SetState(State.Created);	
	}

    public GameObject GameObject { get { return _gameObject; } }

    public GameObject Model { get { return _model; } }
    
    public SpriteViewData ViewData { get { return _viewData; } }
    
    /// <summary>
    /// True in Loaded and Displayed, relying on the enum order.
    /// </summary>
    public bool IsLoaded { get { return _state >= State.Loaded; } }
    
    public State CurrentState { get { return _state; } }

    // Load view synchronously
    public void Load(SpriteViewData data, bool autoShow = true)
    {
        // Unload first returns to Created, tearing down any previous model and bumping
        // _loadVersion so a pending async load is discarded.
        Unload();

        // Null data leaves the view empty in Created.
        if(data == null)
        {
            return;
        }

        _viewData = data;
        _isVisible = autoShow;
        _isAsyncLoad = false;
        _callback = null;

        // Moving to Initialized runs OnInitialize, which loads synchronously and queues
        // LoadCallback, so when the asset loads the model is built and, with autoShow, displayed
        // before SetState returns.
        SetState(State.Initialized);

        return;
    }

    // Load view asynchronously
    public void LoadAsync(SpriteViewData data, bool autoShow = true, Action<bool, UnityEngine.Object> callback = null)
    {
        Unload();

        // With null data the view stays in Created and the callback is never invoked.
        if(data == null)
        {
            return;
        }

        _viewData = data;
        _isVisible = autoShow;
        _isAsyncLoad = true;
        _callback = callback;
        
        // Reaching Initialized starts the async request; the state stays Initialized until
        // LoadCallback runs, and a failed load leaves it there.
        SetState(State.Initialized);

        return;
    }

    // Show model once it is loaded
    public void Show()
    {
        _isVisible = true;

        // Before loading this only records the wish; SyncModelState displays the model when
        // loading completes.
        if (IsLoaded)
        {
            SetState(State.Displayed);
        }
    }

    // Hide model but keep it loaded
    public void Hide()
    {
        _isVisible = false;

        // Drops to Loaded, which runs OnHide but keeps the model instance.
        if (IsLoaded)
        {
            SetState(State.Loaded);
        }
    }
    
    // Unload and release view resource
    public void Unload()
    {
        // From any higher state this runs the back hooks down to Created, e.g. from Displayed:
        // OnHide, OnUnload, OnFinalize; the root GameObject stays.
        SetState(State.Created);
        
        return;
    }

    // Dispose resource for later use.
    public void Dispose()
    {
        // Going all the way to Invalid also runs OnDestory, which destroys the root GameObject.
        SetState(State.Invalid);

        // Discards any actions still queued by the teardown transitions.
        FinalizeStateMachine();

        _callback = null;
        
        return;
    }

    // Resource is loaded
    private void LoadCallback(UnityEngine.Object asset, bool result)
    {
        // On failure the state stays Initialized and only the caller's callback learns of it.
        if (result)
        {
            _mainAsset = asset;
            
            // SetState(Loaded) runs OnLoad, which instantiates the model from _mainAsset.
            SetState(State.Loaded);

            // Layer, visibility, animation and particle scale are then applied to the new model.
            SyncModelState();
        }
        
        if (_callback != null)
        {
            _callback(result, asset);
        }
    }

    ////// Load/release resource /////

    protected virtual void OnCreate()
    {
        // create game object
        _gameObject = new GameObject("DragonView");

        // The transform setters do nothing while _transform is null, which is before OnCreate and
        // after OnDestory.
        _transform = _gameObject.transform;

        return;
    }

    protected virtual void OnInitialize()
    {
        // Per-load state is reset here, so an offset or animation must be set after Load or
        // LoadAsync is called to apply to the new model.
        _modelOffset = Vector3.zero;

        _currentAnimation = null;
        _animtionStateTrigger = null;
        _animtionStartTime = -1;

        // load resource
        if (_viewData != null
            && !string.IsNullOrEmpty(_viewData.mainAsset))
        {
            if (_isAsyncLoad == false)
            {
                // LoadCallback is queued rather than called because this runs inside a SetState
                // transition; it runs right after the state becomes Initialized.
                var asset = AssetManager.Instance.HandyLoad(_viewData.mainAsset);

                // synchronous loading
                SafeCall(()=> { 
                    LoadCallback(asset, asset != null); 
                });
            }
            else
            {
                // asynchornous loading
                var version = _loadVersion;
                // The version and path are captured so the callback can tell whether this request
                // is still current and release the right asset even if _viewData has changed.
                var assetPath = _viewData.mainAsset;
                AssetManager.Instance.LoadAsync(assetPath, (asset, result) => {
                    if (version != _loadVersion)
                    {
                        // The view was unloaded or reloaded meanwhile; release this asset only.
                        if (result)
                        {
                            AssetManager.Instance.UnLoadAsset(assetPath);
                        }
                        return;
                    }
                    LoadCallback(asset, result);
                });
            }
        }
        
        return;
    }
    
    protected virtual void OnLoad()
    {
        // extract model from main asset
        var mainAsset = _mainAsset as GameObject;

        // Only GameObject assets become models; any other asset leaves _model null and is still
        // unloaded below.
        if (mainAsset != null)
        {
            _model = (GameObject)GameObject.Instantiate(mainAsset);

            if (_model != null
                && _gameObject != null)
            {
                _animator = _model.GetComponentInChildren<Animator>();
                if (_animator != null)
                {
                    // The handler is added if missing and subscribed here; OnUnload unsubscribes
                    // and destroys it.
                    _animationEventHandler = _animator.gameObject.EnsureComponent<AnimationEventHandler>();
                    _animationEventHandler.OnAnimationEvent += AnimationEventCallback;
                }

                _mainRenderer = _model.GetComponentInChildren<SkinnedMeshRenderer>();

                // Parented under the root with identity rotation, unit scale and the stored
                // offset, so the view's own transform controls placement.
                _model.transform.parent = _gameObject.transform;
                _model.transform.localPosition = _modelOffset;
                _model.transform.localRotation = Quaternion.identity;
                _model.transform.localScale = Vector3.one;
                // ParticleScaler is set to scale particles only; SyncModelState and SetScale feed
                // it the root's world x scale.
                _particelScaler = _model.EnsureComponent<ParticleScaler>();
                _particelScaler.alsoScaleGameobject = false;
                _particelScaler.clearOldParticles = false;

                // The model stays inactive until OnShow activates it on reaching Displayed.
                _model.SetActive(false);
            }
        }        

        _mainAsset = null;

        if (_viewData != null)
        {
            // The source asset is released right after instantiation; this view keeps only the
            // instance in _model.
            AssetManager.Instance.UnLoadAsset(_viewData.mainAsset);
        }

        return;
    }
    
    protected virtual void OnShow()
    {
        if (_model != null)
        {
            _model.SetActive(true);
        }

        return;
    }
    
    protected virtual void OnHide()
    {
        if (_model)
        {
            _model.SetActive(false);
        }

        return;
    }
    
    protected virtual void OnUnload()
    {
        // Effects started through PlayVfx are deleted along with the model.
        ClearAllVfxs();
        
        if (_animationEventHandler != null)
        {
            _animationEventHandler.OnAnimationEvent -= AnimationEventCallback;
            // Unsubscribing before destroying stops further events from reaching this view.
            UnityEngine.GameObject.Destroy(_animationEventHandler);
            _animationEventHandler = null;
        }

        if (_particelScaler != null)
        {
            UnityEngine.GameObject.Destroy(_particelScaler);
            _particelScaler = null;
        }

        UnityEngine.GameObject.Destroy(_model);

        _animtionStateTrigger = null;
        _currentAnimation = null;
        _animtionStartTime = -1;
        _modelOffset = Vector3.zero;
        _mainRenderer = null;
        _animator = null;
        _model = null;

        return;
    }
    
    protected virtual void OnFinalize()
    {
        // Bumping the version invalidates any async load still pending, whose callback then
        // releases its asset instead of applying it.
        _loadVersion++;
        _viewData = null;

        return;
    }
    
    protected virtual void OnDestory()
    {
        // The collider is removed and the layer reset to 0 before the root GameObject is
        // destroyed.
        DestoryCollider();

        SetRendererLayer(0);

        _transform = null; 

        GameObject.Destroy(_gameObject);
        _gameObject = null;

        return;
    }

    // Resource is ready
    protected virtual void SyncModelState()
    {
        // Sync visibility
        if (_model != null)
        {
            // The model takes the root's layer, so a layer set before loading applies to it.
            _model.SetLayer(_gameObject.layer);
            if (_isVisible)
            {
                SetState(State.Displayed);
            }

            SyncAnimationState();

            if (_particelScaler != null)
            {
                // Particle scale follows the x component of the world scale, e.g. root scale 2
                // under a parent of scale 1.5 gives 3.
                _particelScaler.particleScale = _transform.lossyScale.x;
            }
        }
    }

    protected void SyncAnimationState()
    {
        if (_animator != null)
        {
            if (!string.IsNullOrEmpty(_currentAnimation))
            {
                // A stored animation wins over a stored trigger and fades in over a fixed 0.5
                // seconds, whatever duration was first passed to PlayAnimation.
                _animator.CrossFade(_currentAnimation, 0.5f);
            }
            else if (!string.IsNullOrEmpty(_animtionStateTrigger))
            {
                _animator.SetTrigger(_animtionStateTrigger);
            }
        }
    }
 
    public void SetModelOffset(float x, float y, float z)
    {
        // The offset is stored so OnLoad applies it to a model loaded later.
        _modelOffset.x = x;
        _modelOffset.y = y;
        _modelOffset.z = z;

        if (_model != null)
        {
            _model.transform.localPosition = _modelOffset;
        }
    }

    public void SetModelOffset(Vector3 offset)
    {
        SetModelOffset(offset.x, offset.y, offset.z);
    }

    ////// State transition /////

    private void SetupActionMap()
    {
        // E.g. SetState(Displayed) from Created runs OnInitialize, OnLoad and OnShow in that
        // order, and Displayed back to Created runs OnHide, OnUnload and OnFinalize.
        _forwardAction.Add(State.Invalid, OnCreate);
        _forwardAction.Add(State.Created, OnInitialize);
        _forwardAction.Add(State.Initialized, OnLoad);
        _forwardAction.Add(State.Loaded, OnShow);
        _forwardAction.Add(State.Displayed, null);

        _backAction.Add(State.Displayed, OnHide);
        _backAction.Add(State.Loaded, OnUnload);
        _backAction.Add(State.Initialized, OnFinalize);
        _backAction.Add(State.Created, OnDestory);
        _backAction.Add(State.Invalid, null);
    }
    
    private void InitailzeStateMachine()
    {
        _inStateTransition = false;
    }
    
    private void FinalizeStateMachine()
    {
        _actionQueue.Clear();
        _inStateTransition = false;
    }
    
    // Set state
    private void SetState(State state)
    {
        // Requests for the current state are ignored, so repeated Show or Unload calls do nothing.
        if (_state == state)
        {
            return;
        }
        
        // A request made while hooks are running is queued and replayed after the current
        // transition, when the queued call checks the state again.
        if(_inStateTransition)
        {
            // queue it
            SafeCall(()=> { 
                SetState(state); 
            });

            return;
        }
        
        _inStateTransition = true;

        Action action = null;
        Dictionary<State, Action> actionSet = null;
        int trend = 0;

        // trend is +1 or -1, and the loop below visits every state from the current one up to but
        // not including the target.
        if (state > _state)
        {
            actionSet = _forwardAction;
            trend = 1;
        }
        else if (state < _state)
        {
            actionSet = _backAction;
            trend = -1;
        }

        // trigger transition action
        for (int i = (int)_state; i != (int)state; i += trend)
        {
            // Each step runs the hook of the state being left; a hook that calls SetState only
            // queues its request.
            action = actionSet[(State)i];
            if (action != null)
            {
                action();
            }
        }
        
        var oldState = _state;
        _state = state;

        // Observers get one notification per call with the starting and final states, not one per
        // step.
        if (OnStateChange != null)
        {
            OnStateChange(oldState, _state);
        }
        
        // The flag drops before queued actions run so they can start their own transitions.
        _inStateTransition = false;
        
        TriggerDelayedAction();
    }
    
    // Add action into queue
    private void SafeCall(Action action)
    {
        _actionQueue.Enqueue(action);
    }
    
    // Invoke queued action
    private void TriggerDelayedAction()
    {
        Action action = null;
        
        // Loops until the queue is empty, so actions queued by earlier actions also run in this
        // pass.
        while (_actionQueue.Count > 0)
        {
            action = _actionQueue.Dequeue();
            if (action != null)
            {
                action();
            }
        }
        
        _actionQueue.Clear();
    }

    //////Public members/////

    ////// Transformation ////// 

    public void Mount(Transform node)
    {
        // Parents the root GameObject; null detaches it to the scene root, which Unmount relies
        // on.
        _gameObject.transform.parent = node;
    }

    public void Mount(Transform node, Vector3 position, Quaternion rotation, Vector3 scale)
    {
        Mount(node);

        // Position, rotation and scale are local to the new parent.
        SetPosition(position);
        SetRotation(rotation);
        SetScale(scale);
    }
    
    public void Unmount()
    {
        Mount(null);
    }
    
    public void SetPosition(Vector3 position)
    {
        // Transform setters do nothing without a root GameObject, as after Dispose.
        if(_transform == null)
        {
            return;
        }
        
        _transform.localPosition = position;
    }
    
    public void SetRotation(Vector3 rotation)
    {
        if(_transform == null)
        {
            return;
        }
        
        _transform.localRotation = Quaternion.Euler(rotation);
    }
    
    public void SetRotation(Quaternion rotation)
    {
        if(_transform == null)
        {
            return;
        }
        
        _transform.localRotation = rotation;
    }
    
    public void SetScale(Vector3 scale)
    {
        if(_transform == null)
        {
            return;
        }
        
        _transform.localScale = scale;

        // The particle scaler exists only while a model is loaded, and then follows scale changes
        // at once.
        if (_particelScaler != null)
        {
            _particelScaler.particleScale = _transform.lossyScale.x;
        }
    }
    
    public virtual void FaceTo(Transform target)
    {
        _transform.LookAt(target);
    }    

    ////// Animation ////// 

    public Animator animator { get { return _animator; } }
    
    public void PlayAnimation(string name, float duration = 0.5f)
    {
        // Name and time are stored first so SyncAnimationState replays the animation when no
        // Animator exists yet; the trigger is cleared so it will not replay.
        _currentAnimation = name;
        _animtionStateTrigger = null;
        _animtionStartTime = Time.time;

        if (_animator == null)
        {
            return;
        }
        
        _animator.CrossFade(name, duration);
    }

    public void SetAnimationStateTrigger(string triggerName)
    {
        // Stored for replay as well, clearing any stored animation name so the trigger is what
        // SyncAnimationState fires.
        _animtionStateTrigger = triggerName;
        _currentAnimation = null;

        if (_animator == null)
        {
            return;
        }

        _animator.SetTrigger(triggerName);
    }

    private void AnimationEventCallback(AnimationEvent e)
    {
        if (this.OnAnimationEvent != null)
        {
            OnAnimationEvent(e);            
        }
    }

    ////// Renderable /////

    public bool ColliderEnabled
    {
        get
        {
            return _colliderEnabled;
        }
        set
        {
            // Enabling creates the sphere collider on first use; disabling only turns it off, and
            // DestoryCollider later removes it.
            if(_colliderEnabled != value)
            {
                if(value == true && _collider == null)
                {
                    CreateCollider();
                }
                
                if(_collider != null)
                {
                    _collider.enabled = value;
                }
                
                _colliderEnabled = value;
            }
        }
    }

    public float ColliderSize
    {
        get { return _colliderSize; }

        set {
            _colliderSize = value;

            // Only a SphereCollider gets the new radius; the value is kept for CreateCollider
            // either way.
            var sphereCollider = _collider as SphereCollider;

            if (sphereCollider != null)
            {
                sphereCollider.radius = value;
            }
        }
    }
    
    protected virtual void CreateCollider()
    {
        // The collider sits on the root GameObject rather than the model, so it survives model
        // reloads until OnDestory.
        var sphereCollider = _gameObject.EnsureComponent<SphereCollider>();
        sphereCollider.radius = _colliderSize;
        _collider = sphereCollider;
    }
    
    protected virtual void DestoryCollider()
    {
        if(_collider != null)
        {
            GameObject.Destroy(_collider);            
            _collider = null;
        }

        _colliderEnabled = false;
    }

    public Renderer MainRenderer { get { return _mainRenderer; } }

    public void SetRendererLayer(string layerName)
    {
        SetRendererLayer(LayerMask.NameToLayer(layerName));
    }

    public void SetRendererLayer(int layerId)
    {
        // LayerMask.NameToLayer returns -1 for unknown names, which is ignored here.
        if (layerId < 0)
        {
            return;
        }

        // Both root and model get the layer; a model loaded later picks it up in SyncModelState.
        _gameObject.layer = layerId;

        if (_model != null)
        {
            _model.SetLayer(layerId);
        }
    }

    public Transform transform { get { return _transform; } }
    
    public Transform GetDummyPoint(string key)
    {
        // Falls back to the root transform when no child named key is found.
        var dummy = _gameObject.FindChild(key);
        if (dummy != null)
        {
            return dummy.transform;
        }

        return _transform;
    }

    ////// VFX /////

    public long PlayVfx(string asset)
    {
        // An empty asset name yields -1 without creating anything.
        if(string.IsNullOrEmpty(asset))
        {
            return -1;
        }
        
        // The view passes itself as the effect target, and the returned id is tracked so
        // ClearAllVfxs can delete it on unload.
        var vfxId = VfxManager.Instance.CreateAndPlay(asset, this);
        
        AddVfxRef(vfxId);

        return vfxId;
    }    

    public bool StopVfx(long vfxId)
    {
        // Only ids this view tracks are deleted, so StopVfx returns false for unknown or already
        // stopped ids.
        if(RemoveVfxRef(vfxId))
        {
            VfxManager.Instance.Delete(vfxId);
            
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// These let other code add ids to or remove them from this view's cleanup set; a duplicate add
    /// or an unknown remove returns false.
    /// </summary>
    public bool AddVfxRef(long vfxId)
    {
        return _vfxIds.Add(vfxId);
    }
    
    public bool RemoveVfxRef(long vfxId)
    {
        return _vfxIds.Remove(vfxId);
    }
    
    public void ClearAllVfxs()
    {
        // Deletes every tracked effect, then clears the set after the loop so it is not modified
        // during enumeration.
        foreach(var vfxId in _vfxIds)
        {
            VfxManager.Instance.Delete(vfxId);
        }
        
        _vfxIds.Clear();
    }
}
