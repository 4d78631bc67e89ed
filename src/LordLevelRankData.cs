/*
 * Player row carrying lord level and experience; Image resolves from Portrait through UserData.
 */
using DB;

public class LordLevelRankData : PlayerRankData
{
    public int LordLevel
    {
        get;
        set;
    }

    public long LordExp
    {
        get;
        set;
    }

    public override string Image
    {
        get
        {
            return UserData.GetPortraitIconPath(Portrait);
        }
    }
}
