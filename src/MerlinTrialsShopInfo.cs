/// <summary>
/// One good of Merlin's exchange store (a row of merlin_trials_shop.json): the item and its price
/// in Merlin coins; the store lists goods by priority.
/// </summary>
public class MerlinTrialsShopInfo
{
    public int internalId;

    [Config(Name = "id")]
    public string ID;

    [Config(Name = "item_id")]
    public int itemId;

    [Config(Name = "price")]
    public int price;

    [Config(Name = "priority")]
    public int priority;
}
