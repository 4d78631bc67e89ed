/*
 * Holds the state of one map tile inside a BlockData: its server fields, the database record that
 * matches its type, and a PVPTile view that is created lazily. UpdateServerData and the terrain
 * methods change the fields and then call Regenerate. Regenerate rebuilds the view at once, or
 * after a timer when the tile was a monster or a city, so the departure can play out first. Show
 * creates the view and shows or hides it by viewport. Hide and Reset cancel pending timers. Reset
 * returns the instance to its empty state but keeps the view object and the container.
 */
using System;
using System.Collections;
using UnityEngine;

public class TileData
{
    /// <summary>
    /// Setting CurrentSpellAbleState refreshes the UI only when the value changes.
    /// </summary>
    public enum SpellAbleState
    {
        SpellAbleNone = 0,
        SpellAbleTrue = 1,
        SpellAbleFalse = 2
    }

    public const int INVALID_LEVEL = 0;
    public const int INVALID_VALUE = 0;

    public const string TILE_KEY = "kingdom_map";

    /// <summary>
    /// Marks ReferenceX and ReferenceY as pointing at no other tile.
    /// </summary>
    public const int INVALID_REFERENCE = -1;

    public long TileID = 0L;
    public long OwnerID = 0L;
    public long MarchID = 0L;
    /// <summary>
    /// -1 means no city, and Reset restores it.
    /// </summary>
    public long CityID = -1L;

    public int Level = 0;
    public int Value = 0;
    public int ResourceId = 0;

    public TileMagic Magic; 
    /// <summary>
    /// Replaced only when an update carries a magic_id entry. Each item is a parsed key from that
    /// table.
    /// </summary>
    public BetterList<long> MagicIds = new BetterList<long>();

    public Coordinate Location;
    public WorldCoordinate WorldLocation;

    public Vector3 Position;

    public int ReferenceX = -1;
    /// <summary>
    /// Coordinates of another tile in the same kingdom, read with GetTileAt(Location.K, ...).
    /// UseReference treats them as meaningful only when both are set and differ from this tile's
    /// own location.
    /// </summary>
    public int ReferenceY = -1;

    /// <summary>
    /// Shared counter that gives each instance a distinct m_GUID at construction. Reset does not
    /// change m_GUID.
    /// </summary>
    private static int DEBUG_GUID = 0;

    /// <summary>
    /// Latched by CheckWhatItWas before the type changes, and used by Regenerate to delay the
    /// rebuild. They are cleared only by the timers, by Reset, or (WasCity only) by an update whose
    /// type is City.
    /// </summary>
    private bool WasMonster = false;
    public bool WasCity = false;

    private Coroutine m_AttackCoroutine;
    private Coroutine m_DeathCoroutine;
    /// <summary>
    /// At most one handle per kind is kept. Hide and Regenerate stop them all and set them to null.
    /// </summary>
    private Coroutine m_TeleportCoroutine;

    private PVPFortressBorder m_FortressView;

    private PVPTile m_TileView;
    /// <summary>
    /// Kept apart from TileID so ResetToTerrain can bring the terrain back after a server object
    /// leaves.
    /// </summary>
    private long m_TerrainTileID;
    private DB.UserData m_UserData;
    private DB.CityData m_CityData;
    private DB.AllianceFortressData m_FortressData;
    private DB.AllianceWareHouseData m_WareHouseData;
    private DB.AllianceSuperMineData m_SuperMineData;
    private DB.AlliancePortalData m_PortalData;
    private DB.AllianceHospitalData m_HospitalData;
    private DB.AllianceTempleData m_TempleData;
    private DB.WorldBossData m_WorldBossData;
    private DB.KingdomBossData m_KingdomBossData;
    private DB.WonderTowerData m_WonderTowerData;
    private DB.WonderData m_WonderData;
    private DB.DigSiteData m_DigSiteData;
    private ScoutCacheData m_ScoutCacheData;
    private TileType m_Type;

    protected SpellAbleState m_spellAbleState = SpellAbleState.SpellAbleNone;
    private int m_GUID = 0;

    public BlockData Container { get; protected set; }

    public SpellAbleState CurrentSpellAbleState
    {
        get { return m_spellAbleState; }
        set
        {
            if (m_spellAbleState == value)
                return;

            m_spellAbleState = value;
            OnUpdate();
        }
    }

    public TileType TileType
    {
        get { return m_Type; }
    }

    public PVPTile TileView
    {
        get { return m_TileView; }
    }

