// The host's part: the objects of Unity's start scene, laid out as the scene file names them (an object
// and its scripts by class name), and the client's server setting. The test fixture opens it the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Headless;

public static class StartScene
{
    /// <summary>The client's server setting (NetApi.ServerUrlField): the API root every request goes to.</summary>
    public const string ServerUrlSetting = "ServerURL";

    /// <summary>
    /// Opens the start scene against the server at that API root (e.g. http://127.0.0.1:8765/api/).
    /// Its objects wake in this order: the UI first (GameEngine's Awake takes UIManager.inst), then the
    /// scene's managers, then GameEngine, whose Start opens the Preloader. Null when all is laid out,
    /// else the scripts the game does not have yet.
    /// </summary>
    public static string Open(string serverUrl)
    {
        FindProjectFolder();
        PlayerPrefs.SetString(ServerUrlSetting, serverUrl);
        PlayerPrefs.Save();

        var missing = new List<string>();
        foreach (string script in new[] { "UI.UIManager", "AudioManager", "TutorialManager", "LinkerHub", "GameEngine", "RequestManager" })
            if (Script(script) == null) missing.Add(script);
        if (missing.Count > 0) return string.Join(", ", missing);

        LayPrefabs();

        // The UI: the UIManager prefab (UI.UIManager and the components it requires), named as the
        // scene names it and its root ("/UIManager/UI Root").
        GameObject uiPrefab = Resources.Load<GameObject>("UIManager");
        GameObject ui = (GameObject)UnityEngine.Object.Instantiate(uiPrefab);
        ui.name = "UIManager";
        Transform root = ui.transform.Find("uiRoot");
        if (root != null) root.name = "UI Root";

        // The scene's managers, each found by its class (FindObjectOfType) where it is used.
        GameObject audio = new GameObject("AudioManager");
        audio.AddComponent<AudioSource>();
        audio.AddComponent(Script("AudioManager"));
        new GameObject("TutorialManager").AddComponent(Script("TutorialManager"));
        new GameObject("LinkerHub").AddComponent(Script("LinkerHub"));

        // GameEngine's object, with the request queue it takes from itself. Its serialized fields keep
        // their blanks: needDeactive lists nothing, iconLookupTable and nameLookupTable nobody reads.
        GameObject engine = new GameObject("GameEngine");
        engine.AddComponent(Script("RequestManager"));
        engine.AddComponent(Script("GameEngine"));
        return null;
    }

