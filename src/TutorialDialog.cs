/*
 * Presents a single tutorial step in one of two modes: an NPC text panel that fades out when
 * tapped, or a click prompt (an arrow plus a pulsing mask) pinned over a target transform.
 * Assigning Data, which Open does, starts the step. Mode 0 starts at once; other modes clear the
 * current target, so the once-a-second OnUpdate searches for Data.parent, and a few named steps
 * search for a map tile instead. BeginAnimations can move and zoom the city camera before Init
 * builds the visuals. A tap is replayed through a raycast with normal input restored, and when it
 * reaches a handler, CloseDialogAnim leads to Close, which records pipeline progress and raises
 * onFinished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Ixnelix;
using UI;


public class TutorialDialog : MonoBehaviour, ITutorial
{
    private const string path = "Prefab/UI/Dialogs/Tutorial/";

    private Vector3 cacheHeadPos = Vector3.zero;
    private Vector3 cacheBottomPos = Vector3.zero;

    /// <summary>
    /// Extra pixels added to both mask dimensions at the peak of the pulse; e.g. a 200x100 mask
    /// swings up to 230x130 with the default of 30.
    /// </summary>
    public  int scalesize = 30;
    /// <summary>
    /// Duration of one leg of the ping-pong pulse, from 0 to scalesize or back.
    /// </summary>
    public  float scaletime = 0.5f;

    public UIWidget clickTriger;
    public GameObject arrow;
    public UI2DSprite mask;
    /// <summary>
    /// Duration of the NPC panel's alpha fade from 1 to 0 in CloseDialogAnim.
    /// </summary>
    public float npcmovetime = 1.0f;

    public GameObject npcGroup;
    public GameObject clickGroup;

    public class Parameter
    {
        public TutorialData td;
    }

    /// <summary>
    /// Values come from casting Data.mode: 0 is NPC and 1 is CLICK; any other value matches neither
    /// branch in Init or CloseDialogAnim.
    /// </summary>
    public enum Mode
    {
        NPC,
        CLICK
    }

    private Mode curMode;
    private Transform _curTarget;
    /// <summary>
    /// Scene path of the object that receives a hint when a Tutorial_activity_center step's dialog
    /// is destroyed.
    /// </summary>
    private const string targetPath = "CityMap/MapRoot/buildings/activity";
    
    public Transform CurTarget
    {
        // Also caches the target's name. A null name means no target has been found yet: OnUpdate
        // only searches while it is null, and Update only tracks once it is set.
        set
        {
            _curTarget = value;
            _curTargetName = _curTarget == null ? null : _curTarget.name;
        }
        get
        {
            return _curTarget;
        }
    }

    private string _curTargetName;
    /// <summary>
    /// Counts consecutive seconds in which Data.parent was missing or hidden; it goes back to 0
    /// when the target is found.
    /// </summary>
    private int timer;
    void Awake()
    {
        // The handler fires each second and is removed in OnDestroy.
        Oscillator.Instance.secondEvent += OnUpdate;
        // Starting with a non-null target keeps OnUpdate idle until the Data setter clears the
        // target.
        CurTarget = transform;
    }

    void OnDestroy()
    {
        // When the oscillator is no longer available, both the unsubscribe and the hint below are
        // skipped.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnUpdate;
            // Step names have the form "<group>.<n>"; e.g. "Tutorial_activity_center.2" splits
            // into two parts and mounts the hint, while a name without exactly one dot does
            // nothing.
            string[] nameParts = Data.name.Split('.');
            if (nameParts.Length != 2)
                return;
            if(nameParts[0] =="Tutorial_activity_center")
            {
                // Add hint and tip count for this step
                ShowDragonSoulHint();
            }
        }
     
    }
     
    /// <summary>
    /// Builds the visuals for Data.mode. CLICK mode places the arrow and mask from Data, starts the
    /// pulse, overlays the click group on CurTarget, and sizes the click trigger and its collider.
    /// </summary>
    private void Init(float time)
    {
        curMode = (Mode)Data.mode;
        if (curMode == Mode.NPC)
        {
            npcGroup.SetActive(true);
            clickGroup.SetActive(false);
            npcGroup.GetComponentInChildren<INPCMode>().SeedData(Data.npcText);
            // Restores full alpha, since the fade-out of the previous NPC step leaves the reused
            // panel at 0.
            NPCGroupFadeout(1);
        }
        else if (curMode == Mode.CLICK)
        {
            npcGroup.SetActive(false);
            clickGroup.SetActive(true);
            arrow.transform.localPosition = Data.arrowPos;
            arrow.transform.localRotation = Data.arrowRot;
            arrow.transform.localScale = Data.arrowScale;
            mask.width = (int)Data.maskSize.x;
            mask.height = (int)Data.maskSize.y;
            // iTween calls ScaleAnimation with values sweeping from 0 to scalesize and back,
            // looping until iTween.Stop in Close.
            Hashtable args = iTween.Hash("from", 0, "to", scalesize, "time", scaletime, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.pingPong, "onupdate", "ScaleAnimation");
            iTween.ValueTo(this.gameObject, args);
            
            NGUIMath.OverlayPosition(clickGroup.transform, CurTarget);
            Vector3 pos = clickGroup.transform.localPosition;
            pos.z = -1;
            clickGroup.transform.localPosition = pos;

            clickTriger.transform.localPosition = Data.ctPos;
            clickTriger.width = (int)Data.ctSize.x;
            clickTriger.height = (int)Data.ctSize.y;
            // The collider must follow the new widget size, or taps would be detected over the old
            // area.
            clickTriger.ResizeCollider();
        }
    }

    void ShowDragonSoulHint()
    {
        var target = GameObject.Find(targetPath);
        if (target != null)
        {
            LinkerHub.Instance.MountHint(target.transform, 0, null);
            LinkerHub.Instance.StartTipCount();
        }
    }

    /// <summary>
    /// Searches only while no target is set. A path containing PublicHUD counts as shown only when
    /// the HUD itself is shown. When the object is found and shown, it becomes the target and the
    /// animations start. After 8 consecutive failed seconds, the step's pipeline is marked finished
    /// and the tutorial is terminated.
    /// </summary>
    void OnUpdate(int delta)
    {
        if(_curTargetName != null)
            return;
        var target = GameObject.Find(Data.parent);
        bool isShow = false;
        if (null != target)
        {
            if (Data.parent.Contains("PublicHUD"))
                isShow = UIManager.inst.publicHUD.IsShow;
            else
                isShow = target.activeInHierarchy;
        }
        if (isShow)
        {
            timer = 0;
            // A non-null target stops any further searches on later ticks.
            CurTarget = target.transform;
            BeginAnimations();
        }
        else
        {
            timer++;
            if ( timer > 7)
            {
                ForceSkipProcess();
                TutorialManager.Instance.Terminate();
            }
        }
    }
    void Update()
    {
        if (_curTargetName == null)
            return;
        // The target can move while the step is open, so the overlay position is recomputed every
        // frame.
        if (curMode == Mode.CLICK)
        {
            NGUIMath.OverlayPosition(clickGroup.transform, CurTarget);
            Vector3 pos = clickGroup.transform.localPosition;
            pos.z = -1;
            clickGroup.transform.localPosition = pos;
        }
    }

    private void ScaleAnimation(float value)
    {
        // Adds the pulse value to both base sizes taken from Data.maskSize.
        mask.width = (int)(Data.maskSize.x + value);
        mask.height = (int)(Data.maskSize.y + value);
    }

    /// <summary>
    /// Two named steps need a live map tile as their target. Each coroutine waits for PVP mode,
    /// moves the map to a nearby tile, waits for the tile's asset, then calls Init directly without
    /// going through BeginAnimations.
    /// </summary>
    private void UglyHardCode()
    {
        if ("Tutorial_kingdom.3" == Data.name)
        {
            StartCoroutine(BeginFindFarm());
        }
        if ("testb_Tutorial_monster.3" == Data.name)
        {
            StartCoroutine(BeginFindMonster());
        }
    }
    IEnumerator BeginFindFarm()
    {
        // Checked every frame, with no timeout, until the game enters PVP mode.
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
            yield return null;
        
        var cityLocation = PlayerData.inst.playerCityData.cityLocation;
        var tile = PVPMapData.MapData.GetSingleNearFarmOrSwamill(cityLocation);
        if(tile != null)
        {
            PVPSystem.Instance.Map.GotoLocation(tile.Location, false);
            // The tile's asset can appear some frames after the map moves, so the coroutine polls
            // until it exists.
            while(null == tile.TileView.TileAsset)
                yield return null;
            CurTarget = tile.TileView.TileAsset.transform;
            Init(0.0f);
        }
        else
        {
            // If no such tile lies near the city, the step's pipeline is marked finished and the
            // tutorial ends.
            Debug.LogError("can not find farm!!!");
            ForceSkipProcess();
            TutorialManager.Instance.Terminate();
        }
    }

    IEnumerator BeginFindMonster()
    {
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
            yield return null;

        var cityLocation = PlayerData.inst.playerCityData.cityLocation;
        var tile = PVPMapData.MapData.GetSingleNearMonster(cityLocation);
        if (tile != null)
        {
            PVPSystem.Instance.Map.GotoLocation(tile.Location, false);
            while (null == tile.TileView.TileAsset)
                yield return null;
            CurTarget = tile.TileView.TileAsset.transform;
            Init(0.0f);
        }
        else
        {
            Debug.LogError("can not find monster!!!");
            ForceSkipProcess();
            TutorialManager.Instance.Terminate();
        }
    }

    private void RemoveHardCodeDelegate()
    {
    }

    public void OnTrigerClicked()
    {
        // Replays the tap at the touch's screen position.
        SendRay(UICamera.currentTouch.pos);
    }

    /// <summary>
    /// Temporarily restores the game's own input masks so the raycast can hit what lies beneath the
    /// tutorial overlay. It then delivers OnClick by SendMessage and runs any UIEventTrigger
    /// onClick delegates. The step advances only if the hit object has an OnClick method or a
    /// trigger with onClick, or ForceSkip applies; a miss leaves the step open.
    /// </summary>
    void SendRay(Vector2 pos)
    {
      
        bool toNext = false;
        TutorialManager.Instance.ActiveTutorialLayer(false);

        if (UICamera.Raycast(pos))
        {
            UICamera.hoveredObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            var item = UICamera.hoveredObject.GetComponent<UIEventTrigger>();
            if (null != item && null != item.onClick)
            {
                EventDelegate.Execute(item.onClick);
            }
            
            // Reflection checks every MonoBehaviour on the hit object, public and non-public
            // instance methods alike, for a method named OnClick.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            bool hasOnClick = false;
            var behaviours = UICamera.hoveredObject.GetComponents<MonoBehaviour>();
            foreach (var behaviour in behaviours)
            {
                var type = behaviour.GetType();
                var methods = type.GetMethods(flags);
                foreach (var method in methods)
                {
                    if ("OnClick" == method.Name)
                    {
                        hasOnClick = true;
                    }
                }
            }


            // Because of short-circuiting, ForceSkip, which closes a dialog, runs only when
            // neither kind of handler was found.
            toNext = hasOnClick || (null != item && null != item.onClick) || ForceSkip();
        }
        // Input goes back to tutorial-only masks whether or not anything was hit.
        TutorialManager.Instance.ActiveTutorialLayer(true);
        if (toNext)
        {
            CloseDialogAnim();
        }
    }

    bool ForceSkip()
    {
        // For step Tutorial_kingdom.5, a tap on something without a handler still advances the
        // step, after the open dialog is closed.
        if ("Tutorial_kingdom.5" == Data.name)
        {
            UIManager.inst.CloseDlg(null);
            return true;
        }
        return false;
    }

    public void OnNPCGroupClicked()
    {
        // Tutorial_kingdom.2 cannot be dismissed until PVP mode is active and the PVP system
        // reports ready; taps before that are ignored.
        if ("Tutorial_kingdom.2" == Data.name)
        {
            if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode && PVPSystem.Instance.IsReady)
            {
                CloseDialogAnim();
            }
            else
            {
                return;
            }
        }
        else
        {
            CloseDialogAnim();
        }
    }

    public void OnClickGroupClicked()
    {
        // Uses the trigger's position rather than the touch point, so a tap on the click group
        // acts like a tap on the trigger.
        Vector3 screenPos = UIManager.inst.ui2DOverlayCamera.WorldToScreenPoint(clickTriger.transform.position);
        SendRay(screenPos);
    }

    /// <summary>
    /// NPC steps and steps flagged ignoreCamera are built at once. Other steps set the city
    /// camera's zoom smoothing and target zoom from Data, tween the camera to Data.cameraPos over
    /// smoothTime, and run Init when the tween arrives.
    /// </summary>
    public void BeginAnimations()
    {
        if (Data.ignoreCamera || Data.mode == 0)
        {
            Init(0);
        }
        else
        {
            var cityCamera = UIManager.inst.cityCamera;
            var uicamera = cityCamera.GetComponent<UICamera>();
            // Changes the shared city camera; TutorialManager restores the original zoom settings
            // in Terminate.
            cityCamera.zoomSmoothFactor = Data.smoothTime * 121 / 19 / 19; 
            cityCamera.TargetZoom = Data.cityCameraZoom;
            var move = TweenPosition.Begin(uicamera.gameObject, Data.smoothTime, Data.cameraPos);

            // Clearing first drops callbacks left by an earlier tween on the same camera object,
            // so Init runs once per move.
            move.onFinished.Clear();
            move.onFinished.Add(new EventDelegate(()=>
            {
                // Skips Init if this dialog was destroyed while the camera was moving.
                if (null != gameObject)
                {
                    Init(0);
                    move.onFinished.Clear();
                }
            }));
        }
    }

    /// <summary>
    /// Marks the first pipeline that contains this step's group as finished. For example,
    /// "Tutorial_kingdom.3" gives "Tutorial_kingdom", and the first pipeline with an entry
    /// containing that substring gets "finished" in a new record, which is saved; later matches are
    /// ignored.
    /// </summary>
    void ForceSkipProcess()
    {
        string[] nameParts = Data.name.Split('.');
        if (nameParts.Length != 2)
            return;
        foreach (var entry in NewTutorial.Instance.DataSource.pipeline)
        {
            for (int i = 0; i < entry.Value.Count; i++)
            {
                if (!entry.Value[i].Contains(nameParts[0]))
                    continue;
                string next = "finished";
                var newRd = NewTutorial.Instance.GetNewRecord();

                if (newRd.currentProcess.ContainsKey(entry.Key))
                {
                    newRd.currentProcess[entry.Key] = next;
                }
                else
                {
                    newRd.currentProcess.Add(entry.Key, next);
                }
                newRd.DebugLog();
                NewTutorial.Instance.SetTutorialProgress(newRd);
                return;
            }
        }
    }

    /// <summary>
    /// Advances every pipeline that lists this exact step name to the step after it, or to
    /// "finished" if it is the last. E.g. in [a.1, a.2, a.3], a.2 records a.3 and a.3 records
    /// "finished"; a name that is in no pipeline records nothing.
    /// </summary>
    private void NewRecordProgress()
    {
        foreach (var entry in NewTutorial.Instance.DataSource.pipeline)
        {
            if (entry.Value.Contains(Data.name))
            {
                int index = entry.Value.IndexOf(Data.name);
                
                string next = null;
                if (index == entry.Value.Count - 1)
                {
                    next = "finished";
                }
                else
                {
                    next = entry.Value[index + 1];
                }
                var newRd = NewTutorial.Instance.GetNewRecord();

                if (newRd.currentProcess.ContainsKey(entry.Key))
                {
                    newRd.currentProcess[entry.Key] = next;
                }
                else
                {
                    newRd.currentProcess.Add(entry.Key, next);
                }
                newRd.DebugLog();
                NewTutorial.Instance.SetTutorialProgress(newRd);
            }
        }
    }

    public void CloseDialogAnim()
    {
        // NPC steps turn off the panel's colliders so it cannot be tapped during the fade, fade
        // alpha from 1 to 0, and then close. CLICK steps close at once.
        if (curMode == Mode.NPC)
        {
            ShiftNpcGroupBoxCollider(false);

            UIRoot root = UIManager.inst.uiRoot;
            float heitht = root.manualHeight / 2;
            
            Hashtable args = iTween.Hash("from", 1, "to", 0, "time", npcmovetime, "easetype", "Linear",
                   "onupdate", "NPCGroupFadeout", "oncomplete", "OnFadeoutComplete");
            iTween.ValueTo(this.gameObject, args);
        }
        else if (curMode == Mode.CLICK)
        {
            Close();
        }
    }

    void ShiftNpcGroupBoxCollider(bool v)
    {
        BoxCollider[] colliders = npcGroup.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider boxCollider in colliders)
        {
            boxCollider.enabled = v;
        }
    }

    void ShiftClickGroupBoxCollider(bool v)
    {
        BoxCollider[] colliders = clickGroup.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider boxCollider in colliders)
        {
            boxCollider.enabled = v;
        }
    }

    void NPCGroupFadeout(float value)
    {
        var widgets = npcGroup.GetComponentsInChildren<UIWidget>();
        foreach (var widget in widgets)
        {
            widget.alpha = value;
        }
    }

    void OnFadeoutComplete()
    {
        // Colliders are re-enabled because the panel is reused by the next NPC step.
        ShiftNpcGroupBoxCollider(true);
        Close();
    }

    public void Open(TutorialDialog.Parameter orgParam)
    {
        // Assigning Data starts the step through its setter.
        Data = orgParam.td;
        
    }

    /// <summary>
    /// Hides both groups and stops the pulse tween, then saves progress before raising onFinished,
    /// which the manager uses to advance to the next step.
    /// </summary>
    public void Close()
    {
        npcGroup.SetActive(false);
        clickGroup.SetActive(false);
        
        iTween.Stop(this.gameObject);
        NewRecordProgress();
        if(null != onFinished)
            onFinished();
    }
    public System.Action onFinished { get; set; }
    public TutorialData Data
    {
        // Mode 0 starts at once. Other modes clear the target so the once-a-second search begins,
        // and the named map steps start their tile search.
        set
        {
            _data = value;
            if (Data.mode == 0)
                BeginAnimations();
            else
            {
                CurTarget = null;
                UglyHardCode();
            }
        }
        get
        {
            return _data;
        }
    }

    private TutorialData _data;

    public void ResetSelf()
    {
    }
}
