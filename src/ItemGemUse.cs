/*
 * Uses a gem item with armory capacity in mind, overriding UseItem rather than CustomUse. It first
 * resolves the gem config and refuses use when the bag for the gem's slot is full, unless the gem
 * is a bell stone. It then follows the same branches as NormalUse, except that the batch popup is
 * capped to the remaining capacity.
 */
using UnityEngine;
using I2.Loc;
using UI;

public class ItemGemUse : ItemBaseUse
{
    public ItemGemUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public ItemGemUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public override void UseItem(System.Action<bool, object> resultHandler = null)
    {
        var gemInfo = ConfigManager.inst.DB_EquipmentGem.GetDataByItemId(Info.internalId);
        // Without a gem config the call returns early and resultHandler is never passed on.
        if (gemInfo == null)return; // ConfigEquipmentGemInfo can't be found by items table. 
        if(GemManager.Instance.IsGemBagFull(gemInfo.slotType) && gemInfo.gemType != GemConstant.GemType.bellStone)
        {
            // Lord and dragon knight slots each get their own toast; any other slot type returns
            // with no toast.
            if (gemInfo.slotType == GemConstant.SlotType.lord)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_forge_gemstone_armory_full"), null, 4f, false);
            }
            else if (gemInfo.slotType == GemConstant.SlotType.dragon_knight)
            {
                UIManager.inst.toast.Show(Utils.XLAT("toast_forge_gemstone_dk_armory_full"), null, 4f, false);
            }
            return;
        }

        UseType type = ItemBaseUse.Check(Info.internalId);
        switch (type)
        {
            case UseType.DirectlyUse:
                DirectlyUse(resultHandler);
                break;
            case UseType.BatchUse:
                if (Count > 1)
                {
                    ItemUseOrBuyPopup.Parameter parameter = new ItemUseOrBuyPopup.Parameter();
                    parameter.item_id = Info.internalId;
                    if (gemInfo.gemType != GemConstant.GemType.bellStone)
                    {
                        // With 5 gems in the bag and 2 free slots, maxCount is 2; bell stones keep
                        // the popup's default limit.
                        parameter.maxCount = GemManager.Instance.GetGemBagLeftCapacity(gemInfo.slotType);
                    }
                    UIManager.inst.OpenPopup("ItemUseOrBuyPopup", parameter);
                }
                else
                {
                    ItemBag.Instance.UseItem(Info.internalId, 1, null, resultHandler);
                }
                break;
            default:
                CustomUse(resultHandler);
                break;
        }
    }
}
