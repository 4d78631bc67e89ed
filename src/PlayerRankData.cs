/*
 * Player leaderboard row that adds a portrait number, a custom icon URL and power; its Image is
 * the portrait icon path for Portrait.
 */
using UnityEngine;
using DB;

public class PlayerRankData : RankData {

    public PlayerRankData()
    {
     
    }

    public int Portrait { get; set; }
    public string CustomIconUrl { get; set; }
    public long Power { get; set; }

    public override string Image
    {
        get
        {
            return UserData.GetPortraitIconPath(Portrait);
        }
    }
}