    public long AllianceID
    {
        // Checks the records in a fixed order, and the first non-null one wins. Records not listed
        // here, such as city, boss, dig-site and wonder data, never contribute. Returns 0 when
        // none is set.
        get
        {
            if (m_UserData != null)
                return m_UserData.allianceId;

            if (m_FortressData != null)
                return m_FortressData.allianceId;

            if (m_WareHouseData != null)
                return m_WareHouseData.AllianceId;

            if (m_SuperMineData != null)
                return m_SuperMineData.AllianceId;

            if (m_PortalData != null)
                return m_PortalData.AllianceId;

            if (m_HospitalData != null)
                return m_HospitalData.AllianceID;

            if (m_TempleData != null)
                return m_TempleData.allianceId;

            if (m_WonderTowerData != null)
                return m_WonderTowerData.OWNER_ALLIANCE_ID;

            return 0L;
        }
    }

    public string OwnerName
    {
        get
        {
            if (m_UserData != null)
                return m_UserData.userName;

            return string.Empty;
        }
    }

    public DB.UserData UserData
    {
        get { return m_UserData; }
    }

    public bool UseReference
    {
        // Example: a tile at (10, 20) with a reference of (10, 20) does not use it. A reference of
        // (11, 20) does.
        get { return ReferenceX != INVALID_REFERENCE && ReferenceY != INVALID_REFERENCE && (ReferenceX != Location.X || ReferenceY != Location.Y); }
    }

    public DB.CityData CityData
    {
        get { return m_CityData; }
    }
    
    public DB.AllianceFortressData FortressData
    {
        get { return m_FortressData; }
    }

    public DB.AllianceWareHouseData WareHouseData
    {
        get { return m_WareHouseData; }
    }
    
    public DB.AllianceSuperMineData SuperMineData
    {
        get { return m_SuperMineData; }
    }

    public DB.KingdomBossData KingdomBossData
    {
        get { return m_KingdomBossData; }
    }

    public DB.AlliancePortalData PortalData
    {
        get { return m_PortalData; }
    }

    public DB.AllianceHospitalData HospitalData
    {
        get { return m_HospitalData; }
    }

    public DB.AllianceTempleData TempleData
    {
        get { return m_TempleData; }
    }

    public DB.WorldBossData WorldBossData
    {
        get { return m_WorldBossData; }
    }

    public DB.WonderTowerData WonderTowerData
    {
        get { return m_WonderTowerData; }
    }
    
    public DB.WonderData WonderData
    {
        get { return m_WonderData; }
    }

    public DB.DigSiteData DigSiteData
    {
        get { return m_DigSiteData; }
    }

    public ScoutCacheData ScoutData
    {
        get { return m_ScoutCacheData; }
    }

    public TileData(BlockData block)
    {
        // Magic must exist before Reset, because Reset calls Magic.Reset, and Reset's Hide reads
        // the view.
        Container = block;

        Magic = new TileMagic(this);
        Reset();

        m_GUID = DEBUG_GUID++;
    }

    public void Reset()
    {
        TileID = 0L;
        m_TerrainTileID = 0L;

        OwnerID = 0L;
        MarchID = 0L;
        CityID = -1L;

        Level = INVALID_LEVEL;

        Value = 0;

        m_UserData = null;
        m_CityData = null;

        m_FortressData = null;
        m_WareHouseData = null;
        m_SuperMineData = null;
        m_PortalData = null;
        m_HospitalData = null;
        m_TempleData = null;
        m_WorldBossData = null;
        m_KingdomBossData = null;
        m_WonderTowerData = null;
        m_WonderData = null;
        m_DigSiteData = null;
        m_ScoutCacheData = null;

        ResourceId = 0;
        MagicIds.Clear();
        // Per-type records and the magic list are cleared together. Without this, AllianceID and
        // the views would keep data from the previous tile.
        Magic.Reset();


        ReferenceX = INVALID_REFERENCE;
        ReferenceY = INVALID_REFERENCE;

        m_Type = TileType.None;
        m_spellAbleState = SpellAbleState.SpellAbleNone;

        WasMonster = false; 
        WasCity = false;

        // Hide stops pending timers, so no delayed rebuild runs against the cleared state. The
        // fortress border is then disposed.
        Hide();
        OnDestroyFortress();
    }

    public bool IsValid()
    {
        // Only a Reset or a type of None makes a tile invalid.
        return m_Type != TileType.None;
    }

