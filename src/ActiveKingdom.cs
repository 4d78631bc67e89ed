/*
 * Holds one kingdom's world id and hot value, read from a server hashtable. Its grid position and
 * pixel origin are worked out from the world id through the helix-array lookup.
 */
using System.Collections;
using UnityEngine;

public class ActiveKingdom
{
    public int WorldID;
    public const int INVALID_ID = 0;
    public int Hot;
    
    public ActiveKingdom(){}

    public ActiveKingdom(int worldId,int hot)
    {
        WorldID = worldId;
        Hot = hot;
    }

    public bool Decode(object orgData)
    {
        Hashtable data = orgData as Hashtable;
        if(null == data)
        {
            return false;
        }
        DB.DatabaseTools.UpdateData(data, "world_id", ref WorldID);
        DB.DatabaseTools.UpdateData(data, "hot", ref Hot);
        // Returns false for input that is not a Hashtable. It also returns false when the
        // resulting WorldID equals INVALID_ID (0), even though Hot may already have been updated.
        return WorldID != INVALID_ID;
    }

    /// <summary>
    /// Each coordinate property repeats the helix lookup on every read, so reading both X and Y
    /// costs two lookups.
    /// </summary>
    public int KingdomX
    {
        get
        {
            WorldCoordinate wc = HelixArrayCalaculater.GetCoordinate(WorldID);
            return wc.X;
        }
    }
    public int KingdomY
    {
        get
        {
            WorldCoordinate wc = HelixArrayCalaculater.GetCoordinate(WorldID);
            return wc.Y;
        }
    }
    public Vector2 pixelOrigin
    {
        get {
            WorldCoordinate wc = HelixArrayCalaculater.GetCoordinate(WorldID);
            return PVPMapData.MapData.CalculateKingdomPixelOrigin(wc.X, wc.Y);
        }
    }
}
