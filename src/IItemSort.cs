/// <summary>
/// Comparison of two inventory items, returning an integer sort order.
/// </summary>
public interface IItemSort
{
	int Sort(DB.InventoryItemData item1, DB.InventoryItemData item2);
}