    public bool IsOnBorder
    {
        get { return Location.X == 0 || Location.Y == 0; }
    }

    public bool Teleporting
    {
        get { return m_CityData != null && m_CityData.teleporting; }
    }

    public void Show()
    {
        // A teleporting city, or a tile still waiting out its city delay, stays undrawn until the
        // timer in Regenerate clears WasCity.
        if (Teleporting)
            return;

        if (WasCity)
            return;

        if (m_TileView == null)
            m_TileView = new PVPTile(this);

        // The UI is refreshed before the visibility choice, so a tile that comes into view already
        // shows current data.
        UpdateUI();

        //Check if inside the window's viewport box
        if (Container.Viewport.Contains(Position, true))
        {
            m_TileView.Show();
        }
        else
        {
            //If the tile is off of the camera's viewport, hide it's magic
            Magic.Hide();
            m_TileView.Hide();
        }
    }

    public void Hide()
    {
        if (m_TileView != null)
        {
            Magic.Hide();
            m_TileView.Hide();
        }
        
        // Stopping these cancels any delayed Kill or rebuild scheduled by Regenerate.
        if (m_AttackCoroutine != null)
        {
            Utils.StopCoroutine(m_AttackCoroutine);
            m_AttackCoroutine = null;
        }

        if (m_DeathCoroutine != null)
        {
            Utils.StopCoroutine(m_DeathCoroutine);
            m_DeathCoroutine = null;
        }

        if (m_TeleportCoroutine != null)
        {
            Utils.StopCoroutine(m_TeleportCoroutine);
            m_TeleportCoroutine = null;
        }
    }

    public bool GetMultiTileSize(out int outSizeX, out int outSizeY)
    {
        // Falls back to 1 x 1 and returns false until a view with a loaded asset exists.
        outSizeX = 1;
        outSizeY = 1;

        if (m_TileView != null && m_TileView.TileAsset != null)
        {
            outSizeX = m_TileView.TileAsset.xSize;
            outSizeY = m_TileView.TileAsset.ySize;

            return true;
        }

        return false;
    }

    public bool IsCenter
    {
        get
        {
            return (m_TileView != null && m_TileView.TileAsset != null) && m_TileView.TileAsset.IsCenter;
        }
    }

    public void UpdateTerrain(long tileID)
    {
        m_TerrainTileID = tileID;
        // The new terrain applies at once only when no server object holds the tile (TileID 0) and
        // its type is terrain. Otherwise it is kept for a later ResetToTerrain.
        if (TileID == 0 && IsTerrainType)
        {
            ResetToTerrain(false);
        }
    }

    public void ResetToTerrain(bool resetRefs)
    {
        // Runs before the type changes, so a monster or city that leaves still gets its delayed
        // rebuild.
        CheckWhatItWas();

        if(resetRefs)
        {
            ReferenceX = INVALID_REFERENCE;
            ReferenceY = INVALID_REFERENCE;
        }
        TileID = m_TerrainTileID;
  
        TileDefinition def = null;
        Container.MapData.Tileset.TryGetValue(TileID, out def);
        // If the terrain ID is missing from the tileset, m_Type keeps its previous value.
        if (def != null)
        {
            m_Type = def.TileType;
        }
        Regenerate();
    }

    /// <summary>
    /// Unlike ResetToTerrain, this skips CheckWhatItWas and the timers, rebuilds at once, and
    /// leaves the references as they are.
    /// </summary>
    public void ForceResetToTerrain()
    {
        TileID = m_TerrainTileID;

        TileDefinition def = null;
        Container.MapData.Tileset.TryGetValue(TileID, out def);
        if (def != null)
        {
            m_Type = def.TileType;
        }
        InternalRegenerate();
    }

    private bool IsMonster
    {
        get { return m_Type == TileType.Encounter || m_Type == TileType.WorldBoss || m_Type == TileType.KingdomBoss; }
    }

    /// <summary>
    /// Flags are only ever raised here. A tile whose reference tile is or was a city counts as a
    /// city too, so every cell of that city gets the same delay.
    /// </summary>
    private void CheckWhatItWas()
    {
        if (!WasMonster)
            WasMonster = IsMonster;
        if (!WasCity)
        {
            WasCity = m_Type == TileType.City;
            if (UseReference)
            {
                TileData tref = Container.MapData.GetTileAt(Location.K, ReferenceX, ReferenceY);
                if (tref != null)
                {
                    WasCity |= tref.TileType == TileType.City;
                    WasCity |= tref.WasCity;
                }
            }
        }
    }

