/*
 * Manages the on-screen pieces of one world map tile: the tile prefab, an optional banner and
 * indicator, and pooled visual effects for city state, peace shield and kingdom borders. Show
 * starts asynchronous spawns for whatever is missing. Each load callback then places its object,
 * refreshes its UI and assigns a sorting layer. Hide destroys or cancels everything and resets the
 * tracked state. Sorting layers come from the tile's vertical position relative to the viewport,
 * mapped to one of 33 named layers resolved once in the static constructor. Monster events, UI
 * refreshes and effect updates act only once the tile prefab has loaded.
 */
using UnityEngine;

/// <summary>
/// pvp世界格子
/// </summary>
public class PVPTile : ISortingLayerCalculator
{
    /// <summary>
    /// Prefab paths for the pooled effects; m_VFXPaths lists them in the same order as the
    /// VisualEffect values, so a slot number indexes both arrays.
    /// </summary>
    private const string SMOKE_EFFECT = "Prefab/VFX/fx_smoke";

    private const string FIRE_EFFECT = "Prefab/VFX/fx_shibai_fire";

    private const string BORDER_HORIZIONAL_EFFECT = "Prefab/VFX/fx_border_fire_horizional";

    private const string BORDER_VERTICAL_EFFECT = "Prefab/VFX/fx_border_fire_vertical";

    private const string PEACE_SHIELD_EFFECT = "Prefab/VFX/fx_shield";

    /// <summary>
    /// Slot numbers for this tile's effects; each value indexes m_VFXHandles and m_VFXPaths, which
    /// both hold five entries, one per value before COUNT.
    /// </summary>
    private enum VisualEffect
    {
        SMOKE = 0,
        FIRE,
        BORDER_HORIZIONAL,
        BORDER_VERTICAL,
        PEACE_SHIELD,
        COUNT
    }

    /// <summary>
    /// Index 0 is the fallback layer; indices 1 to 32 map to Layer0 to Layer31, so a computed index
    /// of 5 selects "Layer4".
    /// </summary>
    private static string[] SORTING_LAYER_NAMES = new string[]{
        "Default", "Layer0", "Layer1", "Layer2", "Layer3", "Layer4", "Layer5", "Layer6",
        "Layer7", "Layer8", "Layer9", "Layer10", "Layer11", "Layer12", "Layer13", "Layer14",
        "Layer15", "Layer16", "Layer17", "Layer18", "Layer19", "Layer20", "Layer21", "Layer22",
        "Layer23", "Layer24", "Layer25", "Layer26", "Layer27", "Layer28", "Layer29", "Layer30",
        "Layer31"
    };

    /// <summary>
    /// Filled by the static constructor with the ID of the name at the same index.
    /// </summary>
    private static int[] SORTING_LAYER_IDS;

    private static int SORTING_LAYER_COUNT = 0;

    /// <summary>
    /// Data describing this tile; set once in the constructor and read by every spawn, placement
    /// and UI step.
    /// </summary>
    private TileData m_TileData;

    /// <summary>
    /// Loaded tile prefab component; null until OnTileAssetLoaded runs and again after Hide, which
    /// is why most methods check it first.
    /// </summary>
    private PVETile m_TileAsset;

    private SpriteBanner m_Banner;

    private SpriteIndicator m_Indicator;

    /// <summary>
    /// Pending spawn requests; each is non-null only while its load is in flight, so
    /// GenerateOnDemand never starts a second spawn for the same piece.
    /// </summary>
    private PrefabSpawnRequestEx m_TileAssetRequest;

    private PrefabSpawnRequestEx m_BannerRequest;

    private PrefabSpawnRequestEx m_IndicatorRequest;

    /// <summary>
    /// Effect handle per VisualEffect slot, with -1 meaning nothing is playing in that slot.
    /// </summary>
    private long[] m_VFXHandles = new long[] { -1, -1, -1, -1, -1 };

    /// <summary>
    /// Index into the sorting layer tables, recomputed from screen position whenever the asset is
    /// present.
    /// </summary>
    private int m_SortingLayerIndex = 0;

    /// <summary>
    /// Last city state and peace shield job applied to effects; UpdateVFX rebuilds the effects only
    /// when either differs from the city record.
    /// </summary>
    private DB.CityData.State m_CurrentState = DB.CityData.State.normal;

    private long m_PeaceShieldJobId = 0;

    private static string[] m_VFXPaths = new string[] { SMOKE_EFFECT, FIRE_EFFECT, BORDER_HORIZIONAL_EFFECT, BORDER_VERTICAL_EFFECT, PEACE_SHIELD_EFFECT };

    /// <summary>
    /// 初始化
    /// </summary>
    public PVPTile(TileData tileData)
    {
        m_TileData = tileData;
    }