    /// <summary>
    /// The scripts that the prefabs the start opens hold in the editor and their blank placeholders lack:
    /// scripts that the code takes from their own objects (GetComponent), or whose parts it reads.
    /// </summary>
    static void LayPrefabs()
    {
        // The UI's city and tile cameras are cameras; CityCamera drags and pinches with its recognizers.
        foreach (Type t in new[] { typeof(Camera), typeof(DragRecognizer), typeof(PinchRecognizer) })
            Prefabs.Lay("UIManager", "cityCamera", t);
        // The tile camera looks at the map plane (z = 0) straight on, orthographic, from in front of it; taps on it select tiles.
        var tileCamera = (Camera)Prefabs.Lay("UIManager", "tileCamera", typeof(Camera));
        tileCamera.orthographic = true;
        tileCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
        Prefabs.Lay("UIManager", "tileCamera", typeof(TapRecognizer));
        // The UI's cameras are NGUI's event cameras, whose event masks the tutorial and building moves set.
        foreach (string camera in new[] { "ui2DCamera", "ui2DOverlayCamera", "cityCamera", "tileCamera" })
            Prefabs.Lay("UIManager", camera, typeof(UICamera));
        // The toast rests hidden, its background too, until one shows.
        Transform toast = Resources.Load<GameObject>("UIManager").transform.Find("toast");
        toast.Find("background").gameObject.SetActive(false);
        toast.gameObject.SetActive(false);
        // The HUD's build queue icons play their states on their animators.
        Prefabs.Lay("Prefab/UI/HUD/PublicHUD", "buildQueueUI/normal", typeof(Animator));
        Prefabs.Lay("Prefab/UI/HUD/PublicHUD", "buildQueueUI/addition", typeof(Animator));
        // The kingdom map's root carries its controller (PVPSystem takes it from the root).
        Prefabs.Lay("Prefab/Kingdom/PVPSystem", "", Script("PVPController"));
        // The teleport marker that the map places where the city would go, with the sprites of its four tiles in two rows.
        LayArray("Prefab/Kingdom/TELEPORT_HIGHLIGHT", "", Script("TeleportHighlight"), "Row1", 2);
        LayArray("Prefab/Kingdom/TELEPORT_HIGHLIGHT", "", Script("TeleportHighlight"), "Row2", 2);
        // The alliance war dialog's counts stand each on its badge, which is shown while the count is above zero.
        foreach (string count in new[] { "warNotifyCount", "magicNotifyCount", "eventNotifyCount" })
        {
            Transform label = Resources.Load<GameObject>("Prefab/UI/Dialogs/Alliance/AllianceWar_MainDlg").transform.Find(count);
            var badge = new GameObject(count + "Badge");
            badge.transform.SetParent(label.parent, false);
            label.SetParent(badge.transform, false);
        }
        // A battle report's claim button.
        Prefabs.Lay("Prefab/UI/Popups/Report/WarReportPopup", "btnCollectionBase", typeof(UIButton));
        // A march's view on the map carries its controller.
        Prefabs.Lay("Prefab/TroopModels/TroopView", "", Script("MarchViewControler"));
        // A march's path on the map: a renderer and its scroll, of the player's, an enemy's or an ally's march.
        foreach (string path in new[] { "MarchPathPlayer", "MarchPathEnemy", "PathEnemyDalton", "MarchPathAlly" })
            foreach (Type t in new[] { typeof(MeshRenderer), Script("MarchPathScroll") })
                Prefabs.Lay("Prefab/Kingdom/" + path, "", t);
        // The HUD's city marker on the map holds its two arrows: to the right, then to the left.
        LayArray("Prefab/UI/HUD/PublicHUD", "CityLocationMarker", typeof(DistanceMarker), "m_Arrow", 2);
        // A bookmark's three kinds to pick from.
        LayArray("Prefab/UI/Popups/Bookmark/BookmarkCreatePopup", "", typeof(BookmarkCreatePopup), "m_Toggles", 3);
        // The march's dragon icons show the dragon's level and its skills' on their first label.
        foreach (string icon in new[] { "dragonInfo/dragonIcon", "dragonInfo/skillGroup/iconPrefab", "marchingDragonInfo/dragonIcon", "marchingDragonInfo/skillGroup/iconPrefab" })
            LayArray("Prefab/UI/Dialogs/MarchAllocDlg", "dragonSlider/" + icon, Script("Icon"), "labels", 1);
        // The city's parade ground shows its troops on its 31 slots (ParadeGroundManager.PARADE_GROUND_SLOT_COUNT).
        LayArray("Prefab/City/CitadelSystem", "paradeGroundManager", Script("ParadeGroundManager"), "slots", 31);
        foreach (string soldier in new[] { "InfantryParadeGround", "Ranged", "Cavalry", "ArtyClose", "ArtyFar" })
            Prefabs.Lay("Prefab/ParadeGround/" + soldier, "", typeof(SpriteRenderer));
        // The city's building prefabs carry their controllers (whose level flag goes under mLevelNr), of
        // the kind CitadelSystem gives a building of that type.
        foreach (string building in new[] {
            "mHouseBuilding:BuildingControllerResource", "mFarmBuilding:BuildingControllerResource",
            "mLumberMillBuilding:BuildingControllerResource", "mMineBuilding:BuildingControllerResource",
            "mUniversityBuilding:BuildingControllerResearch", "mWallBuilding:BuildingControllerWall",
            "mForgeBuilding:BuildingControllerForge", "mWishWellBuilding:BuildingControllerWishWell",
            "mParadeGround:BuildingControllerParadeGround", "mDragonKnight:BuildingControllerDragonKnight",
            "mStrongholdBuilding", "mBarracksBuilding", "mRangeBuilding", "mStablesBuilding", "mSanctumBuilding",
            "mWorkshopBuilding", "mMarketplaceBuilding", "mStorehouseBuilding", "mHospitalBuilding",
            "mEmbassyBuilding", "mWarRallyBuilding", "mWatchTowerBuilding", "mDragonLairBuilding",
            "mFortressBuilding", "mMilitaryTentBuildng" })
        {
            string[] part = building.Split(':');
            Prefabs.Lay("Prefab/City/CityMapPrefabs", part[0], Script(part.Length > 1 ? part[1] : "BuildingControllerNew"));
        }
        // The marketplace's menu offers trade, not training.
        var market = (BuildingController)Prefabs.Lay("Prefab/City/CityMapPrefabs", "mMarketplaceBuilding", Script("BuildingControllerNew"));
        market.CanTrainTroops = false;
        market.CanTrade = true;
        // The stronghold carries its decoration on itself, where the decoration dialog takes it.
        Prefabs.Lay("Prefab/City/CityMapPrefabs", "mStrongholdBuilding", Script("BuildingDecoration"));
        // The rewards' fly-in (its prefab named otherwise than its script) and what it flies: each with
        // its animator, the card that shows it, and the label XP and power write on.
        Prefabs.Lay("Prefab/UI/Common/RewardsCollection", "", Script("RewardsCollectionAnimator"));
        foreach (string reward in new[] { "CollectedItem:ItemRewardInfo", "CollectedItem2:Item2RewardInfo", "CollectedResource:ResRewardsInfo",
            "CollectedScore:RewardScoreInfo", "CollectedXP:UILabel", "CollectedPower:UILabel" })
        {
            string[] part = reward.Split(':');
            Prefabs.Lay("Prefab/UI/Common/" + part[0], "", typeof(Animator));
            Prefabs.Lay("Prefab/UI/Common/" + part[0], "", part[1] == "UILabel" ? typeof(UILabel) : Script(part[1]));
        }
    }

    /// <summary>
    /// Lays the script on the prefab's object at path and fills its array field with count blank
    /// children ("field0", ...) carrying the array's element script, as the prefab in the editor holds them.
    /// </summary>
    static void LayArray(string prefab, string path, Type script, string field, int count)
    {
        Component owner = Prefabs.Lay(prefab, path, script);
        FieldInfo f = script.GetField(field);
        Array items = Array.CreateInstance(f.FieldType.GetElementType(), count);
        for (int i = 0; i < count; i++)
        {
            new GameObject(field + i).transform.SetParent(owner.transform, false);
            items.SetValue(Prefabs.Lay(prefab, (path.Length > 0 ? path + "/" : "") + field + i, f.FieldType.GetElementType()), i);
        }
        f.SetValue(owner, items);
    }

    /// <summary>The game's script of that class name, or null while it is not built.</summary>
    static Type Script(string name)
    {
        return Assembly.Load("Game").GetType(name);
    }

    /// <summary>The project folder (holding Assets/): the stand-in engine's, else the first one up from this program.</summary>
    static void FindProjectFolder()
    {
        if (Directory.Exists(Path.Combine(EngineLoop.ProjectFolder, "Assets"))) return;
        for (string dir = AppContext.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\')))
            if (Directory.Exists(Path.Combine(dir, "Assets")))
            {
                EngineLoop.ProjectFolder = dir;
                return;
            }
    }
}
