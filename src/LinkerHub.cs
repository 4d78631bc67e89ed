/*
 * Turns JSON link descriptors into in-game navigation. Distribute reads a LinkerPara, matches its
 * classname against the SLP constants and passes the inner content JSON to a typed handler. Most
 * handlers close the open dialog and start a coroutine. That coroutine switches to city mode,
 * waits for CitadelSystem to initialize and for the frame to end, then finds a plot, building,
 * block or HUD object and attaches the shared hint to it with MountHint. Mounting pushes camera
 * arguments that a city-camera drag pops again. Init must run first to hook these events, and
 * Dispose unhooks them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Pathfinding.Serialization.JsonFx;
using System;
using UI;
using DB;
using I2.Loc;

public class LinkerHub : MonoBehaviour
{
    /// <summary>
    /// Times the gap since the last hint change. OnSecond mounts the tips hint once it passes 5000
    /// ms, and the Mounted setter resets and stops it while a hint is shown.
    /// </summary>
    private Stopwatch sw = new Stopwatch();
    /// <summary>
    /// Scene-hierarchy path given to GameObject.Find; it resolves only while the public HUD clone
    /// with its city part exists.
    /// </summary>
    private const string targetPath = "UIManager/UI Root/UI2DCamera/PublicHUD(Clone)/PART_CITY/TipsBtn";

    /// <summary>
    /// Values of LinkerPara.classname that Distribute dispatches on; any other value is ignored.
    /// </summary>
    public const string SLPDIALOG = "LPDialog";
    public const string SLPUPGRADE = "LPUpgrade";
    public const string SLPBUILD = "LPBuild";
    public const string SLPTROOP = "LPTroop";
    public const string SLPTILE = "LPTile";
    public const string SLPFOCUSPLOT = "LPFocusPlot";
    public const string SLPFOCUSBUILDING = "LPFocusBuilding";//舊類型 Index
    public const string SLPFOCUSCONSTANTBUILDING = "LPFocusConstantBuilding";//新(常設建築) index
    public const string SLPFOCUSSPECIFICBUILDING = "LPFocusSpecificBuilding";//新(指定單個) ID
    public const string SLPFOCUSBUTTON = "LPFocusButton";
    public const string SLPFOCUSBLOCK = "LPFocusBlock";
    public const string SLPFOCUSGENERIC = "LPFocusGeneric";

    /// <summary>
    /// Values of LPFocusButton.buttonName matched in LHFocusButton. The match is case-sensitive, so
    /// the hero entry must arrive lowercase.
    /// </summary>
    public const string BtnQuest = "Quest";
    public const string BtnAlliance = "Alliance";
    public const string BtnKingdom = "Kingdom";
    public const string BtnHero = "hero";

    private static LinkerHub _instance = null;
    /// <summary>
    /// The single hint instance, created lazily by MountHint and moved between targets rather than
    /// recreated; Dispose destroys it.
    /// </summary>
    private GameObject hint = null;
    private bool mounted = false;

    private const string hintRes = "Prefab/City/Hint";

    private bool needGuide;
    public bool NeedGuide
    {
        get
        {
            return needGuide;
        }
        set
        {
            needGuide = value;
        }
    }
    /// <summary>
    /// Falls back to a scene search when Start has not run yet or Dispose cleared the cache. Throws
    /// ArgumentException if no LinkerHub exists in the scene.
    /// </summary>
    public static LinkerHub Instance
	{
		get
		{
            if (_instance == null)
            {
                _instance = FindObjectOfType<LinkerHub>();
                
                if (null == _instance)
                {
                    throw new System.ArgumentException("LinkerHub hasn't been created yet.");
                }
            }

			return _instance;
		}
	}

	void Start()
	{
        _instance = this;
    }

    /// <summary>
    /// Must be called before links are used: it hooks camera drags and the once-per-second tick,
    /// and starts the tips stopwatch from zero.
    /// </summary>
    public void Init()
    {
        UIManager.inst.cityCamera.onDragStart += cityCamera_onDragStart;
        Oscillator.Instance.secondEvent += OnSecond;
        sw.Reset();
        sw.Start();
    }

    /// <summary>
    /// Restarts the five-second countdown without touching Mounted. FocusPlot calls it right after
    /// mounting, so the running stopwatch lets OnSecond move the hint to the tips button five
    /// seconds later.
    /// </summary>
    public void StartTipCount() {
        sw.Reset();
        sw.Start();
    }


    /// <summary>
    /// Oscillator is unsubscribed only while it is still available. Clearing the cached instance
    /// makes a later Instance access search the scene again, and the hint is unparented before it
    /// is destroyed.
    /// </summary>
    public void Dispose()
    {
        UIManager.inst.cityCamera.onDragStart -= cityCamera_onDragStart;

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
        
        _instance = null;

        if (null == hint)
        {
            return;
        }
        
        hint.transform.parent = null;
        GameObject.Destroy(hint);
        hint = null;
    }

    /// <summary>
    /// Undoes one PushArg from MountHint each time a city-camera drag starts.
    /// </summary>
    void cityCamera_onDragStart()
    {
        var cameraControl = UIManager.inst.cityCamera;
        cameraControl.PopArg();
    }

    /// <summary>
    /// Runs once per second. When more than 5000 ms have passed, the stopwatch restarts before the
    /// gating checks, so a skipped check (tutorial running or stronghold above level 5) waits
    /// another full five seconds. Example: with a level-3 stronghold and no tutorial, the tips
    /// button gets the hint 5 s after the last reset. Mounting then stops the stopwatch until
    /// Mounted turns false.
    /// </summary>
    void OnSecond(int obj)
    {
        if (sw.ElapsedMilliseconds > 5000 && null != sw)
        {
            sw.Reset();
            sw.Start();
            if (TutorialManager.Instance.IsRunning || CityManager.inst.mStronghold.mLevel > 5) {
                return;
            }
            // Find returns null while the HUD path is absent, and then no hint is mounted.
            var target = GameObject.Find(targetPath);
            if (null != target)
            {
                MountHint(target.transform);
            }        
        }
    }

    /// <summary>
    /// The content field is itself a JSON string for the chosen handler's parameter type. Null
    /// input, a deserialization that yields null and an unknown classname all do nothing.
    /// </summary>
    public void Distribute(string json)
    {
        if(null == json){
            return;
        }

        LinkerPara lp = JsonReader.Deserialize<LinkerPara>(json);
        if (null == lp) {
            return;
        }

        switch (lp.classname) {
            case SLPDIALOG:
                LHGotoDialog(lp.content);
                break;
            case SLPBUILD:
                LHGotoBuild(lp.content);
                break;
            case SLPTROOP:
                LHGotoTroop(lp.content);
                break;
            case SLPTILE:
                LHGotoTile(lp.content);
                break;
            case SLPFOCUSPLOT:
                LHFocusPlot(lp.content);
                break;
			case SLPFOCUSBUILDING:
                LHFocusBuilding(lp.content);
                break;
			case SLPFOCUSCONSTANTBUILDING:
                LHFocusConstantBuilding(lp.content);
                break;
            case SLPFOCUSSPECIFICBUILDING:
                LHFocusSpecificBuilding(lp.content);
                break;
			case SLPFOCUSBUTTON:
                LHFocusButton(lp.content);
                break;
			case SLPUPGRADE:
                LHGotoUpgrade(lp.content);
                break;
			case SLPFOCUSBLOCK:
                LHGotoBlock(lp.content);
                break;
            case SLPFOCUSGENERIC:
                LHFocusGeneric(lp.content);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Closes the dialog at once and leaves the scene switch and the lookup to the coroutine
    /// overload.
    /// </summary>
    void LHGotoBlock(string content)
    {
        LPFocusBlock lp = JsonReader.Deserialize<LPFocusBlock>(content);
        UIManager.inst.CloseDlg();
        StartCoroutine(LHGotoBlock(lp));
    }

    /// <summary>
    /// Uses the wait sequence shared by the focus coroutines. It requests city mode and polls each
    /// frame until it is active, then polls until CitadelSystem is initialized, then waits for the
    /// frame to end before querying scene objects. An unknown block id leaves no hint.
    /// </summary>
    public IEnumerator LHGotoBlock(LPFocusBlock lpuobj)
    {
        ChangeToCityScene();
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        int id = lpuobj.blockid;
        RuralBlock go = CitadelSystem.inst.CMP.GetRuralBlock(id);
        if (null != go)
        {
            MountHint(go.transform);           
        }
    }

    /// <summary>
    /// If dParaClassName names no type, the dialog opens without a parameter. Otherwise dPara is
    /// deserialized into that runtime type, and the dialog opens only if CheckBuildingExist passes;
    /// on failure that check has already redirected to a build plot. A parameter that is not a
    /// DialogParameter reaches OpenTarDialog as null.
    /// </summary>
    public void LHGotoDialog(LPDialog lpdobj)
    {
        UIManager.inst.CloseDlg();

        var type = Utils.GetType(lpdobj.dParaClassName);
        if (null == type)
        {
            StartCoroutine(OpenTarDialog(lpdobj.dType));
        }
        else
        {
            object para = JsonReader.Deserialize(lpdobj.dPara, type);
            bool pass = CheckBuildingExist(lpdobj.dType, para);
            if (pass)
            {
                StartCoroutine(OpenTarDialog(lpdobj.dType, para as UI.Dialog.DialogParameter));
            }
        }
    }

    /// <summary>
    /// Returns false when a research dialog has no university, or a troop dialog has no building
    /// that trains its unit; in both cases it first starts build navigation in zone 2 for the
    /// missing building. Any other dialog name, and a troop parameter without a UnitID, returns
    /// true.
    /// </summary>
    bool CheckBuildingExist(string p, object paraObj)
    {
        bool res = true;
        BuildingController bc = null;
        switch (p)
        {
            case "Research/ResearchTreeDlg":
            case "Research/ResearchDetailDlg":
                bc = CitadelSystem.inst.GetUniversity();
                if (null != bc)
                {
                    res = true;
                }
                else
                {
                    LPBuild lpbobj = new LPBuild();
                    lpbobj.zone = 2;
                    lpbobj.buildingType = "university";
                    LHGotoBuild(lpbobj);
                    res = false;
                }
                break;
            case "Barracks/TrainTroopDlg":
                TrainTroopDlg.Parameter ttLp = paraObj as TrainTroopDlg.Parameter;
                var unitId = ttLp.UnitID;
                if (null == unitId)
                {
                    return true;
                }
                bc = CitadelSystem.inst.GetTrainBuildingbyUnitID(unitId);
                if(null != bc)
                {
                    res = true;
                }
                else
                {
                    // The building type is derived from the unit, so the build hint names the
                    // building that trains it.
                    string buildingType = CitadelSystem.inst.GetBuildingTypebyUnitID(unitId);
                    LPBuild lpbobj = new LPBuild();
                    lpbobj.zone = 2;
                    lpbobj.buildingType = buildingType;
                    LHGotoBuild(lpbobj);
                    res = false;
                }
                break;
        }
        return res;
    }
     
    /// <summary>
    /// The zone and the building type in lpbobj are forwarded to FocusPlot for the idle-plot lookup.
    /// </summary>
    public void LHGotoBuild(LPBuild lpbobj)
    {
        UIManager.inst.CloseDlg();
        LPFocusPlot lpfpobj = new LPFocusPlot();
        lpfpobj.Zone = lpbobj.zone;
        lpfpobj.buildingType = lpbobj.buildingType;
        // Going through FocusPlot means a zone with no idle plot shows a popup instead of doing
        // nothing.
        StartCoroutine(FocusPlot(lpfpobj));
    }

    /// <summary>
    /// Switches to the kingdom map of the march's world before opening its army circle. An unknown
    /// marchId is ignored.
    /// </summary>
    public void LHGotoTroop(LPTroop lptobj)
    {
        // Returns before any mode change when the march is not in DB_March.
        var data = DBManager.inst.DB_March.Get(lptobj.marchId);
        if (null == data)
        {
            return;
        }
        // Pit worlds need PitMode and all others PVPMode. The kingdom-map button is pressed only
        // when the current mode differs, so an already open map of the right kind is kept.
        if(MapUtils.IsPitWorld(data.worldId)){
            if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PitMode)
            {
                UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
            }
        }else if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
        }

        UIManager.inst.OpenKingdomArmyCircle(lptobj.marchId);

        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// Refuses a kingdom the player cannot travel to and shows a localized toast. Otherwise it only
    /// ensures the right map mode and stores the target and circle flag in PVPMap's static fields;
    /// this method does not move the camera itself.
    /// </summary>
    public void LHGotoTile(LPTile lptobj)
    {
        if (!MapUtils.CanGotoTarget(lptobj.k))
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
            return;
        }

        if (MapUtils.IsPitWorld(lptobj.k)) {
            if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PitMode)
            {
                UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
            }
        }else if(GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
        {
            UIManager.inst.publicHUD.OnKingdomMapBtnPressed();
        }

        PVPMap.PendingGotoRequest = new Coordinate(lptobj.k, lptobj.x, lptobj.y);
        PVPMap.ShowCircle = lptobj.circle;
        PVPMap.CircleLocation = PVPMap.PendingGotoRequest;
        UIManager.inst.CloseDlg();
    }

    /// <summary>
    /// The private string overloads are Distribute's entry points. Each deserializes its content
    /// JSON into the matching LP type and calls the public typed overload.
    /// </summary>
    void LHGotoDialog(string lpdjson)
    {
        LPDialog lpdobj = JsonReader.Deserialize<LPDialog>(lpdjson);
        LHGotoDialog(lpdobj);
    }

    void LHGotoBuild(string lpbjson)
    {
        LPBuild lpbobj = JsonReader.Deserialize<LPBuild>(lpbjson);
        LHGotoBuild(lpbobj);
    }

    void LHGotoTroop(string lptjson)
    {
        LPTroop lptobj = JsonReader.Deserialize<LPTroop>(lptjson);
        LHGotoTroop(lptobj);
    }

    void LHGotoTile(string lptjson)
    {
        LPTile lptobj = JsonReader.Deserialize<LPTile>(lptjson);
        LHGotoTile(lptobj);
    }
    void LHFocusBuilding(string p)
    {
        LPFocusBuilding lpfbobj = JsonReader.Deserialize<LPFocusBuilding>(p);
        LHFocusBuilding(lpfbobj);
    }

    public void LHFocusBuilding(LPFocusBuilding lpfbobj)
    {
        UIManager.inst.CloseDlg();
        StartCoroutine(FocusBuilding(lpfbobj));
    }
    void LHFocusConstantBuilding(string p)
    {
		LPFocusConstantBuilding lpfbobj = JsonReader.Deserialize<LPFocusConstantBuilding>(p);
        LHFocusConstantBuilding(lpfbobj);
    }

    /// <summary>
    /// Unlike most handlers, this one and LHFocusSpecificBuilding leave the current dialog open.
    /// </summary>
    public void LHFocusConstantBuilding(LPFocusConstantBuilding lpfbobj)
    {
        StartCoroutine(FocusConstantBuilding(lpfbobj));
    }

    void LHFocusSpecificBuilding(string p)
    {
		LPFocusSpecificBuilding lpfbobj = JsonReader.Deserialize<LPFocusSpecificBuilding>(p);
        LHFocusSpecificBuilding(lpfbobj);
    }

    public void LHFocusSpecificBuilding(LPFocusSpecificBuilding lpfbobj)
    {
        StartCoroutine(FocusSpecificBuilding(lpfbobj));
    }

    void LHFocusPlot(string p)
    {
        LPFocusPlot lpfpobj = JsonReader.Deserialize<LPFocusPlot>(p);
        LHFocusPlot(lpfpobj);
    }

    public void LHFocusPlot(LPFocusPlot lpfpobj)
    {
        UIManager.inst.CloseDlg();
        StartCoroutine(FocusPlot(lpfpobj));
    }

    void LHFocusButton(string p)
    {
        LPFocusButton lpfbobj = JsonReader.Deserialize<LPFocusButton>(p);
        LHFocusButton(lpfbobj);
    }

    /// <summary>
    /// Closes the dialog even when buttonName matches none of the four cases. The hero button uses
    /// hint mode 2. For the kingdom button, if the PVP map is already showing, the map also moves
    /// to the player's city.
    /// </summary>
    public void LHFocusButton(LPFocusButton lpfbobj)
    {
        UIManager.inst.CloseDlg();

        switch (lpfbobj.buttonName)
        {
            case LinkerHub.BtnQuest:
                GameObject go1 = UIManager.inst.publicHUD.mQuestBtn;
                MountHint(go1.transform);
                break;
            case LinkerHub.BtnAlliance:
                go1 = UIManager.inst.publicHUD.mAllianceBtn;
                MountHint(go1.transform);
                break;
            case LinkerHub.BtnKingdom:
                go1 = UIManager.inst.publicHUD.mKingdomBtn;
                MountHint(go1.transform);
                if (GameEngine.Instance.CurrentGameMode == GameEngine.GameMode.PVPMode)
                {
                    PVPSystem.Instance.Map.GotoLocation(PlayerData.inst.CityData.Location);
                }
                break;
            case LinkerHub.BtnHero:
                go1 = UIManager.inst.publicHUD.heroMiniDlg.gameObject;
                MountHint(go1.transform, 2);
                break;
            default:
                break;
        }
    }

    void LHGotoUpgrade(string lpujson)
    {
		LPUpgrade lpuobj = JsonReader.Deserialize<LPUpgrade>(lpujson);
        LHGotoUpgrade(lpuobj);
    }

    public void LHGotoUpgrade(LPUpgrade lpuobj)
    {
        UIManager.inst.CloseDlg();
        StartCoroutine(FocusTarLvlBuilding(lpuobj));
    }

    void LHFocusGeneric(string p)
    {
        LPFocusGeneric lpfbobj = JsonReader.Deserialize<LPFocusGeneric>(p);
        LHFocusGeneric(lpfbobj);
    }

    /// <summary>
    /// Find takes a name or hierarchy path. If nothing matches, MountHint gets null and returns, so
    /// the only effect is the closed dialog.
    /// </summary>
    public void LHFocusGeneric(LPFocusGeneric lpfbobj)
    {
        UIManager.inst.CloseDlg();
        GameObject go = GameObject.Find(lpfbobj.targetName);
        MountHint(null != go ? go.transform : null);
    }


    /// <summary>
    /// Waits only for city mode, not for CitadelSystem initialization. With no building of the type
    /// (level -1), it goes to a build plot in zone 1 for a rural building and zone 2 otherwise.
    /// Else it makes the highest-level building the selected one and opens BuildingConstruction
    /// with the target level.
    /// </summary>
    IEnumerator OpenUpgradeDialog(LPUpgrade lpuobj)
    {
        ChangeToCityScene();
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        int highestlvl = CityManager.inst.GetHighestBuildingLevelFor(lpuobj.buildingType);

        if (highestlvl == -1)
        {
            BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, 1);
            LPBuild lpbobj = new LPBuild();
            lpbobj.zone = "rural" == bi1.City_Zone ? 1 : 2;
            LHGotoBuild(lpbobj);
            yield break;
        }

        BuildingInfo bi = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, highestlvl);

        BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingInfo(bi);
        if (null != bc)
        {
            BuildingController.UnselectBuilding();
            BuildingController.mSelectedBuilding = bc.gameObject;
            BuildingController.mSelectedBuildingItem = bc.mBuildingItem;
            BuildingController.mSelectedBuildingController = bc;

            StartCoroutine(OpenTarDialog("BuildingConstruction", new BuildingConstruction.Parameter() { buildingid = lpuobj.buildingType, tarLevel = lpuobj.TarLvl}));
        }
    }

    /// <summary>
    /// Takes any idle plot in the zone, without filtering by building type, and attaches the hint
    /// with the type as its parameter; with no idle plot nothing happens.
    /// </summary>
    IEnumerator OpenBuildDialog(LPBuild lpbobj)
    {
        ChangeToCityScene();
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();
        
        int tarZone = lpbobj.zone;
        CityPlotController cpc = CityPlotController.GetIdlePlot(tarZone, null);
        if(null != cpc)
        {
            string buildingType = lpbobj.buildingType;
            MountHint(cpc.transform, 0, buildingType);
        }
    }

    /// <summary>
    /// Callers here pass zone 1 for rural buildings and 2 for the rest. If no idle plot fits, the
    /// localized rural-area-full warning popup appears, whatever the zone.
    /// </summary>
    IEnumerator FocusPlot(LPFocusPlot lpfpobj)
    {
        ChangeToCityScene();
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        int tarZone = lpfpobj.Zone;
        CityPlotController cpc = CityPlotController.GetIdlePlot(tarZone, lpfpobj.buildingType);
        if (null != cpc)
        {
            string buildingType = lpfpobj.buildingType;
            MountHint(cpc.transform, 0, buildingType);
            StartTipCount();
        }
        else
        {
            UIManager.inst.OpenPopup("SingleButtonPopup", new SingleButtonPopup.Parameter()
           {
               description = ScriptLocalization.Get("rural_area_full_description", true),
               title = ScriptLocalization.Get("alliance_uppercase_warning", true),
           });
                
        }
    }

    /// <summary>
    /// Does nothing in city mode. Otherwise the mode flips only inside the cloud-cover callback,
    /// after the tile camera is disabled, which is why callers poll CurrentGameMode instead of
    /// assuming an immediate switch.
    /// </summary>
    void ChangeToCityScene()
    {
        if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            UIManager.inst.Cloud.CoverCloud(()=>
            {
                UIManager.inst.tileCamera.gameObject.SetActive(false);
                GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.CityMode;
            });
        }
    }
    /// <summary>
    /// With no building of the type (highest level -1), it goes to an idle plot in the zone taken
    /// from the level-1 config, and stops if that config is missing. Otherwise it finds the
    /// controller of the highest-level building. It mounts with mode 1 for the stronghold and 0 for
    /// others, passing index as the hint parameter.
    /// </summary>
    IEnumerator FocusBuilding(LPFocusBuilding lpfbobj)
    {
        ChangeToCityScene();
		while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        int highestlvl = CityManager.inst.GetHighestBuildingLevelFor(lpfbobj.buildingType);

        if (highestlvl == -1)
        {
            BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpfbobj.buildingType, 1);
            if (bi1 == null)
            {
                yield break;
            }
            LPFocusPlot lpfpobj = new LPFocusPlot();
            lpfpobj.Zone = "rural" == bi1.City_Zone ? 1 : 2;
            lpfpobj.buildingType = lpfbobj.buildingType;
            StartCoroutine(FocusPlot(lpfpobj));
            yield break;
        }

		BuildingInfo bi = ConfigManager.inst.DB_Building.GetData(lpfbobj.buildingType, highestlvl);

        BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingInfo(bi);
        if (null != bc)
        {
            if ("stronghold" == bc.mBuildingItem.mType)
            {
                MountHint(bc.transform, 1, lpfbobj.index);
            }
            else
            {
                MountHint(bc.transform, 0, lpfbobj.index);
            }
        }
    }

    
    /// <summary>
    /// Targets one building by its id, with the default hint mode and no parameter; an unknown id
    /// mounts nothing.
    /// </summary>
    IEnumerator FocusSpecificBuilding(LPFocusSpecificBuilding lpfbobj)
    {
        ChangeToCityScene();
		while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }
        
        yield return new WaitForEndOfFrame();
        
        BuildingController bc = CitadelSystem.inst.GetBuildControllerFromBuildingID(lpfbobj.id);
        if (null != bc)
        {
            MountHint(bc.transform);
        }
    }
    
    /// <summary>
    /// Each listed type maps to one controller component, taken as the first match on an active
    /// object under CMP. An unlisted type or a missing component mounts nothing.
    /// </summary>
    IEnumerator FocusConstantBuilding(LPFocusConstantBuilding lpfbobj)
    {
        ChangeToCityScene();
		while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

		BuildingController bc = null;
		switch (lpfbobj.buildingType) {
		case "timer_chest":
			bc = CitadelSystem.inst.CMP.GetComponentInChildren< BuildingControllerPost >();
			break;
		case "valut":
			bc = CitadelSystem.inst.CMP.GetComponentInChildren< BuildingControllerVault >();
			break;
		case "black_market":
			bc = CitadelSystem.inst.CMP.GetComponentInChildren< BuildingControllerBlackMarket >();
			break;
		case "reception":
            bc = CitadelSystem.inst.CMP.GetComponentInChildren<BuildingControllerReception>();
			break;
        case "PARADEGROUND":
            bc = CitadelSystem.inst.CMP.GetComponentInChildren<BuildingControllerParadeGround>();
            break;
		}

        if (null != bc)
        {
			MountHint(bc.transform, 0, lpfbobj.index);
        }
    }

    /// <summary>
    /// Mounts on the highest-level building still below TarLvl. Example: levels 3, 7 and 9 with
    /// TarLvl 8 leave 3 and 7, sorted descending to 7, 3, so the level-7 building gets the hint. If
    /// none is below TarLvl, including when every building already reaches it, it goes to an idle
    /// plot as FocusBuilding does.
    /// </summary>
    IEnumerator FocusTarLvlBuilding(LPUpgrade lpuobj)
    {
        ChangeToCityScene();
        while (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.CityMode)
        {
            yield return null;
        }

        while (!CitadelSystem.inst.Initialized)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        bool findtarget = false;
        List<BuildingController> tarBC = new List<BuildingController>();
        List<BuildingController> bcs = CitadelSystem.inst.GetBuildingsByType(lpuobj.buildingType);
        foreach(BuildingController bc in bcs)
        {
            if(bc.mBuildingItem.mLevel < lpuobj.TarLvl)
            {
                tarBC.Add(bc);
                findtarget = true;
            }
        }

        if (tarBC.Count > 1)
        {
            tarBC.Sort((BuildingController b1, BuildingController b2) =>
                {
                    // Negative when b1 has the higher level, so higher levels sort first.
                    return b2.mBuildingItem.mLevel - b1.mBuildingItem.mLevel;
                });
        }

        if (findtarget)
        {
            if ("stronghold" == tarBC[0].mBuildingItem.mType)
            {
                MountHint(tarBC[0].transform, 1);
            }
            else
            {
                MountHint(tarBC[0].transform);
            }
        }
        else
        {
            BuildingInfo bi1 = ConfigManager.inst.DB_Building.GetData(lpuobj.buildingType, 1);
            if (bi1 == null)
            {
                yield break;
            }
            LPFocusPlot lpfpobj = new LPFocusPlot();
            lpfpobj.Zone = "rural" == bi1.City_Zone ? 1 : 2;
            lpfpobj.buildingType = lpuobj.buildingType;
            StartCoroutine(FocusPlot(lpfpobj));
            yield break;
        }
    }

    /// <summary>
    /// Only a real change acts. Switching to true resets and stops the tips stopwatch, and
    /// switching to false resets and restarts it; setting the same value leaves the stopwatch as it
    /// was.
    /// </summary>
    public bool Mounted
    {
        set
        {
            if (mounted != value)
            {
                sw.Reset();
                if (mounted)
                {
                    sw.Start();
                } else
                {
                    sw.Stop();
                }
                mounted = value;
            }
        }
        get
        {
            return mounted;
        }
    }

    #region API

    /// <summary>
    /// Reuses one hint object, created from the hintRes prefab on first use, and passes mode and
    /// para to HintPrefab. Camera arguments built from the camera's zoom smoothing and the hint's
    /// focusTime are pushed on every call, and each drag start pops one. A null parent does
    /// nothing.
    /// </summary>
    public void MountHint(Transform parent, int mode = 0, System.Object para = null)
    {
        if (null == parent)
        {
            return;
        }


        if (null == hint)
        {
            hint = GameObject.Instantiate(AssetManager.Instance.HandyLoad(hintRes, null)) as GameObject;
        }

        // Assigning transform.parent keeps the world transform. Unparenting, setting unit scale
        // and then reparenting therefore gives the hint unit world scale whatever its new parent's
        // scale.
        hint.transform.parent = null;
        hint.transform.localScale = Vector3.one;
        hint.transform.parent = parent;

        hint.SetActive(true);

        var hintCom = hint.GetComponent<HintPrefab>();
        hintCom.Init(mode);
        hintCom.Para = para;

        var cameraControl = UIManager.inst.cityCamera;

        CityCamera.CameraArgs args = new CityCamera.CameraArgs();
        args.zoomFactor = cameraControl.zoomSmoothFactor;
        args.dragFactor = hintCom.focusTime;
        
        cameraControl.PushArg(args);

        Mounted = true;        
    }

    /// <summary>
    /// Finds the first HintPrefab under parent, inactive ones included, and disposes it after
    /// setting Mounted to false, which restarts the tips countdown. A parent with no hint changes
    /// nothing.
    /// </summary>
    public void DisposeHint(Transform parent)
    {
        if (null == parent)
        {
            return;
        }

        var hints = parent.GetComponentsInChildren<HintPrefab>(true);
        if (0 == hints.Length)
        {
            return;
        }
        else
        {
            Mounted = false;
            hints[0].Dispose();
        }
    }

    /// <summary>
    /// Disposes the shared hint without changing Mounted, so the tips stopwatch keeps its current
    /// state.
    /// </summary>
    public void DisposeHintAnyway()
    {
        if (null != hint)
        {
            var hintCom = hint.GetComponent<HintPrefab>();
            hintCom.Dispose();
        }       
    }
    #endregion

    /// <summary>
    /// Delays opening while CitadelSystem reports a zoom in progress, checking once per frame.
    /// </summary>
    private IEnumerator OpenTarDialog(string dialogType, UI.Dialog.DialogParameter dp = null)
    {
        while (CitadelSystem.inst.IsInZoomState)
        {
            yield return null;
        }
        UIManager.inst.OpenDlg(dialogType, dp, true, true, true);
    }
}