    /// <summary>
    /// Resolves every layer name to its ID once, before any instance uses the tables, so
    /// GetSortingLayerID is a plain array lookup.
    /// </summary>
    static PVPTile()
    {
        SORTING_LAYER_COUNT = SORTING_LAYER_NAMES.Length;
        SORTING_LAYER_IDS = new int[SORTING_LAYER_COUNT];
        for (int i = 0; i < SORTING_LAYER_COUNT; ++i)
        {
            SORTING_LAYER_IDS[i] = SortingLayer.NameToID(SORTING_LAYER_NAMES[i]);
        }
    }

    /// <summary>
    /// 获取地格资源
    /// </summary>
    public PVETile TileAsset
    {
        get { return m_TileAsset; }
    }

    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        // Spawning is only requested here. The layer updates below act on pieces that are already
        // loaded, while pieces still loading get their layer in their own callbacks.
        GenerateOnDemand();
        UpdateSortingLayerIndex();
        UpdateSortingLayerAsset();
        UpdateSortingLayerBanner();
        UpdateSortingLayerIndicator();
        UpdateSortingLayerVFX();
    }

    /// <summary>
    /// 获取Tile Data
    /// </summary>
    public TileData TileData
    {
        get { return m_TileData; }
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        // Live objects are handed back through the prefab manager and the fields cleared, so a
        // later Show spawns them again.
        if (m_Banner != null)
        {
            PrefabManagerEx.Instance.Destroy(m_Banner.gameObject);
            m_Banner = null;
        }
        if (m_Indicator != null)
        {
            PrefabManagerEx.Instance.Destroy(m_Indicator.gameObject);
            m_Indicator = null;
        }
        if (m_TileAsset != null)
        {
            PrefabManagerEx.Instance.Destroy(m_TileAsset.gameObject);
            m_TileAsset = null;
        }
        // A pending request is flagged as cancelled and forgotten, so the next Show can issue a
        // fresh one.
        if (m_BannerRequest != null)
        {
            m_BannerRequest.cancel = true;
            m_BannerRequest = null;
        }
        if (m_IndicatorRequest != null)
        {
            m_IndicatorRequest.cancel = true;
            m_IndicatorRequest = null;
        }
        if (m_TileAssetRequest != null)
        {
            m_TileAssetRequest.cancel = true;
            m_TileAssetRequest = null;
        }
        // Every effect slot is stopped; the sentinel check in StopCurrentEffect makes this a no-op
        // for empty slots.
        StopCurrentEffect(VisualEffect.SMOKE);
        StopCurrentEffect(VisualEffect.FIRE);
        StopCurrentEffect(VisualEffect.BORDER_HORIZIONAL);
        StopCurrentEffect(VisualEffect.BORDER_VERTICAL);
        StopCurrentEffect(VisualEffect.PEACE_SHIELD);

        // Resetting the cached city state and shield job to their defaults makes the next
        // UpdateVFX compare against a clean baseline. A burning or shielded city therefore replays
        // its effect after being shown again, while a normal, unshielded city matches the defaults
        // and plays nothing.
        m_SortingLayerIndex = 0;
        m_CurrentState = DB.CityData.State.normal;
        m_PeaceShieldJobId = 0;
    }

    /// <summary>
    /// 重置怪物状态
    /// </summary>
    public void ResetMonster()
    {
        // The search includes inactive children, so every MonsterAnimEvent under the prefab is
        // reset; before the prefab loads the call does nothing.
        if (m_TileAsset != null)
        {
            MonsterAnimEvent[] events = m_TileAsset.GetComponentsInChildren<MonsterAnimEvent>(true);
            for (int i = 0; i < events.Length; ++i)
            {
                events[i].Reset();
            }
        }
    }

    /// <summary>
    /// 添加攻击者
    /// </summary>
    public void AddAttacker(long marchId)
    {
        // Forwards the march ID to every monster event under the prefab, active or not; calls made
        // before the prefab loads are not remembered.
        if (m_TileAsset != null)
        {
            MonsterAnimEvent[] events = m_TileAsset.GetComponentsInChildren<MonsterAnimEvent>(true);
            for (int i = 0; i < events.Length; ++i)
            {
                events[i].AddAttacker(marchId);
            }
        }
    }

    /// <summary>
    /// 移除攻击者
    /// </summary>
    public void RemoveAttacker(long marchId)
    {
        // Mirrors AddAttacker over the same set of monster events.
        if (m_TileAsset != null)
        {
            MonsterAnimEvent[] events = m_TileAsset.GetComponentsInChildren<MonsterAnimEvent>(true);
            for (int i = 0; i < events.Length; ++i)
            {
                events[i].RemoveAttacker(marchId);
            }
        }
    }

    /// <summary>
    /// 杀死事件
    /// </summary>
    public void Kill()
    {
        // Sends the kill to every monster event in the prefab, including inactive ones.
        if (m_TileAsset != null)
        {
            MonsterAnimEvent[] events = m_TileAsset.GetComponentsInChildren<MonsterAnimEvent>(true);
            for (int i = 0; i < events.Length; ++i)
            {
                events[i].Kill();
            }
        }
    }

    /// <summary>
    /// 更新UI
    /// </summary>
    public void UpdateUI()
    {
        // Refreshes the banner, the indicator and the tile asset, the last also updating the
        // spell-able twinkle; each step skips pieces that have not loaded.
        UpdateBannerUI();
        UpdateIndicatorUI();
        UpdateTileAssetUI();
    }

    /// <summary>
    /// Keeps at most one Twinkler on the prefab that matches the tile's spell-able state, using two
    /// passes. The first pass removes a Twinkler whose mode no longer fits, or any Twinkler for
    /// SpellAbleNone. The second pass adds one with the required mode if none is left. For example,
    /// a DARK twinkler is destroyed in pass one when the state turns SpellAbleTrue, and a LOOP one
    /// replaces it in pass two.
    /// </summary>
    protected void UpdateSpellAbleUI()
    {
        if (m_TileAsset != null)
        {
            Twinkler twinkler = m_TileAsset.GetComponent<Twinkler>();
            switch (m_TileData.CurrentSpellAbleState)
            {
                case TileData.SpellAbleState.SpellAbleNone:
                    {
                        if (twinkler)
                        {
                            // DestroyImmediate removes the component at once, and Unity's boolean
                            // test then treats the destroyed reference as false, so the second
                            // pass sees no Twinkler and can add a new one.
                            Object.DestroyImmediate(twinkler);
                        }
                    }
                    break;
                case TileData.SpellAbleState.SpellAbleFalse:
                    {
                        if (twinkler && twinkler.CurrentMode != Twinkler.Mode.DARK)
                        {
                            Object.DestroyImmediate(twinkler);
                        }
                    }
                    break;
                case TileData.SpellAbleState.SpellAbleTrue:
                    {
                        if (twinkler && twinkler.CurrentMode != Twinkler.Mode.LOOP)
                        {
                            Object.DestroyImmediate(twinkler);
                        }
                    }
                    break;
            }

            switch (m_TileData.CurrentSpellAbleState)
            {
                case TileData.SpellAbleState.SpellAbleNone:
                    break;
                case TileData.SpellAbleState.SpellAbleFalse:
                    {
                        if (!twinkler)
                        {
                            twinkler = m_TileAsset.gameObject.AddComponent<Twinkler>();
                            twinkler.Twinkle(Twinkler.Mode.DARK);
                        }
                    }
                    break;
                case TileData.SpellAbleState.SpellAbleTrue:
                    {
                        if (!twinkler)
                        {
                            twinkler = m_TileAsset.gameObject.AddComponent<Twinkler>();
                            twinkler.Twinkle(Twinkler.Mode.LOOP);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// 更新视觉特效
    /// </summary>
    public void UpdateVFX()
    {
        // Only city tiles with a loaded prefab get state effects; the city record is looked up by
        // the tile's city ID.
        if (m_TileAsset != null && m_TileData != null && m_TileData.TileType == TileType.City)
        {
            DB.CityData cityData = DB.DBManager.inst.DB_City.Get(m_TileData.CityID);
            if (cityData != null)
            {
                // Effects are rebuilt only on change, which keeps repeated calls from restarting
                // effects that are already running.
                if (cityData.state != m_CurrentState || m_PeaceShieldJobId != cityData.peaceShieldJobId)
                {
                    m_CurrentState = cityData.state;
                    m_PeaceShieldJobId = cityData.peaceShieldJobId;

                    // All three state effects are stopped first, so at most one of them is active
                    // after the switch.
                    StopCurrentEffect(VisualEffect.PEACE_SHIELD);
                    StopCurrentEffect(VisualEffect.SMOKE);
                    StopCurrentEffect(VisualEffect.FIRE);

                    // A non-zero peace shield job takes priority, so a shielded burning city shows
                    // only the shield.
                    if (cityData.peaceShieldJobId != 0)
                    {
                        PlayEffect(VisualEffect.PEACE_SHIELD, m_TileAsset.transform);
                    }
                    else
                    {
                        // States other than onfire and smoke leave the city with no state effect.
                        if (cityData.state == DB.CityData.State.onfire)
                        {
                            PlayEffect(VisualEffect.FIRE, m_TileAsset.transform);
                        }
                        else if (cityData.state == DB.CityData.State.smoke)
                        {
                            PlayEffect(VisualEffect.SMOKE, m_TileAsset.transform);
                        }
                    }
                }

                // Runs on every call that finds a city record, so effects follow the tile's
                // current sorting layer even when nothing changed.
                UpdateSortingLayerVFX();
            }
        }
    }

    /// <summary>
    /// 按需求生成地图对应地格
    /// </summary>
    private void GenerateOnDemand()
    {
        if (m_TileData == null)
        {
            return;
        }
        // A spawn starts only when the piece is neither loaded nor pending. If GenerateTileAsset
        // returns null, for example because config data is missing, the request stays null and the
        // next Show tries again.
        if (null == m_TileAsset && m_TileAssetRequest == null)
        {
            m_TileAssetRequest = GenerateTileAsset(m_TileData, OnTileAssetLoaded);
        }
        // Banners and indicators are skipped for tiles using a reference. Both are parented under
        // the map's Bannar transform, not under the tile asset.
        if (null == m_Banner && null == m_BannerRequest && SpriteBanner.CanHaveBanner(m_TileData.TileType) && !m_TileData.UseReference)
        {
            m_BannerRequest = GenerateTileAssetByName(GetBannerSpriteName(m_TileData.TileType, m_TileData.Level), PVPSystem.Instance.Map.Bannar, OnBannerLoaded);
        }
        if (null == m_Indicator && null == m_IndicatorRequest && ResSpriteIndicator.CanHaveIndicator(m_TileData) && !m_TileData.UseReference)
        {
            m_IndicatorRequest = GenerateTileAssetByName("PVPSpriteIndicator", PVPSystem.Instance.Map.Bannar, OnIndicatorLoaded);
        }
    }

    /// <summary>
    /// 地格横幅装载完成
    /// </summary>
    private void OnBannerLoaded(GameObject go, object userData)
    {
        // Cleared before the object check, so a failed load leaves the banner free to be requested
        // again by the next Show.
        m_BannerRequest = null;
        if (go)
        {
            // Placed at the tile's position relative to the parent given at spawn time.
            go.transform.localPosition = m_TileData.Position;
            go.transform.localScale = Vector3.one;

            // The sorting layer is assigned here because Show may have run before this object
            // existed.
            m_Banner = go.GetComponent<SpriteBanner>();
            UpdateBannerUI();
            UpdateSortingLayerBanner();
        }
    }

    /// <summary>
    /// 更新横幅UI
    /// </summary>
    private void UpdateBannerUI()
    {
        if (m_Banner != null)
        {
            m_Banner.UpdateUI(m_TileData);
        }
    }

    /// <summary>
    /// Follows the same flow as OnBannerLoaded for the indicator: clear the request, place the
    /// object, then refresh its UI and sorting layer.
    /// </summary>
    private void OnIndicatorLoaded(GameObject go, object userData)
    {
        m_IndicatorRequest = null;
        if (go)
        {
            go.transform.localPosition = m_TileData.Position;
            go.transform.localScale = Vector3.one;

            m_Indicator = go.GetComponent<SpriteIndicator>();
            UpdateIndicatorUI();
            UpdateSortingLayerIndicator();
        }
    }

    /// <summary>
    /// 更新指示器UI
    /// </summary>
    private void UpdateIndicatorUI()
    {
        if (m_Indicator != null)
        {
            m_Indicator.UpdateUI(m_TileData);
        }
    }

    /// <summary>
    /// 地格资源装载完成
    /// </summary>
    private void OnTileAssetLoaded(GameObject go, object userData)
    {
        // Cleared first so that a failed load can be retried by the next Show.
        m_TileAssetRequest = null;
        if (go)
        {
            go.transform.localPosition = m_TileData.Position;
            go.transform.localScale = Vector3.one;
            m_TileAsset = go.GetComponent<PVETile>();

            // The user data passed at spawn time selects which monster model to build. Each branch
            // uses the first PVEMonsterTile found among the prefab's children, including inactive
            // ones, so monster prefabs need at least one.
            WorldEncounterData worldEncounterData = userData as WorldEncounterData;
            if (worldEncounterData != null)
            {
                PVEMonsterTile pveMonsterTile = go.GetComponentsInChildren<PVEMonsterTile>(true)[0];
                pveMonsterTile.CreateModel(worldEncounterData.type, null, null);
            }

            FestivalVisitInfo festivalVisitInfo = userData as FestivalVisitInfo;
            if (festivalVisitInfo != null)
            {
                PVEMonsterTile pveMonsterTile = go.GetComponentsInChildren<PVEMonsterTile>(true)[0];
                pveMonsterTile.CreateModel(festivalVisitInfo.type, null, null);
            }

            // Boss tiles resolve their model type through static config by config ID; with no
            // config entry, the prefab is kept without a model.
            DB.WorldBossData worldBossData = userData as DB.WorldBossData;
            if (worldBossData != null)
            {
                WorldBossStaticInfo info = ConfigManager.inst.DB_WorldBoss.GetData(worldBossData.configId);
                if (info != null)
                {
                    PVEMonsterTile pveMonsterTile = go.GetComponentsInChildren<PVEMonsterTile>(true)[0];
                    pveMonsterTile.CreateModel(info.Type, null, null);
                }
            }

            DB.KingdomBossData kingdomBossData = userData as DB.KingdomBossData;
            if (kingdomBossData != null)
            {
                KingdomBossStaticInfo info = ConfigManager.inst.DB_KingdomBoss.GetItem(kingdomBossData.configId);
                if (info != null)
                {
                    PVEMonsterTile pveMonsterTile = go.GetComponentsInChildren<PVEMonsterTile>(true)[0];
                    pveMonsterTile.CreateModel(info.Type, null, null);
                }
            }

            // The sorting index can only be computed once the asset exists, because it needs the
            // asset's ySize; UpdateSortingLayerAsset then applies that index to the prefab.
            GenerageKingdomBorderVisualEffects();
            UpdateSortingLayerIndex();
            UpdateSortingLayerAsset();
            UpdateVFX();
            UpdateTileAssetUI();
        }
    }

    /// <summary>
    /// Refreshes the prefab's own UI when it is loaded; the spell-able twinkle update does its own
    /// null check.
    /// </summary>
    private void UpdateTileAssetUI()
    {
        if (m_TileAsset != null)
        {
            m_TileAsset.UpdateUI(m_TileData);
        }
        UpdateSpellAbleUI();
    }

    /// <summary>
    /// 生成国家边境视觉特效
    /// </summary>
    private void GenerageKingdomBorderVisualEffects()
    {
        // Border fire is drawn unconditionally on tiles whose Location.Y or Location.X is 0.
        // Elsewhere it is drawn only where the neighbouring world cell in +Y or +X has no active
        // kingdom.
        WorldCoordinate wc = m_TileData.WorldLocation;
        if (m_TileData.Location.Y == 0)
        {
            PlayEffect(VisualEffect.BORDER_HORIZIONAL, m_TileAsset.transform);
        }
        else
        {
            // For the inner bottom border, the effect is moved by -150 in x and -75 in y from
            // where PlayEffect placed it.
            if (ShouldDrawBottomBorder(wc))
            {
                PlayEffect(VisualEffect.BORDER_HORIZIONAL, m_TileAsset.transform);
                IVfx vfx = GetVfx(VisualEffect.BORDER_HORIZIONAL);
                if (null != vfx)
                {
                    Vector3 pos = vfx.gameObject.transform.localPosition;
                    pos.x -= 150.0f;
                    pos.y -= 75.0f;
                    vfx.gameObject.transform.localPosition = pos;
                }
            }
            else
            {
                // Stopping here clears a border left from an earlier load when the neighbour has
                // since become active.
                StopCurrentEffect(VisualEffect.BORDER_HORIZIONAL);
            }
        }

        if (m_TileData.Location.X == 0)
        {
            PlayEffect(VisualEffect.BORDER_VERTICAL, m_TileAsset.transform);
        }
        else
        {
            // Same check in +X; the shift here is +150 in x and +75 in y, the mirror of the bottom
            // border.
            if (ShouldDrawRightBorder(wc))
            {
                PlayEffect(VisualEffect.BORDER_VERTICAL, m_TileAsset.transform);
                IVfx vfx = GetVfx(VisualEffect.BORDER_VERTICAL);
                if (null != vfx)
                {
                    Vector3 pos = vfx.gameObject.transform.localPosition;
                    pos.x += 150.0f;
                    pos.y += 75.0f;
                    vfx.gameObject.transform.localPosition = pos;
                }
            }
            else
            {
                StopCurrentEffect(VisualEffect.BORDER_VERTICAL);
            }
        }

        // Applies the current sorting index to the border effects just created.
        UpdateSortingLayerVFX();
    }

    /// <summary>
    /// 是否要绘制右边边境
    /// </summary>
    private bool ShouldDrawRightBorder(WorldCoordinate worldLocation)
    {
        // Steps one cell in X; the border is drawn when that cell has no active kingdom.
        ++worldLocation.X;
        return !m_TileData.Container.MapData.IsKingdomActiveAt(worldLocation);
    }

    private bool ShouldDrawBottomBorder(WorldCoordinate worldLocation)
    {
        // Steps one cell in Y, with the same rule as ShouldDrawRightBorder.
        ++worldLocation.Y;
        return !m_TileData.Container.MapData.IsKingdomActiveAt(worldLocation);
    }

    private IVfx GetVfx(VisualEffect slot)
    {
        // For an empty slot, the -1 handle is passed to the manager.
        return VfxManager.Instance.GetVfxByGuid(m_VFXHandles[(int)slot]);
    }

    private void UpdateSortingLayerIndex()
    {
        // Needs both the prefab, for its ySize, and the tile data; otherwise the previous index is
        // kept.
        if (m_TileAsset != null && m_TileData != null)
        {
            m_SortingLayerIndex = CalculateSortingLayerIndex(m_TileData.Container.Viewport, m_TileData.Position.y, m_TileAsset.ySize, m_TileData.Container.MapData);
        }
    }

    public int GetSortingLayerID()
    {
        // Recomputes the index on each call so the ID follows the latest viewport; indices outside
        // the table give 0.
        UpdateSortingLayerIndex();
        return GetSortingLayerID(m_SortingLayerIndex);
    }

    public string GetSortingLayerName()
    {
        UpdateSortingLayerIndex();
        return GetSortingLayerName(m_SortingLayerIndex);
    }

    private void UpdateSortingLayerVFX()
    {
        // Walks all five handles, including empty ones, and sets the layer name only on live
        // effects that carry a RendererSortingLayerIdModifier.
        for (int i = 0; i < m_VFXHandles.Length; ++i)
        {
            IVfx vfx = VfxManager.Instance.GetVfxByGuid(m_VFXHandles[i]);
            if (vfx != null && vfx.IsAlive)
            {
                RendererSortingLayerIdModifier rendererSortingLayerIdModifier = vfx.gameObject.GetComponentInChildren<RendererSortingLayerIdModifier>();
                if (null != rendererSortingLayerIdModifier)
                {
                    rendererSortingLayerIdModifier.SortingLayerName = GetSortingLayerName(m_SortingLayerIndex);
                }
            }
        }
    }

    /// <summary>
    /// 更新地格资源的排序层
    /// </summary>
    private void UpdateSortingLayerAsset()
    {
        if (null != m_TileAsset)
        {
            // Passes this tile as the ISortingLayerCalculator, so the prefab can take its layer
            // from this object.
            m_TileAsset.SetSortingLayerID(this);
        }
    }

    /// <summary>
    /// 更新横幅的排序层
    /// </summary>
    private void UpdateSortingLayerBanner()
    {
        if (null != m_Banner)
        {
            // Same hand-off as for the tile asset, so the banner uses this tile's sorting layer.
            m_Banner.SetSortingLayerID(this);
        }
    }

    private void UpdateSortingLayerIndicator()
    {
        if (null != m_Indicator)
        {
            m_Indicator.SetSortingLayerID(this);
        }
    }

    /// <summary>
    /// 获取对应地格的横幅
    /// </summary>
    private string GetBannerSpriteName(TileType type, int level)
    {
        // Maps a tile type to a banner prefab name; types not listed return an empty string.
        switch (type)
        {
            case TileType.City:
                {
                    return "PVPCityBanner";
                }
            case TileType.Resource1:
            case TileType.Resource2:
            case TileType.Resource3:
            case TileType.Resource4:
                {
                    return "PVPResourceBanner";
                }
            case TileType.PitMine:
                {
                    // rare resource level >= 4
                    return level < 4 ? "PVPResourceBanner" : "PVPSupperPitMineBanner";
                }
            case TileType.Camp:
                {
                    return "PVPCampBanner";
                }
            case TileType.Encounter:
            case TileType.GveCamp:
            case TileType.EventVisitNPC:
                {
                    return "PVPEncounterBanner";
                }
            case TileType.AllianceFortress:
                {
                    return "PVPFortressBanner";
                }
            case TileType.AllianceWarehouse:
                {
                    return "PVPStoreHouseBanner";
                }
            case TileType.AllianceSuperMine:
                {
                    return "PVPSuperMineBanner";
                }
            case TileType.AlliancePortal:
                {
                    return "PVPPortalBanner";
                }
            case TileType.AllianceHospital:
                {
                    return "PVPHospitalBanner";
                }
            case TileType.AllianceTemple:
                {
                    return "PVPTempleBanner";
                }
            case TileType.KingdomBoss:
                {
                    return "PVPKingdomBossBanner";
                }
            case TileType.WorldBoss:
                {
                    return "PVPWorldBossBanner";
                }
            case TileType.Wonder:
                {
                    return "PVPWonderBanner";
                }
            case TileType.WonderTower:
                {
                    return "PVPWonderTowerBanner";
                }
            case TileType.Digsite:
                {
                    return "PVPDigsiteBanner";
                }
        }
        return string.Empty;
    }

    /// <summary>
    /// 生成地格资源
    /// </summary>
    private PrefabSpawnRequestEx GenerateTileAsset(TileData tile, PrefabSpawnRequestCallback callback)
    {
        // Returns null when the PVP system is unavailable; the caller leaves its request null and
        // tries again on the next Show.
        if (!PVPSystem.Instance.IsAvailable)
        {
            return null;
        }

        // Reference tiles get a blank terrain prefab before any type-specific choice is made.
        if (tile.UseReference)
        {
            return GenerateTileAssetByName("tiles_blank", PVPSystem.Instance.Map.Terrains, callback);
        }
        TileType type = tile.TileType;
        // Relies on enum order. WonderFort and every later type use the map's default asset table,
        // keyed by the type's integer value, and fall back to "tiles_unknown" when the entry is
        // missing or empty.
        if (type >= TileType.WonderFort)
        {
            string assetName = string.Empty;
            m_TileData.Container.MapData.DefaultAssets.TryGetValue((int)type, out assetName);
            assetName = string.IsNullOrEmpty(assetName) ? "tiles_unknown" : assetName;
            return GenerateTileAssetByName(assetName, PVPSystem.Instance.Map.Wonders, callback);
        }
        // Monster-like types pass their data record as user data, which OnTileAssetLoaded reads to
        // build the model; a missing record returns null, so nothing is spawned.
        if (type == TileType.Encounter)
        {

            WorldEncounterData worldEncounterData = ConfigManager.inst.DB_WorldEncount.GetData(tile.ResourceId);
            if (worldEncounterData != null)
            {
                return GenerateTileAssetByName("MONSTER_TEST_0", PVPSystem.Instance.Map.Monsters, callback, worldEncounterData);
            }
            return null;
        }

        if (type == TileType.WorldBoss)
        {
            DB.WorldBossData userData = DB.DBManager.inst.DB_WorldBossDB.Get(tile.ResourceId);
            if (userData != null)
            {
                return GenerateTileAssetByName("WORLD_BOSS", PVPSystem.Instance.Map.Monsters, callback, userData);
            }
            return null;
        }

        if (type == TileType.KingdomBoss)
        {
            DB.KingdomBossData userData = DB.DBManager.inst.DB_KingdomBossDB.Get(tile.ResourceId);
            if (userData != null)
            {
                return GenerateTileAssetByName("WORLD_BOSS", PVPSystem.Instance.Map.Monsters, callback, userData);
            }
            return null;
        }

        if (type == TileType.EventVisitNPC)
        {
            FestivalVisitInfo festivalVisitInfo = ConfigManager.inst.DB_FestivalVisit.GetData(tile.ResourceId);
            if (festivalVisitInfo != null)
            {
                return GenerateTileAssetByName("MONSTER_TEST_0", PVPSystem.Instance.Map.Monsters, callback, festivalVisitInfo);
            }
            return null;
        }

        if (type == TileType.GveCamp)
        {
            return GenerateTileAssetByName("tiles_gve_camp", PVPSystem.Instance.Map.Wonders, callback);
        }

        if (type == TileType.Digsite)
        {
            return GenerateTileAssetByName("tiles_digsite", PVPSystem.Instance.Map.Resources, callback);
        }

        // A city whose record is missing drops out of this chain to the final spawn by tile ID
        // under the map root.
        if (type == TileType.City)
        {
            DB.CityData cityData = DB.DBManager.inst.DB_City.Get(tile.CityID);
            if (cityData != null)
            {
                // Stronghold level L picks prefab L-1, clamped to the table. Level 1 and level 0
                // both give index 0, and with 10 prefab names, level 15 gives index 9.
                int strongholdLevel = Mathf.Min(Mathf.Max(0, cityData.buildings.level_stronghold - 1), MapUtils.CityPrefabNames.Length - 1);
                return GenerateTileAssetByName(MapUtils.CityPrefabNames[strongholdLevel], PVPSystem.Instance.Map.Cities, callback);
            }
        }
        else if (type == TileType.AllianceFortress)
        {
            AllianceBuildingStaticInfo configInfo = ConfigManager.inst.DB_AllianceBuildings.Get(tile.FortressData.ConfigId);
            return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(configInfo.type), PVPSystem.Instance.Map.Fortress, callback);
        }
        else if (type == TileType.AllianceWarehouse)
        {
            return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(2), PVPSystem.Instance.Map.Fortress, callback);
        }
        else if (type == TileType.AlliancePortal)
        {
            return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(7), PVPSystem.Instance.Map.Fortress, callback);
        }
        else if (type == TileType.AllianceHospital)
        {
            return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(8), PVPSystem.Instance.Map.Fortress, callback);
        }
        else if (type == TileType.AllianceTemple)
        {
            return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(9), PVPSystem.Instance.Map.Fortress, callback);
        }
        else if (type == TileType.AllianceSuperMine)
        {
            // Without super mine data nothing is spawned.
            if (tile.SuperMineData != null)
            {
                AllianceBuildingStaticInfo configInfo = ConfigManager.inst.DB_AllianceBuildings.Get(tile.SuperMineData.ConfigId);
                return GenerateTileAssetByName(MapUtils.GetAllianceBuildingPrefab(configInfo.type), PVPSystem.Instance.Map.Fortress, callback);
            }
            return null;
        }
        else if (type == TileType.Resource1)
        {
            return GenerateTileAssetByName("tiles_farm_l1_01", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.Resource2)
        {
            return GenerateTileAssetByName("tiles_lumber_l1_01", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.Resource3)
        {
            return GenerateTileAssetByName("tiles_mine_l1_01", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.Resource4)
        {
            return GenerateTileAssetByName("tiles_house_l1_01", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.PitMine)
        {
            // Level 4 and above use the super pit mine prefab, matching the banner choice in
            // GetBannerSpriteName.
            if (tile.Level >= 4)
            {
                return GenerateTileAssetByName("tiles_pit_supper_mine", PVPSystem.Instance.Map.Resources, callback);
            }
            return GenerateTileAssetByName("tiles_pit_mine", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.Camp)
        {
            return GenerateTileAssetByName("tiles_enemycroop_camp", PVPSystem.Instance.Map.Resources, callback);
        }
        else if (type == TileType.StaticTerrain || type == TileType.Mountain || type == TileType.WonderTree)
        {
            return GenerateTileAssetByTileID(tile.TileID, PVPSystem.Instance.Map.Terrains, callback);
        }
        else if (type == TileType.Terrain)
        {
            // With environment display off, plain terrain uses the blank tile instead of its
            // tileset prefab.
            if (SettingManager.Instance.IsEnvironmentOff)
            {
                return GenerateTileAssetByName("tiles_blank", PVPSystem.Instance.Map.Terrains, callback);
            }
            return GenerateTileAssetByTileID(tile.TileID, PVPSystem.Instance.Map.Terrains, callback);
        }
        else if (type == TileType.Water)
        {
            return GenerateTileAssetByTileID(tile.TileID, PVPSystem.Instance.Map.Water, callback);
        }
        // Any other type is spawned from the tileset under the map root.
        return GenerateTileAssetByTileID(tile.TileID, PVPSystem.Instance.Map.transform, callback);
    }

    /// <summary>
    /// 按照标识生成地格资源
    /// </summary>
    private PrefabSpawnRequestEx GenerateTileAssetByTileID(long tileID, Transform parent, PrefabSpawnRequestCallback callback, object userData = null)
    {
        // Also guards against a missing map; a tile ID absent from the tileset yields null rather
        // than a spawn.
        if (!PVPSystem.Instance.IsAvailable || null == PVPSystem.Instance.Map)
        {
            return null;
        }

        TileDefinition tileDefinition = null;
        m_TileData.Container.MapData.Tileset.TryGetValue(tileID, out tileDefinition);

        if (tileDefinition != null)
        {
            return PrefabManagerEx.Instance.SpawnAsync(tileDefinition.PrefabName, parent, callback, userData);
        }
        return null;
    }

    /// <summary>
    /// 按照名称生成地格资源
    /// </summary>
    private static PrefabSpawnRequestEx GenerateTileAssetByName(string name, Transform parent, PrefabSpawnRequestCallback callback, object userData = null)
    {
        // The user data goes through SpawnAsync to the load callback, where OnTileAssetLoaded
        // reads it.
        return PrefabManagerEx.Instance.SpawnAsync(name, parent, callback, userData);
    }

    private void PlayEffect(VisualEffect slot, Transform parent)
    {
        // Stopping first deletes any effect already in the slot, so its handle is not overwritten
        // while the effect still plays.
        StopCurrentEffect(slot);
        m_VFXHandles[(int)slot] = VfxManager.Instance.CreateAndPlay(m_VFXPaths[(int)slot], parent);
    }

    private void StopCurrentEffect(VisualEffect effect)
    {
        // The -1 sentinel marks an empty slot; resetting it after Delete stops the same handle
        // from being deleted twice.
        if (m_VFXHandles[(int)effect] != -1)
        {
            VfxManager.Instance.Delete(m_VFXHandles[(int)effect]);
            m_VFXHandles[(int)effect] = -1;
        }
    }

    /// <summary>
    /// Converts a tile's y position into a layer index, counted in half-tile steps from the
    /// viewport top. With PixelsPerTile.y of 150 the step is 75. For viewport.y 0, tile y -300 and
    /// ySize 1, the result is (300 - 0 - 75 + 75) / 75 + 0.5 = 4.5, truncated to 4; ySize 2 gives
    /// 5.5, so 5. Lower and taller assets land on later layers.
    /// </summary>
    public static int CalculateSortingLayerIndex(Rect viewport, float py, float ySize, DynamicMapData mapData)
    {
        // Both the tile's y and the viewport's y are negated, so the difference grows as the tile
        // sits lower.
        py = -py;
        float offset = 0.5f * mapData.PixelsPerTile.y;
        float yTop = -viewport.y;
        // Adding 0.5 before the int cast rounds non-negative values to the nearest step, while
        // negative values truncate toward zero.
        return (int)((py - yTop - offset + ySize * offset) / offset + 0.5f);
    }

    public static int GetSortingLayerID(int sortingLayerIndex)
    {
        // Out-of-range indices return 0 instead of throwing.
        if (0 <= sortingLayerIndex && sortingLayerIndex < SORTING_LAYER_COUNT)
        {
            return SORTING_LAYER_IDS[sortingLayerIndex];
        }
        return 0;
    }

    public static string GetSortingLayerName(int sortingLayerIndex)
    {
        // Out-of-range indices fall back to "Default", the first name.
        if (0 <= sortingLayerIndex && sortingLayerIndex < SORTING_LAYER_COUNT)
        {
            return SORTING_LAYER_NAMES[sortingLayerIndex];
        }
        return SORTING_LAYER_NAMES[0];
    }
}
