/// <summary>
/// Holds one jackpot winner entry as parsed by JackpotPayload.Decode from the server's winner list.
/// </summary>
public class JackpotRankInfo
{
    public string winner;
    public string winnerAllianceAcronym;
    public string winnerPortrait;
    public string winnerImage;
    public int winnerUid;
    public int winTime;
    public int winnerKingdom;
    public long winGoldAmount;
}
