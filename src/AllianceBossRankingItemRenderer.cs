using UnityEngine;
using DB;

/// <summary>
/// One row of the alliance boss's damage ranking: the rank, the member, the damage done and the
/// day of the boss fight.
/// </summary>
public class AllianceBossRankingItemRenderer : MonoBehaviour
{
    public UITexture playerIcon;
    public UILabel rank;
    public UILabel playerName;
    public UILabel score;
    public UILabel time;

    public void SetData(int rank, long uid, long score, int rankTime)
    {
        this.rank.text = rank.ToString();
        UserData user = DBManager.inst.DB_User.Get(uid);
        if (user != null)
        {
            playerName.text = user.userName;
            CustomIconLoader.Instance.requestCustomIcon(playerIcon, user.PortraitIconPath, user.Icon, false);
        }
        else
        {
            playerName.text = uid.ToString();
        }
        this.score.text = Utils.FormatThousands(score.ToString());
        time.text = rankTime > 0 ? Utils.FormatTimeYYYYMMDD(rankTime, "-") : string.Empty;
    }
}
