/*
 * Represents an item reward. The constructor looks up the item's static info by id and stores the
 * amount, which is returned as the value and as its text.
 */
using UnityEngine;

public class ConsumableReward : QuestReward
{
    public readonly ItemStaticInfo consumableItem;
	public int value;
	public ConsumableReward(int consumablePHPID, int inValue)
    {
        consumableItem = ConfigManager.inst.DB_Items.GetItem(consumablePHPID);
		value = inValue;
    }

    public override void Claim()
    {
       
    }

   

    public override string GetRewardIconName()
    {
        // The icon comes from a second lookup that uses the stored item's internalId; the type
        // name comes from localizing the item's name key.
        ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(consumableItem.internalId);
        string path = itemInfo.ImagePath;
        return path;
    }

    public override string GetRewardTypeName()
    {
        return I2.Loc.ScriptLocalization.Get(consumableItem.Loc_Name_Id, true);
    }

    public override int GetValue()
    {
        return value;
    }

    public override string GetValueText()
    {
		return value.ToString();
    }
}