    public void UpdateServerData(Hashtable ht)
    {
        // Must run before any field is overwritten, so it sees the type the tile had before this
        // update.
        CheckWhatItWas();
        
        DB.DatabaseTools.UpdateData(ht, "owner_id", ref OwnerID);
        // Each record is looked up with whatever ID is current after the matching update.
        m_UserData = DB.DBManager.inst.DB_User.Get(OwnerID);

        DB.DatabaseTools.UpdateData(ht, "city_id", ref CityID);
        m_CityData = DB.DBManager.inst.DB_City.Get(CityID);

        DB.DatabaseTools.UpdateData(ht, "march_id", ref MarchID);
        DB.DatabaseTools.UpdateData(ht, "resource_level", ref Level);
        DB.DatabaseTools.UpdateData(ht, "resource_amt", ref Value);

        // The list is cleared only when the key is present. Only the keys of the nested table are
        // used, and keys that are not numeric are skipped.
        if (ht.ContainsKey("magic_id"))
        {
            MagicIds.Clear();

            Hashtable data = ht["magic_id"] as Hashtable;
            if (data != null)
            {
                var iter = data.GetEnumerator();
                while (iter.MoveNext())
                {
                    long id = 0;
                    if (long.TryParse(iter.Key.ToString(), out id))
                    {
                        MagicIds.Add(id);
                    }
                }
            }
        }

        bool regenerate = false;

        int refHash = -1;
        if (ht.ContainsKey("X_REF"))
        {
            // A failed TryParse sets refHash to 0, so unreadable text becomes 0 rather than
            // INVALID_REFERENCE.
            int.TryParse(ht["X_REF"].ToString(), out refHash);
            regenerate |= ReferenceX != refHash;
            ReferenceX = refHash;
        }

        if (ht.ContainsKey("Y_REF"))
        {
            int.TryParse(ht["Y_REF"].ToString(), out refHash);
            regenerate |= ReferenceY != refHash;
            ReferenceY = refHash;
        }
        int rid = 0 ;
        if (ht.ContainsKey("resource_id"))
        {
            
            // resource_id is read before resource_type because the record lookups below use
            // ResourceId.
            int.TryParse(ht["resource_id"].ToString(), out rid);
            regenerate |= ResourceId != rid;
            ResourceId = rid;
        }

        if (ht.ContainsKey("resource_type"))
        {
            // int.Parse throws if the value is not a numeric string. Every branch sets regenerate,
            // so the switch only picks which record to load. Records of other types are not
            // cleared here, only in Reset.
            m_Type = (TileType)(int.Parse(ht["resource_type"] as string));
            switch (m_Type)
            {
                case TileType.Camp:
                case TileType.Resource1:
                case TileType.Resource2:
                case TileType.Resource3:
                case TileType.Resource4:
                case TileType.PitMine:
                    regenerate = true;
                    break;
                case TileType.AllianceFortress:
                    m_FortressData = DB.DBManager.inst.DB_AllianceFortress.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.AllianceWarehouse:
                    m_WareHouseData = DB.DBManager.inst.DB_AllianceWarehouse.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.AllianceSuperMine:
                    m_SuperMineData = DB.DBManager.inst.DB_AllianceSuperMine.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.AlliancePortal:
                    m_PortalData = DB.DBManager.inst.DB_AlliancePortal.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.AllianceHospital:
                    m_HospitalData = DB.DBManager.inst.DB_AllianceHospital.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.AllianceTemple:
                    m_TempleData = DB.DBManager.inst.DB_AllianceTemple.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.WorldBoss:
                    m_WorldBossData = DB.DBManager.inst.DB_WorldBossDB.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.KingdomBoss:
                    m_KingdomBossData = DB.DBManager.inst.DB_KingdomBossDB.Get(ResourceId);
                    regenerate = true;
                    break;
                case TileType.WonderTower:
                    // Wonder towers are found by resource ID and kingdom, and the wonder by
                    // kingdom alone.
                    m_WonderTowerData = DB.DBManager.inst.DB_WonderTower.Get(ResourceId, Location.K);
                    regenerate = true;
                    break;
                case TileType.Wonder:
                    m_WonderData = DB.DBManager.inst.DB_Wonder.Get(Location.K);
                    regenerate = true;
                    break;
                case TileType.Digsite:
                    m_DigSiteData = DB.DBManager.inst.DB_DigSite.Get(ResourceId);
                    regenerate = true;
                    break;
                default:
                    regenerate = true;
                    break;
            }
        }

        if (ht.ContainsKey("scout_info"))
        {
            m_ScoutCacheData = new ScoutCacheData();
            m_ScoutCacheData.Decode(ht["scout_info"] as Hashtable);
        }
        else
        {
            // An update without scout_info drops the cached scout report.
            m_ScoutCacheData = null;
        }

        // A tile that is still a city does not wait out the city delay.
        WasCity &= m_Type != TileType.City;

        if (regenerate)
        {
            Regenerate();
        }

        // The UI is refreshed even when nothing was regenerated, so changed values such as Level
        // or Value still show.
        OnUpdate();
    }

