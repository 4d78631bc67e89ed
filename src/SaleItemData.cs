/// <summary>
/// One item on sale on a day of the seven-day event: the item, the price to pay, the price it is
/// marked down from (Discount; 0 or less when it is not marked down), how many can be bought that
/// day and how many are left.
/// </summary>
public class SaleItemData
{
    public int ItemId;
    public int MaxCount;
    public int Price;
    public float Discount;
    public int Remain;

    /// <summary>
    /// What one costs now.
    /// </summary>
    public int NowPrice
    {
        get { return Price; }
    }
}
