/*
 * Runs the mini map screen as a scene-wide singleton, set in Awake. Init instantiates the prefab,
 * and Open fills a pool with kingdom tiles and calls LoadKingdom. LoadKingdom requests wonder map
 * data for a kingdom and its four neighbours and, on success, lays out a 3 by 3 block of
 * MiniMapController tiles around it. The center tile receives the visibility delegates, the arrows
 * and the camera. The show and hide methods keep their flags here, so each newly loaded center
 * gets the current state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;
using DB;

public class MiniMapSystem : MonoBehaviour {
    /// <summary>
    /// Size of one kingdom tile on the mini map; controller origins and tile positions are
    /// multiples of it.
    /// </summary>
    public static readonly Vector2 Inner = new Vector2(400, 400);
    public static readonly Vector2 Outter = new Vector2(650, 500);

    public const string MINI_MAP_PATH = "Prefab/Kingdom/MiniMap/";
    
    public MiniMapCamera TheCamera;
    public MiniMapLandMark Yourself;
    public MiniMapLandMark Leader;
    public MiniMapLandMark Member;
    public MiniMapLandMark Fortress;

    GameObjectPool m_Pool = new GameObjectPool();
    List<MiniMapController> m_Controllers = new List<MiniMapController>();

    /// <summary>
    /// Set in Awake and cleared in Close, so Instance is null before the prefab from Init wakes and
    /// after Close.
    /// </summary>
    static MiniMapSystem m_Instance;

    /// <summary>
    /// Kept here across kingdom switches and pushed to each new center tile after it loads.
    /// </summary>
    bool m_ShowResource = false;
    bool m_ShowAlliance = false;

    /// <summary>
    /// Point at the current center tile's handlers; LoadKingdom replaces them on every successful
    /// load.
    /// </summary>
    Action<bool> m_ResourceVisiblityChanged;
    Action<bool> m_AllianceVisiblityChanged;


    private void Awake()
    {
        m_Instance = this;
    }

    public static MiniMapSystem Instance
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Instantiating the prefab runs Awake, which sets Instance. The world map data is initialized
    /// only when the wonder list exists but is empty.
    /// </summary>
    public static void Init()
    {
        GameObject prefab = AssetManager.Instance.HandyLoad(MINI_MAP_PATH + "MiniMapSystem", null) as GameObject;
        GameObject.Instantiate(prefab);

        if (WorldMapData.Instance.Wonderlist != null && WorldMapData.Instance.Wonderlist.Count == 0)
        {
            WorldMapData.Instance.Initialize();
        }
    }

    public void Open()
    {
        if (UIManager.inst != null)
        {
            UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.MINI_MAP);
        }

        GameObject kingdomGO = AssetManager.Instance.HandyLoad(MINI_MAP_PATH + "MiniMapKingdom", null) as GameObject;
        // The pool hands out copies of the loaded kingdom prefab as children of this object.
        m_Pool.Initialize( kingdomGO, this.gameObject );

        Coordinate location = PVPSystem.Instance.Map.CurrentKXY;

        // 如果现在在没开通的领地內
        if (!PVPMapData.MapData.IsKingdomActive(location.K))
        {
            // 按屏幕的坐标找领地
            Vector3 pos = PVPMapData.MapData.ConvertTileKXYToPixelPosition(location);
            // For a tile on the X or Y zero edge, the pixel position is shifted by a quarter tile
            // before it is converted back. The kingdom found from the shifted point becomes the
            // map's current coordinate.
            if (location.X == 0)
            {
                pos.x -= PVPMapData.MapData.PixelsPerQuarterTile.x;
            }

            if (location.Y == 0)
            {
                pos.y += PVPMapData.MapData.PixelsPerQuarterTile.y;
            }

            location = PVPMapData.MapData.ConvertPixelPositionToTileKXY(pos);
            PVPSystem.Instance.Map.CurrentKXY = location;
        }

        // The camera click handler and the camera move wait for the callback, which only runs
        // after the wonder data request succeeds.
        LoadKingdom(location.K, () => {
            TheCamera.OnClicked = OnMiniCameraClicked;

            TheCamera.MoveTo(location.X, location.Y);
        });
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so Clear9Slices can still return the
    /// tiles to the pool here.
    /// </summary>
    public void Close()
    {
        GameObject.Destroy(gameObject);
        m_Instance = null;

        Clear9Slices();
    }

    public void Show()
    {
        if (UIManager.inst != null)
        {
            UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.MINI_MAP);
        }

        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void ShowResources()
    {
        m_ShowResource = true;
        PublishResourceVisibilityChangedEvent( m_ShowResource );
    }

    public void HideResources()
    {
        m_ShowResource = false;
        PublishResourceVisibilityChangedEvent(m_ShowResource);
    }

    public void ShowAlliance()
    {
        m_ShowAlliance = true;
        PublishAllianceVisibilityChangedEvent( m_ShowAlliance );
    }

    public void HideAlliance()
    {
        m_ShowAlliance = false;
        PublishAllianceVisibilityChangedEvent(m_ShowAlliance);
    }

    /// <summary>
    /// Both publishers send the stored flag and do nothing until LoadKingdom has set the delegates.
    /// </summary>
    void PublishResourceVisibilityChangedEvent( bool visible )
    {
        if( m_ResourceVisiblityChanged != null )
        {
            m_ResourceVisiblityChanged(m_ShowResource);
        }
    }

    void PublishAllianceVisibilityChangedEvent( bool visible )
    {
        if( m_AllianceVisiblityChanged != null )
        {
            m_AllianceVisiblityChanged(m_ShowAlliance);
        }
    }

    /// <summary>
    /// Closes the mini map before showing the kingdom map. It moves the map to the clicked
    /// coordinate only when PVPSystem reports that it is available.
    /// </summary>
    void OnMiniCameraClicked( Coordinate coordinate )
    {
        Close();

        PVPSystem.Instance.Show(true);
        UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.KINGDOM);

        if( PVPSystem.Instance.IsAvailable )
        {
            PVPSystem.Instance.Map.CurrentKXY = coordinate;
            PVPSystem.Instance.Map.GotoLocation( coordinate, false );
        }
    }

    /// <summary>
    /// Only the non-null kingdoms among the center and its four neighbours go into world_ids. If
    /// the request fails, no tiles are built and the callback never runs.
    /// </summary>
    void LoadKingdom(int kingdomID, Action callback)
    {
        ActiveKingdom center = PVPMapData.MapData.FindKingdomByID(kingdomID);
        ActiveKingdom left = PVPMapData.MapData.FindKingdomByLocation(center.KingdomX - 1, center.KingdomY);
        ActiveKingdom right = PVPMapData.MapData.FindKingdomByLocation(center.KingdomX + 1, center.KingdomY);
        ActiveKingdom top = PVPMapData.MapData.FindKingdomByLocation(center.KingdomX, center.KingdomY + 1);
        ActiveKingdom bottom = PVPMapData.MapData.FindKingdomByLocation(center.KingdomX, center.KingdomY - 1);

        ActiveKingdom[] activeKingdoms = new ActiveKingdom[] { center, left, right, top, bottom };

        ArrayList worldIDs = new ArrayList();

        for (int k = 0; k < activeKingdoms.Length; ++k )
        {
            if( activeKingdoms[k] != null )
            {
                worldIDs.Add( activeKingdoms[k].WorldID );
            }
        }

        Hashtable postData = new Hashtable();
        postData["world_ids"] = worldIDs;

        MessageHub.inst.GetPortByAction("wonder:loadWonderMapData").SendRequest(postData, (bool ret, object data) =>
        {
            if (ret)
            {
                MiniMapController controller = Load9Slices(center.KingdomX, center.KingdomY);
        
                // The handlers are reassigned to the new center, then the stored flags are
                // published so that it matches the current toggles.
                m_ResourceVisiblityChanged = controller.OnResourceVisiblityChanged;
                m_AllianceVisiblityChanged = controller.OnAllianceVisiblityChanged;
        
                PublishResourceVisibilityChangedEvent(m_ShowResource);
                PublishAllianceVisibilityChangedEvent(m_ShowAlliance);
        
                // The center counts as mine when its WorldID equals the kingdom of the player's
                // city. It shows the location marker when it is the kingdom the map currently
                // points at.
                controller.Activate( center.WorldID == PlayerData.inst.playerCityData.cityLocation.K, center.WorldID == PVPSystem.Instance.Map.CurrentKXY.K );
                controller.UpdateArrow(left, right, bottom, top);

                TheCamera.Center = controller;
                TheCamera.Kingdom = center;

                // Every tile in the block checks itself, so the player's kingdom is marked even
                // when it is a neighbour of the center.
                ActiveKingdom myKingdom = PVPMapData.MapData.FindKingdomByID( PlayerData.inst.playerCityData.cityLocation.K );
                for( int k = 0; k < m_Controllers.Count; ++k )
                {
                    m_Controllers[k].MarkMyKingdom(myKingdom);
                }

                if (callback != null)
                {
                    callback();
                }
            }
        }, true);
    }

    /// <summary>
    /// dx and dy are the grid step from the current kingdom, read before loading replaces
    /// TheCamera.Kingdom. The start point is a tile inside the new kingdom. Moving right (dx = 1,
    /// dy = 0) gives tile (340, 1280), moving left gives (940, 1280), and moving up (dy = 1) gives
    /// tile Y 2130.
    /// </summary>
    public void SwitchKingdom( ActiveKingdom kingdom )
    {
        int dx = (kingdom.KingdomX - TheCamera.Kingdom.KingdomX);
        int dy = (kingdom.KingdomY - TheCamera.Kingdom.KingdomY);

        LoadKingdom(kingdom.WorldID, () => {
            Vector2 startPosition = MiniMapController.ConvertKXYToWorldPoint(kingdom.KingdomX, kingdom.KingdomY, 640 - 300 * dx, 1280 + 850 * dy);

            TheCamera.SwitchKingdom(startPosition, null);
        });
    }

    /// <summary>
    /// Releases the previous block, then takes nine tiles from the pool and resets each to the
    /// center or one of its eight neighbours, with top at Y+1 and bottom at Y-1. Only the center is
    /// returned.
    /// </summary>
    MiniMapController Load9Slices( int KingdomX, int KingdomY )
    {
        Clear9Slices();

        MiniMapController center = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController left = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController right = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController top = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController bottom = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController topLeft = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController topRight = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController bottomLeft = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();
        MiniMapController bottomRight = m_Pool.AddChild(this.gameObject).GetComponent< MiniMapController >();

        center.Reset(KingdomX, KingdomY);

        left.Reset(KingdomX - 1, KingdomY);
        right.Reset(KingdomX + 1, KingdomY);
        top.Reset(KingdomX, KingdomY + 1);
        bottom.Reset(KingdomX, KingdomY - 1);

        topLeft.Reset(KingdomX - 1, KingdomY + 1);
        topRight.Reset(KingdomX + 1, KingdomY + 1);
        bottomLeft.Reset(KingdomX - 1, KingdomY - 1);
        bottomRight.Reset(KingdomX + 1, KingdomY - 1);

        m_Controllers.Add(center);
        m_Controllers.Add(left);
        m_Controllers.Add(right);
        m_Controllers.Add(top);
        m_Controllers.Add(bottom);
        m_Controllers.Add(topLeft);
        m_Controllers.Add(topRight);
        m_Controllers.Add(bottomLeft);
        m_Controllers.Add(bottomRight);

        return center;
    }

    /// <summary>
    /// Returns every tile to the pool and empties the list, so a later Load9Slices starts from
    /// nothing.
    /// </summary>
    void Clear9Slices()
    {
        foreach (var controller in m_Controllers )
        {
            m_Pool.Release(controller.gameObject);
        }

        m_Controllers.Clear();
    }
}
