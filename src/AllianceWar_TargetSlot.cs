/*
 * Fills one war list slot with the target of a rally: a name label, an "X:..., Y:..." location
 * label, and a preview object instantiated from a tile or monster prefab under a root transform.
 * Setup looks the rally up and picks one Set method in a fixed order: boss rallies first, then
 * wonder, wonder tower, and finally fortress, temple and city found by id. Each Set method goes
 * through RegenerateTargetGameObject, which destroys the previous preview, instantiates the new
 * one under the root, applies its transform and moves the root's hierarchy onto the SmallViewport
 * layer. Vertical offsets are then applied to the root, which is the preview's parent, rather than
 * to the instance itself.
 */
using UnityEngine;
using DB;
using UI;
using System;

public class AllianceWar_TargetSlot : MonoBehaviour
{
    /// <summary>
    /// Inspector references; targetPrefab is hidden and holds the preview currently shown.
    /// </summary>
    [System.Serializable]
    protected class Panel
    {
        public UILabel targetName;
        public UILabel targetLocation;
        public Transform targetPrefabRoot;
        public UITexture TT_AllianceBoss;

        [HideInInspector]
        public GameObject targetPrefab;
    }

    [SerializeField] Panel panel;
    public int layerIndex;
    private Coordinate _Location;
    /// <summary>
    /// Short overload: loads from the tiles path with local position and scale both (1,1,1) and a
    /// default rotation.
    /// </summary>
    private GameObject RegenerateTargetGameObject(string type)
    {
        return RegenerateTargetGameObject(type, Vector3.one, Vector3.one);
    }
    private GameObject RegenerateTargetGameObject(string type, Vector3 localPosition, Vector3 localScale,Quaternion localRotation = default(Quaternion), string prefabPath = "")
    {
        // The old preview is destroyed first, so the root keeps a single preview instance.
        if (panel.targetPrefab != null)
        {
            GameObject.Destroy(panel.targetPrefab);
            panel.targetPrefab = null;
        }
        panel.targetPrefab = GetTargetPrefab(type, prefabPath);
        if (panel.targetPrefab != null)
        {
            panel.targetPrefab.name = type;
            panel.targetPrefab.transform.parent = panel.targetPrefabRoot;
            panel.targetPrefab.transform.localPosition = localPosition;
            panel.targetPrefab.transform.localRotation = localRotation;
            panel.targetPrefab.transform.localScale = localScale;
            // Runs over the whole root hierarchy, so the root and all of its children move to the
            // layer as well as the new preview.
            SetLayer("SmallViewport");
        }
        return panel.targetPrefab;
    }
    [HideInInspector]
    public string Name
    {
        get { return panel.targetName.text; }
        set { panel.targetName.text = value; }
    }
    [HideInInspector]
    public Coordinate Location
    {
        get
        {
            return _Location;
        }
        set
        {
            _Location = value;
            // For example, X 12 and Y 34 show as "X:12, Y:34"; the K component is kept but not
            // displayed.
            panel.targetLocation.text = string.Format("X:{0}, Y:{1}",_Location.X, _Location.Y);
        }
    }

    public void SetSortingLayer(string layerName)
    {
        if (panel.targetPrefab == null)
        {
            return;
        }
        // Gives every sprite renderer in the preview the sorting layer, then moves the root's
        // first child back to the local origin.
        SpriteRenderer[] sprites = panel.targetPrefab.gameObject.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; sprites != null && i < sprites.Length; i++)
        {
            sprites[i].sortingLayerName =  layerName;
        }

