/*
 * Runs a queued sequence of tutorial steps through one TutorialDialog instance. Startup waits
 * while any dialog, popup or system blocker is open, unless the first step is
 * Tutorial_hero_summon.1, and retries on UI manager events. StartTutorial creates the dialog from
 * a prefab chosen by the A/B resolution, caches the city camera's zoom settings and every UI
 * camera's event mask, and limits input to the tutorial layer. Each finished step removes the head
 * of the queue and opens the next one. Terminate restores the cached settings, destroys the dialog
 * and disposes NewTutorial; Pause and Resume hide or show the dialog and swap the masks.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Key/value pair serialized into the analytics payload; BeginTutorial replaces the default key
    /// for two of the three entries.
    /// </summary>
    private class BITutorialStep
    {
        public string key = "tutorial_step";
        public string value;
    }

    /// <summary>
    /// The three slots are serialized by JsonFx into the "tutorial" event, and their field names
    /// become the JSON keys.
    /// </summary>
    private class BIFormat
    {
        public BITutorialStep d_c1 = null;
        public BITutorialStep d_c2 = null;
        public BITutorialStep d_c3 = null;
    }

    private static TutorialManager _instance;
    public static TutorialManager Instance
    {
        // Finds the scene's component on first access and throws ArgumentException if there is
        // none; DataQueue gets a new empty list at that same first lookup.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
                if (null == _instance)
                    throw new System.ArgumentException("TutorialManager hasn't been created yet.");
                _instance.DataQueue = new List<TutorialData>();
            }
            return _instance;
        }
    }

    private ABTestType resolution = ABTestType.Second;
    public ABTestType Resolution { set { resolution = value; } get { return resolution; } }
    private List<TutorialData> dataQueue;
    public List<TutorialData> DataQueue { get { return dataQueue; } set { dataQueue = value; } }
    public TutorialDialog TutorialDialogObj{get{return null != dialog ? dialog.GetComponent<TutorialDialog>() : null;}}
    private GameObject dialog;
    private bool isRunning;
    public bool IsRunning { get { return isRunning; } }
    public bool IsPause { get { return isPause; } }
    private bool isPause;

    private float _zoomFactorCache;
    private float _zoomSpeedCache;
    private UICamera ccamera;
    /// <summary>
    /// Each cached mask holds a camera's original event mask, captured in CacheOldCameraLayerMask.
    /// </summary>
    private LayerMask cacheCityCamera = 0;  //CityCamera
    private UICamera tcamera;
    private LayerMask cacheTileCamera = 0; //TileCamera
    private UICamera u2camera;
    private LayerMask cacheUI2DCamera = 0; //UI2DCamera
    private UICamera u2Overlaycamera;
    private LayerMask cacheUIOverlay2DCamera = 0;  //UI2DOverlayCamera

    public System.Action onTutotialFinished;
    
    public enum ABTestType
    {
        Basic,
        Second
    }

    public void Startup()
    {
        // Requires a non-empty DataQueue, because the head is read before any count check.
        if (DataQueue[0].name != "Tutorial_hero_summon.1")
        {
            var uiM = UI.UIManager.inst;
            if (uiM.dialogStackCount != 0 || uiM.popupStackCount != 0 || uiM.HasSystemBlocker)
            {
                // The same handler is attached to three events, and each event re-checks all three
                // conditions before starting.
                uiM.onPublicHudStateChange += OnPublicHudShow;
                uiM.onAllPopupClosed += OnPublicHudShow;
                uiM.onAllSystemBlockerClosed += OnPublicHudShow;
                return;
            }
        }
        StartTutorial();
    }

    void OnPublicHudShow(bool show)
    {
        var uiM = UI.UIManager.inst;
        if (uiM.dialogStackCount == 0 && uiM.popupStackCount == 0 && !uiM.HasSystemBlocker)
        {
            StartTutorial();
        }
    }

    private void StartTutorial()
    {
        // The isRunning guard makes further event callbacks harmless after the first start; the
        // handlers stay attached until Terminate.
        if (DataQueue.Count == 0 || isRunning)
            return;

        CreateDialogInstance();
        var dialogObj = dialog.GetComponent<TutorialDialog>();
        // NextStep runs every time the dialog's Close raises onFinished.
        dialogObj.onFinished += NextStep;

        isRunning = true;
        var cc = UIManager.inst.cityCamera;
        // Saved so Terminate can undo the zoom changes made by steps in BeginAnimations.
        _zoomFactorCache = cc.zoomSmoothFactor;
        _zoomSpeedCache = cc.zoomSpeed;
        // The masks must be cached before ActiveTutorialLayer(true) overwrites them.
        CacheOldCameraLayerMask();
        ActiveTutorialLayer(true);
        BeginTutorial();
    }

    private void CreateDialogInstance()
    {
        // Reuses an existing dialog. Otherwise it loads "Tutorial" for Basic or "TutorialB" for
        // any other resolution, parented to the overlay camera at unit scale.
        if (null == dialog)
        {
            Object prefab = null;
            if (Resolution == ABTestType.Basic)
            {
                prefab = AssetManager.Instance.HandyLoad("Prefab/UI/Dialogs/Tutorial/Tutorial", null);
            }
            else
            {
                prefab = AssetManager.Instance.HandyLoad("Prefab/UI/Dialogs/Tutorial/TutorialB", null);
            }
            dialog = Instantiate(prefab) as GameObject;
            dialog.transform.parent = UIManager.inst.ui2DOverlayCamera.transform;
            dialog.transform.localScale = Vector3.one;
        }
    }

    public void Terminate()
    {
        // Does nothing unless running. Otherwise it restores the zoom settings, detaches every
        // handler, destroys the dialog, restores the original masks, disposes NewTutorial, and
        // finally raises onTutotialFinished.
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
        isPause = false;
        var cc = UIManager.inst.cityCamera;
        cc.zoomSmoothFactor = _zoomFactorCache;
        cc.zoomSpeed = _zoomSpeedCache;
        var dialogObj = dialog.GetComponent<TutorialDialog>();
        dialogObj.onFinished -= NextStep;

        UIManager.inst.onPublicHudStateChange -= OnPublicHudShow;
        UIManager.inst.onAllPopupClosed -= OnPublicHudShow;
        UIManager.inst.onAllSystemBlockerClosed -= OnPublicHudShow;

        DestoryDialogInstance();
        ResetCameraLayer();
        NewTutorial.Instance.Dispose();
        if (null != onTutotialFinished)
        {
            onTutotialFinished();
        }
    }

    public void Pause()
    {
        // Acts only while running and not already paused; it hides the dialog and gives input back
        // to the game's masks.
        if (!isPause && isRunning)
        {
            dialog.SetActive(false);
            ActiveTutorialLayer(false);
            isPause = true;
        }
    }

    public void Resume()
    {
        if (isPause)
        {
            dialog.SetActive(true);
            ActiveTutorialLayer(true);
            isPause = false;
        }
    }

    void DestoryDialogInstance()
    {
        // Deactivating and unparenting take effect immediately, whereas Unity's Destroy completes
        // only later in the frame.
        dialog.gameObject.SetActive(false);
        dialog.transform.parent = null;
        Destroy(dialog);
        dialog = null;
    }

    private void BeginTutorial()
    {
        if (DataQueue.Count > 0)
        {
            // Analytics are sent only outside the editor.
            if (!Application.isEditor)
            {
                BITutorialStep bits_action = new BITutorialStep();
                bits_action.key = "action";
                bits_action.value = "step";
                
                BITutorialStep bits_name = new BITutorialStep();
                if (TutorialManager.Instance.Resolution == ABTestType.Basic)
                {
                    bits_name.value = DataQueue[0].npcindex + " " + DataQueue[0].name;
                }
                else
                {
                    bits_name.value = (DataQueue[0].npcindex + 100).ToString() + " " + DataQueue[0].name;
                }

                bits_name.value = DataQueue[0].npcindex + " " + DataQueue[0].name;
                
                BITutorialStep bit_opening = new BITutorialStep();
                bit_opening.key = "opening"; 
                // The third entry records the opening cinematic's resolution.
                bit_opening.value = OpeningCinematicManager.Instance.Resolution.ToString();

                BIFormat biEvent = new BIFormat();
                biEvent.d_c1 = bits_action;
                biEvent.d_c2 = bits_name;
                biEvent.d_c3 = bit_opening;
                string content = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(biEvent);
                Ixnelix.IxnelixBi.Instance.TraceEvent("tutorial", content);

                // Reaching Tutorial_military_tent.1 also sends a "Completed Tutorial" event
                // through TrackEvent.
                if ("Tutorial_military_tent.1" == DataQueue[0].name)
                {
                    TrackEvent.Instance.TraceEventToFB("Completed Tutorial");

                }


            }
            // Clears any hint before the dialog opens the next step.
            LinkerHub.Instance.DisposeHintAnyway();
            var dialogObj = dialog.GetComponent<TutorialDialog>();
            dialogObj.Open(new TutorialDialog.Parameter { td = DataQueue[0] });
        }
        else
        {
            // An empty queue ends the tutorial; this is how the last NextStep finishes it.
            Terminate();
        }
    }

    public void NextStep()
    {
        // Drops the step that just finished; the queue must not be empty here.
        DataQueue.RemoveAt(0);
        BeginTutorial();
    }

    private void CacheOldCameraLayerMask()
    {
        ccamera = UIManager.inst.cityCamera.GetComponent<UICamera>();
        cacheCityCamera = ccamera.eventReceiverMask;
        tcamera = UIManager.inst.tileCamera.GetComponent<UICamera>();
        cacheTileCamera = tcamera.eventReceiverMask;
        u2camera = UIManager.inst.ui2DCamera.GetComponent<UICamera>();
        cacheUI2DCamera = u2camera.eventReceiverMask;
        u2Overlaycamera = UIManager.inst.ui2DOverlayCamera.GetComponent<UICamera>();
        cacheUIOverlay2DCamera = u2Overlaycamera.eventReceiverMask;
    }

    /// <summary>
    /// true blocks input on the 2D UI, city and tile cameras and adds the tutorial layer's bit to
    /// the overlay camera's mask, e.g. layer 9 sets bit 512; the &amp;31 keeps the shift inside 32
    /// bits. false restores the cached masks, except that the tile camera also gets the tile and
    /// PVP UI layers.
    /// </summary>
    public void ActiveTutorialLayer(bool b)
    {
        if (b)
        {
            u2camera.eventReceiverMask = 0;
            ccamera.eventReceiverMask = 0;
            tcamera.eventReceiverMask = 0;
            u2Overlaycamera.eventReceiverMask |= 1 << (GameEngine.Instance.TutorialLayer & 31);
        }
        else
        {
            u2camera.eventReceiverMask = cacheUI2DCamera;
            ccamera.eventReceiverMask = cacheCityCamera;
            tcamera.eventReceiverMask = cacheTileCamera | (1 << GameEngine.Instance.TileLayer) | (1 << GameEngine.Instance.PVPUILayer);
            u2Overlaycamera.eventReceiverMask = cacheUIOverlay2DCamera;
        }
    }
    /// <summary>
    /// Unlike ActiveTutorialLayer(false), this restores the tile camera's mask exactly, without the
    /// extra layers.
    /// </summary>
    public void ResetCameraLayer()
    {
        u2camera.eventReceiverMask = cacheUI2DCamera;
        ccamera.eventReceiverMask = cacheCityCamera;
        tcamera.eventReceiverMask = cacheTileCamera;
        u2Overlaycamera.eventReceiverMask = cacheUIOverlay2DCamera;
    }

    /// <summary>
    /// The skip flag counts as finished. Otherwise the record for the current resolution's
    /// pipeline, "beginner" or "testb_beginner", must read "finished".
    /// </summary>
    public bool CheckTutorialIsFinish()
    {
        if (NewTutorial.skipTutorial)
            return true;
        string recordPoint = string.Empty;
        if (Instance.Resolution == ABTestType.Basic)
        {
            recordPoint = NewTutorial.Instance.GetRecordPoint("beginner");
        }
        else
        {
            recordPoint = NewTutorial.Instance.GetRecordPoint("testb_beginner");
        }

        return "finished" == recordPoint;
    }
}
