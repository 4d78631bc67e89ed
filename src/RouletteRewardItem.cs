/// <summary>
/// One slot of the casino wheel: its group (slot number from 1), what it gives ("chest", "item"
/// with the item's id as rewardItemName, or a resource: "food", "wood", "ore", "silver") and how
/// many, and the wheel angle at which the slot stops under the pointer.
/// </summary>
public class RouletteRewardItem
{
    public int groupId;
    public string rewardItemType;
    public string rewardItemName;
    public int rewardItemCount;
    public float stopAngle;
}
