/*
 * Builds the world map of kingdoms and handles taps on it. Init scales the map root and subscribes
 * InitWonderTiles to WorldMapData.onDataInitFinished, so Init must run before the data arrives.
 * InitWonderTiles clears the tile collections, and GenerateTiles walks WorldMapData's wonder list
 * and position list in step. For each wonder it instantiates a tile prefab chosen by its position,
 * attaches a WonderTileRender, and spawns path prefabs linking it to the previous tile and to one
 * neighbour; it then calls InitCamera, which bounds the tile camera and centres it on the player's
 * kingdom. A tap raycasts to a WonderTileRender, whose click ends in OnWonderTileClicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldMap : MonoBehaviour
{
    /// <summary>
    /// World units per grid step; tile positions and the background size both scale with it.
    /// </summary>
    public float tilegap = 400f;

    public float mapscale = 0.003f;
    public float ratioW = 80f;
    public float ratioH = 40f;
    public Transform background;

    /// <summary>
    /// Period of the tile prefab pattern; GenerateTiles folds positions modulo this value.
    /// </summary>
    private const int edge = 3;
    private const string pathpath = "Prefab/World/";
    private const string tilepath = "Prefab/World/WonderTile";
    private const string SIGNAL = "#";

    [HideInInspector]
    public List<WonderTile> tiles = new List<WonderTile>();
    /// <summary>
    /// Tiles keyed by grid position, used to find a neighbour that is already placed.
    /// </summary>
    public Dictionary<Vector2, WonderTile> tilescor = new Dictionary<Vector2, WonderTile>();
    public System.Collections.Generic.HashSet<string> linename = new HashSet<string>();

    private TileCamera m_TileCamera;

    public void Init()
    {
        Vector3 scalev = new Vector3(mapscale, mapscale, mapscale);
        this.transform.parent = null;
        this.transform.localScale = scalev;
        WorldMapData.Instance.onDataInitFinished += this.InitWonderTiles;
    }

    public void InitCamera()
    {
        if (UIManager.inst != null && UIManager.inst.tileCamera != null)
        {
            m_TileCamera = UIManager.inst.tileCamera;
            if (m_TileCamera != null)
            {
                m_TileCamera.ActiveKingdomOnly = false;
                var bounds = background.GetComponent<Renderer>().bounds;
                var radius = bounds.extents.magnitude;
                // Builds a square camera boundary with side 8 × the background's half-diagonal
                // around its centre: centre (0,0) with radius 100 gives x and y from -400 to 400.
                m_TileCamera.Boundary = new Rect(new Vector2(bounds.center.x - radius * 4f, bounds.center.y - radius * 4f), new Vector2(radius * 8f, radius * 8f));
            }
        }

        // A player whose city is in a pit world is centred on their home world_id instead.
        if (MapUtils.IsPitWorld(PlayerData.inst.playerCityData.cityLocation.K))
        {
            GotoK(PlayerData.inst.userData.world_id, false);
        }
        else
        {
            GotoK(PlayerData.inst.playerCityData.cityLocation.K, false);
        }
    }

    void OnDrawGizmos()
    {
        if (null != m_TileCamera)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(m_TileCamera.Boundary.min, m_TileCamera.Boundary.max);

            Renderer render = background.GetComponent<Renderer>();
            Vector3 center = render.bounds.center;
            float radius = render.bounds.extents.magnitude;
            Gizmos.DrawWireSphere(center, radius);
        }
    }

    public void InitWonderTiles()
    {
        tiles.Clear();
        tilescor.Clear();
        linename.Clear();
        GenerateTiles();
        // The background grows with the square root of the tile count: 9 wonders with tilegap 400
        // give baseedge 3 × 100 = 300, a scale of 600 × 600, and a texture scale of (-3.75, -7.5)
        // with the default ratios.
        float baseedge = Mathf.Sqrt(WorldMapData.Instance.Wonderlist.Count);
        baseedge *= tilegap / 4f;
        background.localScale = new Vector3(baseedge * 2, 1, baseedge * 2);

        MeshRenderer rd = background.GetComponent<MeshRenderer>();
        rd.materials[0].mainTextureScale = new Vector2(-baseedge / ratioW, -baseedge / ratioH);
    }

    private void GenerateTiles()
    {
        for (int i = 0; i < WorldMapData.Instance.Wonderlist.Count; i++)
        {
            //anti-clock pos.
            Vector2 pos = WorldMapData.Instance.WonderPosList[i];

            //coord is based left-bottom. left->x+1 bottom->y+1
            int cx = ((int)pos.x) % WorldMap.edge;
            // C#'s % keeps the sign of the dividend, so the remainder in -2..2 is folded into
            // -1..1: x 2 becomes -1, x -2 becomes 1, and x 4 becomes 1, so the prefab pattern
            // repeats every three cells.
            if (cx > 1) cx -= WorldMap.edge;
            else if (cx < -1) cx += WorldMap.edge;

            int cy = ((int)pos.y) % WorldMap.edge;
            if (cy > 1) cy -= WorldMap.edge;
            else if (cy < -1) cy += WorldMap.edge;
            // With cx -1 and cy 0, this loads "Prefab/World/WonderTile-1_0".
            UnityEngine.Object reso = AssetManager.Instance.HandyLoad(tilepath + cx + "_" + cy, null);

            WonderTile script = (UnityEngine.Object.Instantiate(reso) as GameObject).GetComponent<WonderTile>();
            script.transform.parent = this.transform;
            script.gameObject.SetActive(true);

            Vector2 npos = pos * tilegap;
            script.transform.localPosition = new Vector3(npos.x, npos.y);
            script.transform.localScale = Vector3.one;
            script.NormalIdInVector = new Vector2(cx, cy);
            script.Coord = pos;

            UnityEngine.Object prefab = AssetManager.Instance.HandyLoad("Prefab/World/WonderTileRender", null);
            WonderTileRender wtr = (UnityEngine.Object.Instantiate(prefab) as GameObject).GetComponent<WonderTileRender>();
            wtr.seedData(WorldMapData.Instance.Wonderlist[i]);
            GameObject renderroot = Utils.FindChild(script.gameObject, "RenderRoot");
            wtr.transform.parent = renderroot.transform;
            wtr.transform.localScale = Vector3.one;
            // Vector3.back puts the render one unit along -z from RenderRoot.
            wtr.transform.localPosition = Vector3.back;
            wtr.onClicked += this.OnWonderTileClicked;

            //process generate paths

            if (tiles.Count > 0)
            {
                // The step from the previous tile, one cell along the spiral.
                Vector2 dir = script.Coord - tiles[tiles.Count - 1].Coord;
                string tilename;
                // Orders the pair so the left or lower tile comes first: a step right (1,0) gives
                // previous#current and a step left (-1,0) gives current#previous, so both
                // directions use one prefab name.
                if (dir.x + dir.y < 0)
                {
                    tilename = script.NormalIdInString + SIGNAL + tiles[tiles.Count - 1].NormalIdInString;
                }
                else
                {
                    tilename = tiles[tiles.Count - 1].NormalIdInString + SIGNAL + script.NormalIdInString;
                }
                string orgpath = pathpath + tilename;

                // The path is spawned under a child of the new tile named "current+previous";
                // GeneratePath skips it if that child is absent.
                string pathgame = script.NormalIdInString + "+" + tiles[tiles.Count - 1].NormalIdInString;
                GameObject pathgo = Utils.FindChild(script.gameObject, pathgame);
                GeneratePath(orgpath, pathgo);

                //process extra path
                Vector2 xdir = WorldMapData.Instance.dirMap[dir];
                // Turns the step through dirMap to look one cell to the inner side: after a step
                // left from (0,-1), it checks (0,0), and if a tile is already there, that tile
                // gets a path too.
                Vector2 expos = pos + xdir;
                if (tilescor.ContainsKey(expos))
                {
                    Vector2 extradir = script.Coord - expos;
                    string xtilename;
                    if (extradir.x + extradir.y < 0)
                    {
                        xtilename = script.NormalIdInString + SIGNAL + tilescor[expos].NormalIdInString;
                    }
                    else
                    {
                        xtilename = tilescor[expos].NormalIdInString + SIGNAL + script.NormalIdInString;
                    }
                    string xorgpath = pathpath + xtilename;

                    string pathgamex = script.NormalIdInString + "+" + tilescor[expos].NormalIdInString;
                    GameObject pathgox = Utils.FindChild(script.gameObject, pathgamex);
                    GeneratePath(xorgpath, pathgox);
                }
            }

            // The tile is added only after the path step, so the lookups above see earlier tiles
            // only; a repeated position would make Dictionary.Add throw.
            tiles.Add(script);
            tilescor.Add(pos, script);
        }

        // Runs after every tile exists, because GotoK indexes tiles.
        InitCamera();
    }

    private void GeneratePath(string pathname, GameObject pathroot)
    {
        // A tile variant without the named child gets no path, and a path resource that fails to
        // load is skipped as well.
        if (null == pathroot)
            return;

        UnityEngine.Object pathres = AssetManager.Instance.HandyLoad(pathname, null);
        if (null != pathres)
        {
            PrefabManagerEx.Instance.Spawn(pathres as GameObject, pathroot.transform);
        }
    }

    public void GotoK(int k, bool needsmooth = false)
    {
        // Uses the tile at index k - 1, so kingdom ids are expected to match tile order starting
        // from 1.
        GameObject target = Utils.FindChild(tiles[k - 1].gameObject, "RenderRoot");
        m_TileCamera.SetTargetLookPosition(target.transform.position, needsmooth);
    }

    private void OnDestroy()
    {
        WorldMapData.Instance.onDataInitFinished -= this.InitWonderTiles;
        // Unsubscribes so the singleton stops calling a destroyed map, then unloads unused assets.
        WorldMapData.Instance.Dispose();
    }

    #region Input
    private void OnTap(TapGesture gesture)
    {
        if (null == m_TileCamera || null == m_TileCamera.GetComponent<Camera>())
        {
            return;
        }

        Ray ray = m_TileCamera.GetComponent<Camera>().ScreenPointToRay(gesture.Position);

        RaycastHit hit;
        // Only colliders on the tile layer can be hit; the mask is the single bit for that layer.
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << GameEngine.Instance.TileLayer))
        {
            WonderTileRender rdc = hit.collider.transform.GetComponent<WonderTileRender>();
            if (null != rdc)
            {
                rdc.OnClicked();
            }
        }
    }
    #endregion

    public void OnWonderTileClicked(int kid)
    {
        // Centres the world camera on the tile smoothly, then leaves the world view for that
        // kingdom's PVP map at a fixed coordinate.
        GotoK(kid, true);
        WorldSystem.Instance.ExitWorldSystem();
        //goto kingdom.
        PVPSystem.Instance.Show(true);
        UIManager.inst.publicHUD.SwitchToPart(GAME_LOCATION.KINGDOM);
        PVPSystem.Instance.Map.GotoLocation(new Coordinate(kid, 640, 1274), false);
    }
}
