/*
 * Loads a tile map from a JSON asset and shows the tiles around a camera with a pool of sprites.
 * Start maps tileset properties to global ids, fills a grid from the base layer, and packs each
 * later layer into its own byte of the same cell. It reports overlay tiles through the read
 * callback, then sends a (-1,0,0,null) completion call. updatemap runs each frame, but it only
 * rebuilds when the camera enters another tile. It frees sprites beyond viewSize into the pool and
 * creates sprites for newly visible base-layer tiles. A sprite's name, "ty,tx", is what clicks are
 * routed by.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
public class NGUITileMap : MonoBehaviour
{

    public delegate void OnReadLayerData(int layerindex, int ty, int tx, Hashtable tileInfo);
    public delegate void OnMapTileClick(int ty, int tx);
    OnReadLayerData tileDataFunc;
    OnMapTileClick tileClickFunc;
    /// <summary>
    /// Must be called before Start runs, or layer data and the completion call are not reported.
    /// </summary>
    public void SetTileDataCallBack(OnReadLayerData readFunc,OnMapTileClick clickFunc)
    {
        tileDataFunc = readFunc;
        tileClickFunc = clickFunc;
    }

    /// <summary>
    /// Indexed [row, column]; byte n of each int holds layer n's tile id, and the base layer is
    /// written as a whole int.
    /// </summary>
    int[,] mapdata;
    public int tilenumW;
    public int tilenumH;
    public GameObject touchBlocker;
    public UISprite tileTemplate;
    UnityEngine.Camera tileCamera;
    public Vector2 tileSize;
    /// <summary>
    /// Keyed by global tile id, i.e. the tileset's firstgid plus the local key in tileproperties.
    /// </summary>
    Dictionary<int, Hashtable> tiles = new Dictionary<int, Hashtable>();
    public string mapName = "CampaignMap.json";
    public Vector3 screenPos = new Vector3(0,0,0);
    public Vector2 screenPosTile = new Vector2(0, 0);
    /// <summary>
    /// Seeded with the template itself in Start, so the template is the first sprite handed out.
    /// </summary>
    private List<UISprite> freeTileMap = new List<UISprite>();
    /// <summary>
    /// Keyed by ty * tilenumW + tx, which updatemap decodes back with % and /.
    /// </summary>
    private Dictionary<int, UISprite> tileMap = new Dictionary<int, UISprite>();
    public int viewSize = 20;
    void Start()
    {
        tileCamera = GameObject.Find("TileCamera").GetComponent<Camera>();
        tileTemplate.GetComponent<UIDragCamera>().draggableCamera = tileCamera.GetComponent<UIDraggableCamera>();
        Hashtable mapHash = Utils.Json2Object((AssetManager.Instance.HandyLoad(mapName, null) as TextAsset).text, true) as Hashtable;
        ArrayList tilesets = mapHash["tilesets"] as ArrayList;
        //read tile info
        for (int i = 0; i < tilesets.Count; i++)
        {
            Hashtable tset = tilesets[i] as Hashtable;
            int tidStart = int.Parse(tset["firstgid"].ToString());
            Hashtable tileInfo = tset["tileproperties"] as Hashtable;
            foreach (DictionaryEntry de in tileInfo)
            {
                int tid = int.Parse(de.Key.ToString()) + tidStart;
                tiles.Add(tid, de.Value as Hashtable);
            }
        }
        ArrayList layers = mapHash["layers"] as ArrayList;
        for (int i = 0; i < layers.Count; i++)
        {
            Hashtable layer = layers[i] as Hashtable;
            int width = int.Parse(layer["width"].ToString());
            int height = int.Parse(layer["height"].ToString());
            ArrayList data = layer["data"] as ArrayList;
            if (i == 0)
            {
                //base layer
                mapdata = new int[height, width];
                this.tilenumH = height;
                this.tilenumW = width;
                int index = 0;
                for (int ty = 0; ty < height; ty++)
                {
                    for (int tx = 0; tx < width; tx++)
                    {
                        mapdata[ty, tx] = int.Parse(data[index++].ToString());
                        // Every base cell equal to 23 moves the camera, so the last match in row
                        // order sets the start view.
                        if (mapdata[ty, tx] == 23)
                        {
                            screenPos = GetTilePos(ty, tx);
                            tileCamera.transform.localPosition = screenPos;
                        }
                    }
                }
            }
            else
            {
                //layerdata
                int index = 0;
                for (int ty = 0; ty < height; ty++)
                {
                    for (int tx = 0; tx < width; tx++)
                    {
                        int tileid = int.Parse(data[index++].ToString());
                        if (tileid > 0)
                        {
                            // Layer i goes into bits 8*i and up, e.g. layer 1 id 5 on base 3 gives
                            // 3 | 1280 = 1283. The shift is masked to 31, so layer 4 wraps to bit
                            // 0. Ids above 255 overlap the next layer's byte.
                            mapdata[ty, tx] = mapdata[ty, tx] | (tileid << ((8 * i) & 31));
                            if (tileDataFunc != null)
                            {
                                Hashtable ptinfo = null;
                                if (tiles.TryGetValue(tileid, out ptinfo))
                                {
                                    tileDataFunc(i, ty, tx, ptinfo);
                                }
                            }
                        }
                    }
                }
            }
        }
        if (tileTemplate != null)
        {
            freeTileMap.Add(tileTemplate);
        }
        updatemap(true);
        if (tileDataFunc != null)
        {
            //complete sign
            tileDataFunc(-1,0,0,null);
        }
    }
    public void SetTileID(int tid, int y, int x, int layer = 0)
    {
        // Reads the whole packed value; the byte being replaced is chosen by layer.
        int curdata = mapdata[y, x];
        // Clears only the layer's byte, then ORs in tid; e.g. replacing layer 1 in 1283 with 7
        // gives 3 | 1792 = 1795.
        mapdata[y, x] = (curdata & ~(255 << (layer * 8))) | (tid << (layer * 8));
    }
    public int GetTileID(int y, int x, int layer = 0)
    {
        // E.g. 1283 with layer 1: (1283 & 65280) >> 8 = 5; layer 0 gives 3.
        return (mapdata[y, x] & (255 << (layer * 8))) >> (layer * 8);
    }
    public Hashtable GetTileInfo(int y, int x, int layer = 0)
    {
        int tileid = GetTileID(y, x, layer);
        Hashtable retHash = null;
        if (tiles.TryGetValue(tileid, out retHash))
        {
            return retHash;
        }
        return null; 
    }
    UISprite NewSprite()
    {
        UISprite newSprite = null;
        // Pooled sprites are reused first-in; only new clones get the click delegate and the
        // template's parent.
        if (freeTileMap.Count > 0)
        {
            newSprite = freeTileMap[0];
            freeTileMap.RemoveAt(0);
        }
        else
        {
            GameObject newobj = GameObject.Instantiate(tileTemplate.gameObject) as GameObject;
            newSprite = newobj.GetComponent<UISprite>();
            newSprite.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
            {
                OnTileClick(newobj);
            }));
            newSprite.transform.parent = tileTemplate.transform.parent;
            newSprite.transform.localScale = new Vector3(1, 1, 1);
        }
        newSprite.gameObject.SetActive(true);
        return newSprite;
    }
    public void ToTile(int y, int x)
    {
        screenPos = GetTilePos(y, x, false);
        tileCamera.transform.localPosition = screenPos;
        updatemap();
    }
    public void ToScreen(float x, float y,bool upmap = true)
    {
        screenPos.x = x;
        screenPos.y = y;
        tileCamera.transform.localPosition = screenPos;
        if (upmap)
        {
            updatemap();
        }
    }
    /// <summary>
    /// Rows are staggered: odd rows shift right by half a tile and y grows downward. With tileSize
    /// (100,50), (y 3, x 2) gives (250,-150), and center adds (50,25).
    /// </summary>
    public Vector3 GetTilePos(int y, int x, bool center = false)
    {
        Vector3 newpos = Vector3.zero;
        newpos.x = x * tileSize.x + (y % 2) * (tileSize.x / 2);
        newpos.y = -y * tileSize.y;
        if (center)
        {
            newpos.x += tileSize.x / 2;
            newpos.y += tileSize.y / 2;
        }
        return newpos;
    }
    public void updatemap(bool force = false)
    {
        // Re-reading the camera keeps this in step with drags that move the camera directly.
        screenPos = tileCamera.transform.localPosition;
        int newtx = Mathf.FloorToInt(screenPos.x / tileSize.x);
        int newty = Mathf.FloorToInt(-screenPos.y / tileSize.y);
        if (newtx==screenPosTile.x && newty==screenPosTile.y && !force)
        {
            //no change
            return;
        }
        else
        {
            screenPosTile.x = newtx;
            screenPosTile.y = newty;
        }
        // Keys are collected first because removing from tileMap while enumerating it would throw.
        List<int> removeKey = new List<int>();
        foreach(var pkp in tileMap)
        {
            int tx = pkp.Key % tilenumW;
            int ty = pkp.Key / tilenumW;
            if (Mathf.Abs(tx - screenPosTile.x) > viewSize || Mathf.Abs(ty - screenPosTile.y) > viewSize)
            {
                removeKey.Add(pkp.Key);
                freeTileMap.Add(pkp.Value);
                pkp.Value.gameObject.SetActive(false);
            }
        }
        foreach (int key in removeKey)
        {
            tileMap.Remove(key);
        }
        // Scans a (2*viewSize+1)² window, e.g. 41×41 = 1681 cells for viewSize 20.
        for(int ax=-viewSize; ax<=viewSize;ax++)
        {
            for (int ay = -viewSize; ay <= viewSize; ay++)
            {
                int tmx = ax + Mathf.FloorToInt(screenPosTile.x);
                int tmy = ay + Mathf.FloorToInt(screenPosTile.y);
                int tmid = tmy * tilenumW + tmx;
                // The > 0 test sees every packed layer, but the sprite comes from the base-layer
                // byte via GetTileInfo's default layer 0.
                if (tmx>=0 && tmx< tilenumW && tmy>=0 && tmy<tilenumH && mapdata[tmy, tmx] >0 )
                {
                    if (!tileMap.ContainsKey(tmid))
                    {
                        Hashtable tileInfo = GetTileInfo(tmy, tmx);
                        if (tileInfo != null)
                        {
                            UISprite retSprite = NewSprite();
                            retSprite.spriteName = tileInfo["ID"] as string;
                            retSprite.transform.localPosition = GetTilePos(tmy, tmx);
                            // OnTileClick parses this "row,column" name back into the click
                            // callback's arguments.
                            retSprite.name = tmy + "," + tmx;
                            tileMap.Add(tmid, retSprite);
                        }
                    }
                }
            }
        }
    }
    public void OnTileClick(GameObject tile)
    {
        string[] p = tile.name.Split(',');
        if (tileClickFunc != null)
        {
            // Throws if the object's name is not two comma-separated integers, as with a renamed
            // sprite.
            tileClickFunc(int.Parse(p[0]), int.Parse(p[1]));
        }
    }
    public bool upMap = true;
    void Update()
    {
        // Cheap on most frames, because updatemap returns early while the camera stays in the same
        // tile.
        if (upMap)
            updatemap();
    }

    // rotAngle > angle, clockwise
    public static int GetMarchDir(float rotAngle)
    {
        // Sectors are 45° wide and centered on multiples of 45°. Mirrored sectors share a value,
        // e.g. 45° and 315° both give 2, and 200° gives 5. NaN fails every test and keeps the
        // default of 1.
        int dir = 1;

        if (rotAngle < 22.5f || rotAngle > 337.5f)
        {
            dir = 1;
        }
        else if (22.5 <= rotAngle && rotAngle < 67.5f)
        {
            dir = 2;
        }
        else if (67.5 <= rotAngle && rotAngle < 112.5f)
        {
            dir = 3;
        }
        else if (112.5 <= rotAngle && rotAngle < 157.5f)
        {
            dir = 4;
        }
        else if (157.5 <= rotAngle && rotAngle < 202.5f)
        {
            dir = 5;
        }
        else if (202.5 <= rotAngle && rotAngle < 247.5f)
        {
            dir = 4;
        }
        else if (247.5 <= rotAngle && rotAngle < 292.5f)
        {
            dir = 3;
        }
        else if (292.5 <= rotAngle && rotAngle < 337.5f)
        {
            dir = 2;
        }
        return dir;
    }


    public void AddPathIcon(GameObject pathIcon, List<GameObject> _path, int sx, int sy, int ex, int ey, bool isGreen = true)
    {
        // A green path is only built into an empty list; a non-green one is always appended.
        if (!isGreen || _path.Count == 0)
        {
            var start = GetTilePos(sy, sx, true);
            var end = GetTilePos(ey, ex, true);

            // 57.29578 is 180/π. Atan2(dx, dy) measures clockwise from +y, so the icons are
            // rotated by -angle about z.
            float angle = 57.29578f * Mathf.Atan2(end.x - start.x, end.y - start.y);
            if (angle < 0f)
            {
                angle += 360f;
            }
            Vector3 frompos = end - start;
            // One extra icon per 200 units. E.g. a length of 450 gives step 2, so 3 icons at
            // fractions (ad+1.2)/4 = 0.3, 0.55 and 0.8 for green, or 0.25, 0.5 and 0.75 otherwise.
            int step = (int)(Mathf.Sqrt(frompos.x * frompos.x + frompos.y * frompos.y) * 0.005f);
            for (int ad = 0; ad < step + 1; ad++)
            {
                var temp = GameObject.Instantiate(pathIcon);
                temp.transform.parent = transform;
                temp.SetActive(true);
                temp.transform.localPosition = new Vector3(start.x + frompos.x * (ad + 1 + (isGreen ? 0.2f : 0f)) / (step + 2),
                    start.y + frompos.y * (ad + 1 + (isGreen ? 0.2f : 0f)) / (step + 2),
                    0);
                temp.transform.localScale = Vector3.one;
                temp.transform.localEulerAngles = new Vector3(0, 0, -angle);
                if (!isGreen)
                {
                    temp.GetComponent<UISprite>().color = Color.black;
                }
                // The caller owns the created icons through _path and must destroy them itself.
                _path.Add(temp);
            }
        }
    }
}