        var child = panel.targetPrefabRoot.GetChild(0);
        if(child != null)
        {
            child.localPosition = Vector3.zero;
        }
    }

    public void SetLayer(string layerName)
    {
        // The resolved index is kept in the public layerIndex field.
        layerIndex = LayerMask.NameToLayer(layerName);
        Transform[] transform = panel.targetPrefabRoot.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; transform != null && i < transform.Length; i++)
        {
            transform[i].gameObject.layer = layerIndex;
        }
    }

    /// <summary>
    /// Chooses a presentation for the rally's target. targetOffset, which defaults to 80, reaches
    /// every branch except the portal, fortress and temple branches. setWithOriginOffset reaches
    /// only the wonder, tower and world boss branches. A rally id that is not found leaves the slot
    /// unchanged.
    /// </summary>
    public void Setup(long rallyId, float targetOffset = 80.0f, bool setWithOriginOffset = true)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData != null)
        {
            // A non-zero bossId marks a boss rally; the RAB type shows an alliance portal, and all
            // other types show a world boss or a GVE camp.
            if (rallyData.bossId != 0)
            {
                if (rallyData.type == RallyData.RallyType.TYPE_RALLY_RAB)
                {
                    SetAlliancePortal(rallyId);
                }
                else
                {
                    WorldBossData bossData = DBManager.inst.DB_WorldBossDB.Get(rallyData.bossId);
                    if (bossData != null)
                    {
                        SetWorldBoss(rallyId, bossData.configId, targetOffset, setWithOriginOffset);
                        return;
                    }
                    // Reached only when no world boss record exists for the bossId; the GVE boss
                    // config is used instead.
                    SetBoss(rallyId, targetOffset);
                }
            }
            else if(WonderUtils.IsWonder(rallyData.location))
            {
                SetWonder(rallyData.location, targetOffset, setWithOriginOffset);
            }
            else if(WonderUtils.IsWonderTower(rallyData.location))
            {
                SetWonderTower(rallyData.location, targetOffset, setWithOriginOffset);
            }
            else
            {
                // fortressId is checked in the fortress table first, then in the temple table; the
                // city from targetCityId comes last, and if none of them is found the slot is left
                // as it was.
                AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.Get(rallyData.fortressId);
                if (fortressData != null)
                {
                    SetFortress(rallyData.fortressId);
                    return;
                }
                AllianceTempleData templeData = DBManager.inst.DB_AllianceTemple.Get(rallyData.fortressId);
                if (templeData != null)
                {
                    SetAllianceBuilding(rallyId);
                    return;
                }
                CityData cityData = DBManager.inst.DB_City.Get(rallyData.targetCityId);
                if(cityData != null)
                {
                    SetCity(rallyData.targetCityId, targetOffset);
                }
            }                      
        }
    }

    public void SetEmpty()
    {
        Name = string.Empty;
        Location = Coordinate.zero;
        if (panel.targetPrefab != null)
            Destroy(panel.targetPrefab);
    }

    public void SetCity(long cityId, float targetOffset = 0.0f)
    {
        CityData cityData = DBManager.inst.DB_City.Get(cityId);
        if (cityData != null)
        {
            Name = cityData.cityName;
            Location = cityData.cityLocation;
            // The prefab name follows the city level, for example level 5 gives
            // tiles_stronghold_lv5; the root's Y becomes 35 plus the offset, so Setup's default of
            // 80 gives 115.
            GameObject go = RegenerateTargetGameObject(string.Format("tiles_stronghold_lv{0}", cityData.level));
            ResetTargetPosition(go, 35.0f + targetOffset);
        }
        else
            SetEmpty();
    }

    public void SetWonder(Coordinate loc,float targetOffset = 0.0f, bool setWithOriginOffset = true)
    {
        Name = Utils.XLAT("throne_wonder_name");
        Location = loc;
        float defaultOffset = 130.0f;

        GameObject go = RegenerateTargetGameObject("wonder_northern02",Vector3.zero, new Vector3(0.35f, 0.35f, 1.0f));
        // With setWithOriginOffset true the fixed 130 is used and targetOffset is ignored.
        ResetTargetPosition(go, setWithOriginOffset ? defaultOffset : targetOffset);
        WonderVFX vfx = go.GetComponent<WonderVFX>();
        if( null != vfx)
        {
            vfx.Reset();
        }
    }

    public void SetWonderTower(Coordinate loc, float targetOffset = 0.0f, bool setWithOriginOffset = true)
    {
        // The tower id derived from the location selects both the display name and the prefab
        // name.
        uint towerID = (uint)WonderUtils.GetWonderTowerID(loc);
        Name = WonderUtils.GetWonderTowerName((int)towerID);
        Location = loc;
        string prefabName = WonderUtils.GetWonderTowerPrefabName((int)towerID);
        GameObject go = RegenerateTargetGameObject(prefabName,Vector3.zero, new Vector3(0.55f, 0.55f, 1.0f));
        // The root's Y is -15 by default. The root's scale is then set to 1, and its particle
        // scalers are set to 0.25.
        ResetTargetPosition(go, setWithOriginOffset ? -15.0f : targetOffset);
        ResetTargetScale(go.transform.parent.gameObject, 1.0f, 0.25f);
        WonderTowerVFX vfx = go.GetComponent<WonderTowerVFX>();
        if( null != vfx)
        {
            vfx.Reset();
        }
    }

    public void SetFortress(long fortressId)
    {
        var data = DBManager.inst.DB_AllianceFortress.Get(fortressId);
        if (null != data)
        {
            AllianceBuildingStaticInfo buildingInfo = ConfigManager.inst.DB_AllianceBuildings.Get(data.ConfigId);
            // The fortress's own name wins when it is set; otherwise the localized name from the
            // building config is shown.
            if(data != null && !string.IsNullOrEmpty(data.Name))
            {
                Name = data.Name;
            }
            else
            {
                Name = buildingInfo.LocalName;
            }
            Location = data.Location;
            GameObject fortressObj = null;
            AllianceBuildingStaticInfo info = ConfigManager.inst.DB_AllianceBuildings.Get(data.ConfigId);
            // Config type 0 shows a fortress at local (0, 27.21) with 0.85 scale, and type 1 shows
            // a turret at (0, -35) with 1.2 scale; any other type creates no new preview.
            if(info.type == 0)
            {
                fortressObj = RegenerateTargetGameObject("tiles_alliance_fortress");
                fortressObj.transform.localPosition = new Vector3(0, 27.21f, 0);
                fortressObj.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
            }
            else if (info.type == 1)
            {
                fortressObj = RegenerateTargetGameObject("tiles_alliance_turret");
                fortressObj.transform.localPosition = new Vector3(0, -35f, 0);
                fortressObj.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
            if(fortressObj)
            {
                AllianceFortressController ctrl = fortressObj.GetComponent<AllianceFortressController>();
                if (ctrl)
                {
                    // Passes the fortress record to the preview's controller.
                    ctrl.UpdateForWarList(data);
                }
            }
        }
    }

    /// <summary>
    /// Shows an altar at a given location without looking up any rally; the altar is reset and its
    /// particles stopped, and its fortress controller receives null data.
    /// </summary>
    public void TempSetTemple(Coordinate location)
    {
        GameObject go = null;
        Name = Utils.XLAT("alliance_altar_name");
        Location = location;
        go = RegenerateTargetGameObject("tiles_alliance_dragon_altar",Vector3.zero, new Vector3(0.85f, 0.85f, 1.0f));
        AllianceDragonAltarController altarCtrl = go.GetComponent<AllianceDragonAltarController>();
        if (altarCtrl != null)
        {
            altarCtrl.Reset();
            StopParticles(go);
        }
        if(go != null)
        {
            AllianceFortressController ctrl = go.GetComponent<AllianceFortressController>();
            if (ctrl)
            {
                ctrl.UpdateForWarList(null);
            }
        }
    }

    /// <summary>
    /// Stops and deactivates every particle system under the object, leaving a still preview.
    /// </summary>
    void StopParticles(GameObject obj)
    {
        if (obj == null) return;
        var particles = obj.GetComponentsInChildren<ParticleSystem>();
        for(int i = 0; i < particles.Length; i++)
        {
            particles[i].Stop();
            particles[i].gameObject.SetActive(false);
        }
    }

    void SetBoss(long rallyId, float targetOffset)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData != null)
        {
            ConfigGveBossData bossData = ConfigManager.inst.DB_GveBoss.GetData(rallyData.bossId);
            if (bossData != null)
            {
                Name = Utils.XLAT(bossData.name);
                Location = rallyData.location;
                // The camp sits at local Y 35 inside the root, and the root itself is then moved
                // to targetOffset.
                GameObject go = RegenerateTargetGameObject("tiles_gve_camp", new Vector3(0, 35, 0), Vector3.one);
                ResetTargetPosition(go, targetOffset);
            }
        }
    }

    void SetWorldBoss(long rallyId, int configId, float targetOffset, bool setWithOriginOffset = true)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData != null)
        {
            WorldBossStaticInfo worldBossInfo = ConfigManager.inst.DB_WorldBoss.GetData(configId);
            if (worldBossInfo != null)
            {
                Name = worldBossInfo.LocalName;
                Location = rallyData.location;
                // The world boss prefab is loaded from Prefab/Monster/ using the config's Type as
                // its name, at 1.2 scale.
                GameObject go = RegenerateTargetGameObject(worldBossInfo.Type, Vector3.zero, Vector3.one * 1.2f, new Quaternion(0,180,0,0), "Prefab/Monster/");
                if(go != null)
                {
                    // The root's Y becomes -30 by default or targetOffset otherwise, and its Z is
                    // set to -100, while X is kept.
                    go.transform.parent.localPosition = new Vector3(go.transform.parent.localPosition.x,setWithOriginOffset ? -30.0f : targetOffset, -100.0f);
                }
            }
        }
    }

    void SetAlliancePortal(long rallyId)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData != null)
        {
            // The portal's name comes from the alliance boss config entry for the rally's bossId.
            AllianceBossInfo allinaceBossInfo = ConfigManager.inst.DB_AllianceBoss.Get(rallyData.bossId);
            if (allinaceBossInfo != null)
            {
                Name = Utils.XLAT(allinaceBossInfo.name);
                Location = rallyData.location;
                GameObject go = RegenerateTargetGameObject(
                    "tiles_alliance_portal", new Vector3(0, -20, 0), Vector3.one * 0.7f);
                if (go != null && go.GetComponent<AlliancePortalController>() != null)
				{
					go.GetComponent<AlliancePortalController> ().Reset ();
				}
            }
        }
    }

    void SetAllianceBuilding(long rallyId)
    {
        RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
        if (rallyData != null)
        {
            // The map tile at the rally location decides the preview: an alliance temple tile
            // shows the altar, and other tile types leave the preview unchanged.
            TileData mapData = PVPMapData.MapData.GetReferenceAt(rallyData.location);
            if (mapData != null)
            {
                GameObject go = null;
                if (mapData.TileType == TileType.AllianceTemple)
                {
                    Name = Utils.XLAT("alliance_altar_name");
                    Location = rallyData.location;
                    go = RegenerateTargetGameObject("tiles_alliance_dragon_altar", new Vector3(0, -15, 0), new Vector3(0.85f, 0.85f, 1.0f));


                    AllianceDragonAltarController altarCtrl = go.GetComponent<AllianceDragonAltarController>();

                    ResetDragonAltarStatus(altarCtrl);
                }

                if(go)
                {
                    AllianceFortressController ctrl = go.GetComponent<AllianceFortressController>();
                    if (ctrl)
                    {
                        ctrl.UpdateForWarList(null);
                    }
                }
            }
            else
            {
                // With no tile data, the temple table is checked by fortressId instead, giving the
                // same altar presentation.
                AllianceTempleData templeData = DBManager.inst.DB_AllianceTemple.Get(rallyData.fortressId);
                GameObject go = null;
                if (templeData != null)
                {
                    Name = Utils.XLAT("alliance_altar_name");
                    Location = rallyData.location;
                    go = RegenerateTargetGameObject("tiles_alliance_dragon_altar", new Vector3(0, -15, 0), new Vector3(0.85f, 0.85f, 1.0f));


                    AllianceDragonAltarController altarCtrl = go.GetComponent<AllianceDragonAltarController>();

                    ResetDragonAltarStatus(altarCtrl);
                    if (go != null)
                    {
                        AllianceFortressController ctrl = go.GetComponent<AllianceFortressController>();
                        if (ctrl)
                        {
                            ctrl.UpdateForWarList(null);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resets the altar and freezes its particles; a null controller does nothing.
    /// </summary>
    void ResetDragonAltarStatus(AllianceDragonAltarController altar)
    {
        if(altar!= null)
        {
            altar.Reset();
            StopParticles(altar.gameObject);
        }
    }

    /// <summary>
    /// Closes the current dialog, then jumps the map to the slot's K, X and Y coordinates.
    /// </summary>
    public void OnGotoClick()
    {
        UIManager.inst.CloseDlg();
        var tile = new LPTile();
        tile.k = Location.K;
        tile.x = Location.X;
        tile.y = Location.Y;
        LinkerHub.Instance.LHGotoTile(tile);
    }

    /// <summary>
    /// Rebinds the panel references to the children named Name, LocationText, AllianceBoss and
    /// PrefabRoot, each of which must exist under this transform.
    /// </summary>
    public void Reset()
    {
        GameObject go = transform.Find("Name").gameObject;
        panel.targetName = go.GetComponent<UILabel>();
        go = transform.Find("LocationText").gameObject;
        panel.targetLocation = go.GetComponent<UILabel>();
        go = transform.Find("AllianceBoss").gameObject;
        panel.TT_AllianceBoss = go.GetComponent<UITexture>();
        go = transform.Find("PrefabRoot").gameObject;
        panel.targetPrefabRoot = go.transform;
    }

    GameObject GetTargetPrefab(string type, string prefabPath = "")
    {
        // An empty prefabPath means "Prefab/Tiles/", so "tiles_gve_camp" becomes
        // "Prefab/Tiles/tiles_gve_camp".
        string filename = (string.IsNullOrEmpty(prefabPath) ? "Prefab/Tiles/" : prefabPath) + type;
        if (filename != string.Empty)
        {
            UnityEngine.Object obj = AssetManager.Instance.HandyLoad(filename, (System.Type)null);
            // A failed load logs the path and returns null, and callers check for a null preview
            // before using it.
            if (obj == null)
            {
                D.error("War list want instantiat a null object at : " + filename);
            }
            else
            {
                return GameObject.Instantiate(AssetManager.Instance.HandyLoad(filename, (System.Type)null) as GameObject);
            }
        }
        return null;
    }

    /// <summary>
    /// Moves only the Y of the preview's parent, the root, and keeps its X and Z; a null preview
    /// does nothing.
    /// </summary>
    void ResetTargetPosition(GameObject go, float targetOffset)
    {
        if (go == null)
            return;
        go.transform.parent.localPosition = new Vector3(go.transform.parent.localPosition.x, targetOffset, go.transform.parent.localPosition.z);
    }
    /// <summary>
    /// Applies a uniform scale to the object and sets each child ParticleScaler's particle scale,
    /// also switching on its alsoScaleGameobject flag.
    /// </summary>
    void ResetTargetScale(GameObject go, float targetScale, float targetParticleScale)
    {
        if (go == null)
        {
            return;
        }
        go.transform.localScale = new Vector3(targetScale, targetScale, targetScale);
        var scalers = go.GetComponentsInChildren<ParticleScaler>();
        foreach (var scaler in scalers)
        {
            if (scaler != null)
            {
                scaler.particleScale = targetParticleScale;
                scaler.alsoScaleGameobject = true;
            }
        }
    }
}