    private void Regenerate()
    {
        // Pending timers are stopped first, so only one delayed path can run at a time.
        if (m_AttackCoroutine != null)
            Utils.StopCoroutine(m_AttackCoroutine);
        if (m_DeathCoroutine != null)
            Utils.StopCoroutine(m_DeathCoroutine);
        if (m_TeleportCoroutine != null)
            Utils.StopCoroutine(m_TeleportCoroutine);
        m_AttackCoroutine = m_DeathCoroutine = m_TeleportCoroutine = null;

        // A monster that became something else plays its Kill after 10 seconds. After 5 more
        // seconds (15 in all) the flag is cleared and the tile rebuilds. The monster check comes
        // before the city check.
        if (WasMonster && !IsMonster)
        {
            m_AttackCoroutine = Utils.ExecuteInSecs(10, () => 
            { 
                m_AttackCoroutine = null;
                Kill();

                m_DeathCoroutine = Utils.ExecuteInSecs(5, () => 
                {
                    m_DeathCoroutine = null;
                    WasMonster = false;
                    InternalRegenerate();
                });
            });
        }
        else if (WasCity)
        {
            // A city that left waits 3 seconds before the tile rebuilds.
            m_TeleportCoroutine = Utils.ExecuteInSecs(3.0f, () =>
            {
                m_TeleportCoroutine = null;
                WasCity = false;
                InternalRegenerate();
            });
        }
        else
        {
            InternalRegenerate();
        }
    }

    private void InternalRegenerate()
    {
        // Does nothing before the first Show, because there is no view to rebuild yet. Show
        // refreshes the UI and reapplies the viewport check.
        if (m_TileView != null)
        {
            Magic.Hide();
            m_TileView.Hide();
            Show();
        }
    }

    private void OnUpdate()
    {
        if (m_TileView != null)
            m_TileView.UpdateUI();

        // The border colour depends on tile data, so it is refreshed with the view.
        if (m_FortressView != null)
            m_FortressView.UpdateZoneBorderColor();
    }

    public void UpdateUI()
    {
        OnUpdate();
    }

    public bool IsResourceType
    {
        // Camp is not counted here, even though UpdateServerData groups it with the resource
        // types.
        get { return TileType == TileType.Resource1 || TileType == TileType.Resource2 || TileType == TileType.Resource3 || TileType == TileType.Resource4 || TileType == TileType.PitMine; }
    }

    public bool IsTerrainType
    {
        get { return TileType == TileType.None || TileType == TileType.Terrain || TileType == TileType.StaticTerrain; }
    }

    #region Battle Actions
    public void ResetMonster()
    {
        // Battle actions go to the view and do nothing while there is none.
        if (m_TileView != null)
            m_TileView.ResetMonster();
    }

    public void AddAttacker(long marchId)
    {
        if (m_TileView != null)
            m_TileView.AddAttacker(marchId);
    }

    public void RemoveAttacker(long marchId)
    {
        if (m_TileView != null)
            m_TileView.RemoveAttacker(marchId);
    }

    public void Kill()
    {
        if (m_TileView != null)
            m_TileView.Kill();
    }
    #endregion

    public void BuildZoneBorderMesh(DB.ZoneBorderData borderData)
    {
        // The border view is created on first use. OnDestroyFortress disposes it and sets it to
        // null, and Reset calls OnDestroyFortress.
        if (m_FortressView == null)
            m_FortressView = new PVPFortressBorder();

        m_FortressView.BuildZoneBorderMesh(borderData);
    }

    public void OnDestroyFortress()
    {
        if (m_FortressView != null)
            m_FortressView.Dispose();

        m_FortressView = null;
    }
}
