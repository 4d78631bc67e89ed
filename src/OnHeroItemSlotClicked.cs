/// <summary>
/// Click handler that receives the inventory item of a hero item slot.
/// </summary>
public delegate void OnHeroItemSlotClicked(DB.InventoryItemData itemData);
