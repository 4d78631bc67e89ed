/*
 * Holds the kingdom list behind the world map as a lazily created singleton. Initialize sends a
 * "Map:loadWorldMap" request. ResolveHash turns each returned Hashtable into a WonderData and
 * keeps only active kingdoms. GenerateWonderPosition then gives each kept kingdom a grid cell
 * along a spiral and raises onDataInitFinished, which WorldMap uses to build its tiles. Wonderlist
 * and WonderPosList pair up by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WonderData
{
    /// <summary>
    /// Starts at 1; WonderTileRender shows the hot flag only when this equals 1.
    /// </summary>
    public int ishot = 1;
    public int kid;
    public string kingName;
    public int kingdomColonizedBy;
    public string wonderIcon;
    public string wonderName;
    public string wonderFlag;
    public string createTime;
    public string languageGroup;
    public string GroupName
    {
        get
        {
            if (!string.IsNullOrEmpty(languageGroup))
            {
                // languageGroup is parsed as an index into the kingdom config's language group
                // keys; an empty value gives null.
                var value = Int32.Parse(languageGroup);
                return Utils.XLAT(ConfigManager.inst.DB_KingdomConfig.languageGroupKeys[value]);
            }
    
            return null;
        }
    }

    public string FlagIconPath
    {
        get
        {
            if (PlayerData.inst.Country == null)
            {
                var lang = PlayerData.inst.userData.language;
                // Rewrites the field itself, so later reads keep the replaced flag.
                if (lang == "zh-CN" && wonderFlag == "26")
                    wonderFlag = "32";
            }

            return "icon_flag_" + wonderFlag;
        }
    }
}

public class WorldMapData
{
    private WorldMapData() {}
    static WorldMapData m_Instance = null;

    public Action onDataInitFinished;
    private List<WonderData> wonderlist = new List<WonderData>();

    public List<WonderData> Wonderlist
    {
        get { return wonderlist; }
    }

    private List<Vector2> wonderPosList = new List<Vector2>();
    public List<Vector2> WonderPosList
    {
        get { return wonderPosList; }
    }

    public Dictionary<Vector2, Vector2> dirMap = new Dictionary<Vector2, Vector2>();

    public static WorldMapData Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new WorldMapData();
            }
            return m_Instance;
        }
    }

    public void Initialize()
    {
        HubPort port = MessageHub.inst.GetPortByAction("Map:loadWorldMap");
        port.SendRequest(null, ResolveHash);
    }

    private void ResolveHash(bool ret, object ht)
    {
        System.Collections.ArrayList alist = ht as System.Collections.ArrayList;
        wonderlist.Clear();
        // A response that is not an ArrayList leaves the list empty, yet positions are still
        // generated and the event still fires.
        for (int i = 0; alist != null && i < alist.Count; ++i)
        {
            WonderData wd = new WonderData();
            System.Collections.Hashtable info = alist[i] as System.Collections.Hashtable;
            DB.DatabaseTools.UpdateData(info, "k", ref wd.kid);
            DB.DatabaseTools.UpdateData(info, "king_username", ref wd.kingName);
            DB.DatabaseTools.UpdateData(info, "language_group", ref wd.languageGroup);
            DB.DatabaseTools.UpdateData(info, "portrait", ref wd.wonderIcon);
            DB.DatabaseTools.UpdateData(info, "hot", ref wd.ishot);
            DB.DatabaseTools.UpdateData(info, "name", ref wd.wonderName);
            DB.DatabaseTools.UpdateData(info, "flag", ref wd.wonderFlag);
            DB.DatabaseTools.UpdateData(info, "colonized_by", ref wd.kingdomColonizedBy);
            // Inactive kingdoms are dropped, so the list keeps the response order among the active
            // ones.
            if (PVPMapData.MapData.IsKingdomActive(wd.kid))
            {                
                wonderlist.Add(wd);
            }
        }

        GenerateWonderPosition();
    }

    public void GenerateWonderPosition()
    {
        //anti-clock
        Vector2 left = new Vector2(-1, 0);
        Vector2 up = new Vector2(0, 1);
        Vector2 right = new Vector2(1, 0);
        Vector2 down = new Vector2(0, -1);
        dirMap.Clear();
        // Each direction maps to the next turn: right → down → left → up → right.
        dirMap.Add(left, up);
        dirMap.Add(up, right);
        dirMap.Add(right, down);
        dirMap.Add(down, left);

        Vector2 center = Vector2.zero;
        Vector2 currentdir = right;
        Vector2 curpos = center;
        Vector2 curdir = currentdir;

        wonderPosList.Clear();
        // The centre is added even for an empty list; the loop then adds one cell for each
        // remaining wonder.
        wonderPosList.Add(center);
        for (int i = 1; i < wonderlist.Count; i++)
        {
            Vector2 nextpos = curpos + curdir;
            if (wonderPosList.Contains(nextpos))
            {
                // A step onto a cell that is already taken is pushed one cell further right.
                nextpos += right;
            }

            wonderPosList.Add(nextpos);
            curpos = nextpos;
            Vector2 d = dirMap[curdir];

            //Detect next node
            Vector2 nextp = nextpos + d;
            // Turns only when the cell in the new direction is free and is not the centre; for
            // nine kingdoms this gives (0,0), (1,0), (1,-1), (0,-1), (-1,-1), (-1,0), (-1,1),
            // (0,1), (1,1), filling a 3 × 3 block.
            if (nextp != Vector2.zero && !wonderPosList.Contains(nextp))
                curdir = d;
        }

        if (onDataInitFinished != null)
            onDataInitFinished();
    }

    public void Dispose()
    {
        Resources.UnloadUnusedAssets();
    }
}
