/// <summary>
/// One finished auction record: item, count, win time, price and winner. A positive itemArtifactId
/// marks it as an artifact.
/// </summary>
public class AuctionRecordItemInfo
{
    public int itemId;
    public int itemArtifactId;
    public int itemCount;
    public int itemWinTime;

    public long itemWinPrice;

    public string winerName;

    public bool IsArtifact
    {
        get { return itemArtifactId > 0; }
    }
}
