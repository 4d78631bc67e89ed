/*
 * Shows one march row of the alliance war dialog. Setup looks up the march by id and fills the
 * left side from the owner and the right side from the target with a portrait, an alliance-tagged
 * name and coordinates. It also stores the id and both coordinates in data. While enabled, the
 * slot runs OnSecond on the oscillator's per-second event, and each tick reloads the march to
 * redraw its countdown and progress bar; when the march is gone or is no longer an expedition, it
 * hides the bar and asks the alliance war manager to reload. The two location clicks move the map
 * to the stored coordinates, and Reset binds the panel references to fixed child paths.
 */
using UnityEngine;
using DB;

public class AllianceWar_MainDlg_March_Slot : AllianceWar_MainDlg_Slot
{
    /// <summary>
    /// Widget references bound by Reset and serialized with the component. Every method below
    /// writes through them, so they must be bound by Reset or in the inspector before Setup runs.
    /// </summary>
    [SerializeField]
    protected Panel panel;
    /// <summary>
    /// Per-row state kept between Setup and later ticks and clicks: the march id that OnSecond
    /// reads each second, and the two coordinates the click handlers jump to.
    /// </summary>
    protected Data data = new Data();

    #region Public API
    /// <summary>
    /// Does nothing when the march is not in the local database, so the row keeps what it showed
    /// before and data.marchId is unchanged. Calling OnSecond at the end draws the timer at once,
    /// instead of waiting up to a second for the first tick.
    /// </summary>
    public override void Setup(long marchId)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(marchId);
        if (marchData != null)
        {
            data.marchId = marchId;
            
            SetLeftItems(marchData, DBManager.inst.DB_User.Get(marchData.ownerUid), marchData.ownerLocation);
            SetRightItems(marchData, DBManager.inst.DB_User.Get(marchData.targetUid), marchData.targetLocation);
            OnSecond(NetServerTime.inst.ServerTimestamp);
        }
    }
    #endregion

    #region Implementation
    /// <summary>
    /// Fills the owner side. With no user data the icon and name are left untouched, but the
    /// coordinates are always written and stored for OnLeftLocationClick. A user named Rex in
    /// alliance ABC shows as "[ABC]Rex"; without alliance data the name is just "Rex".
    /// </summary>
    protected virtual void SetLeftItems(MarchData marchData, UserData userData, Coordinate location)
    {
        if (userData != null)
        {
            CustomIconLoader.Instance.requestCustomIcon(panel.leftIcon, userData.PortraitIconPath, userData.Icon);

            AllianceData alData = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (alData != null)
                panel.leftName.text = string.Format("[{0}]{1}", alData.allianceAcronym, userData.userName);
            else
                panel.leftName.text = userData.userName;
        }
        panel.leftLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.leftLocation = location;
    }

    /// <summary>
    /// Mirror of SetLeftItems for the target side; the stored coordinate feeds
    /// OnRightLocationClick.
    /// </summary>
    protected virtual void SetRightItems(MarchData marchData, UserData userData, Coordinate location)
    {
        if (userData != null)
        {
            CustomIconLoader.Instance.requestCustomIcon(panel.rightIcon, userData.PortraitIconPath, userData.Icon);

            AllianceData alData = DBManager.inst.DB_Alliance.Get(userData.allianceId);
            if (alData != null)
                panel.rightName.text = string.Format("[{0}]{1}", alData.allianceAcronym, userData.userName);
            else
                panel.rightName.text = userData.userName;
        }
        panel.rightLocation.text = string.Format("X:{0}, Y:{1}", location.X, location.Y);
        data.rightLocation = location;
    }

    /// <summary>
    /// Loads the tile prefab named by type from Prefab/Tiles/, instantiates it and places it under
    /// root. Returns null when the prefab cannot be loaded or is not a GameObject.
    /// </summary>
    protected GameObject RegenerateTargetGameObject(string type, Transform root)
    {
        GameObject performer_target_go = null;
        UnityEngine.Object prefab = AssetManager.Instance.HandyLoad("Prefab/Tiles/" + type, null);
        if (prefab != null)
            performer_target_go = Instantiate(prefab) as GameObject;
        if (performer_target_go != null)
        {
            performer_target_go.name = type;
            // GetComponentsInChildren includes the clone's own Transform, so the clone and all of
            // its descendants move to the SmallViewport layer.
            Transform[] children = performer_target_go.GetComponentsInChildren<Transform>();
            for (int i = 0; children != null && i < children.Length; i ++ )
            {
                children[i].gameObject.layer = LayerMask.NameToLayer("SmallViewport");
            }
            // Setting parent keeps the world transform, so the local position and scale are reset
            // afterwards to sit exactly at root.
            performer_target_go.transform.parent = root;
            performer_target_go.transform.localPosition = Vector3.zero;
            performer_target_go.transform.localScale = Vector3.one;
        }

        return performer_target_go;
    }
    #endregion

    #region Events
    /// <summary>
    /// Runs once a second while enabled and once from Setup. timeStamp is server time in the same
    /// units as the march's start and end times.
    /// </summary>
    public void OnSecond(int timeStamp)
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
        if (marchData != null && marchData.IsExpedition)
        {
            panel.marchProgress.gameObject.SetActive(true);
            panel.marchTime.text = string.Format("{0} {1}", Utils.XLAT("war_rally_marching"), Utils.FormatTime1(marchData.endTime - timeStamp));
            // Fraction of the trip done. With startTime 1000, a 200-second duration
            // (oneOverTimeDuration 0.005) and timeStamp 1050, the value is 50 × 0.005 = 0.25, and
            // the label shows 150 seconds left (endTime 1200 minus 1050).
            panel.marchProgress.value = (timeStamp - marchData.startTime) * marchData.timeDuration.oneOverTimeDuration;
        }
        else
        {
            panel.marchProgress.gameObject.SetActive(false);
            // The march has ended or left the database, so the list data is reloaded. This repeats
            // on every tick for as long as the row stays enabled in that state.
            PlayerData.inst.allianceWarManager.LoadDatas();
        }
    }
    /// <summary>
    /// Returns early when the march is no longer in the database, so a stale row does not move the
    /// map. Otherwise it jumps to the owner coordinates stored by SetLeftItems, kingdom included.
    /// </summary>
    public void OnLeftLocationClick()
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
        if (marchData == null)
            return;

        LPTile pos = new LPTile();
        pos.k = data.leftLocation.K;
        pos.x = data.leftLocation.X;
        pos.y = data.leftLocation.Y;

        LinkerHub.Instance.LHGotoTile(pos);
    }
    public void OnRightLocationClick()
    {
        MarchData marchData = DBManager.inst.DB_March.Get(data.marchId);
        if (marchData == null)
            return;

        LPTile pos = new LPTile();
        pos.k = data.rightLocation.K;
        pos.x = data.rightLocation.X;
        pos.y = data.rightLocation.Y;
        
        LinkerHub.Instance.LHGotoTile(pos);
    }
    /// <summary>
    /// Pairs with OnDisable so that hidden rows stop ticking. An enable without a matching disable
    /// would subscribe OnSecond twice.
    /// </summary>
    public void OnEnable()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    public void OnDisable()
    {
        // When the oscillator is no longer available, the handler is not removed through Instance.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor. It binds every panel
    /// field by child path and wires the click triggers of both location containers, clearing them
    /// first so that repeated resets do not add duplicate handlers. A missing child path throws on
    /// .gameObject.
    /// </summary>
    public void Reset()
    {
        GameObject go = transform.Find("LeftContainer/Portrait").gameObject;
        panel.leftIcon = go.GetComponent<UITexture>();
        panel.leftIcon.mainTexture = null;
        
        go = transform.Find("LeftContainer/Name").gameObject;
        panel.leftName = go.GetComponent<UILabel>();
        
        go = transform.Find("LeftContainer/LocationText").gameObject;
        panel.leftLocation = go.GetComponent<UILabel>();
        
        go = transform.Find("RightContainer/Portrait").gameObject;
        panel.rightIcon = go.GetComponent<UITexture>();
        panel.rightIcon.mainTexture = null;

        go = transform.Find("RightContainer/Name").gameObject;
        panel.rightName = go.GetComponent<UILabel>();
        
        go = transform.Find("RightContainer/LocationText").gameObject;
        panel.rightLocation = go.GetComponent<UILabel>();
        
        go = transform.Find("Background/MarchTimer").gameObject;
        panel.marchProgress = go.GetComponent<UISlider>();
        
        go = transform.Find("Background/MarchTimer/Exp").gameObject;
        panel.marchTime = go.GetComponent<UILabel>();
        
        go = transform.Find("LeftContainer").gameObject;
        UIEventTrigger eventTrigger = go.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Clear();
        eventTrigger.onClick.Add(new EventDelegate(OnLeftLocationClick));
        
        go = transform.Find("RightContainer").gameObject;
        eventTrigger = go.GetComponent<UIEventTrigger>();
        eventTrigger.onClick.Clear();
        eventTrigger.onClick.Add(new EventDelegate(OnRightLocationClick));
    }

    #endregion

    #region Inter class
    /// <summary>
    /// Runtime state that is not serialized, so each instance starts it fresh.
    /// </summary>
    protected class Data
    {
        public long marchId;
        public Coordinate leftLocation;
        public Coordinate rightLocation;
    }

    /// <summary>
    /// Serializable, so the references bound by Reset are saved with the component.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UITexture leftIcon;
        public UILabel leftName;
        public UILabel leftLocation;
        public UITexture rightIcon;
        public UILabel rightName;
        public UILabel rightLocation;
        public UISlider marchProgress;
        public UILabel marchTime;
    }
    #endregion
}
