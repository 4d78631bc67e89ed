/*
 * Uses wish-well coins. With more than one held, it opens ItemUseOrBuyPopup to pick a count;
 * otherwise it uses one directly. Both routes decode a successful result into WishWellPayload.
 */
using UnityEngine;


//仙女许愿币 使用方式：持有多于1个时弹出数量选择，否则直接使用1个
public class WishWellGemUse : ItemBaseUse {

    public WishWellGemUse(int id,bool isShopItem = false) : base(id, isShopItem) {}
    public WishWellGemUse(string id,bool isShopItem = false): base(id ,isShopItem) {}

    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
        var count = ItemBag.Instance.GetItemCount(Info.internalId);
        if(count > 1)
        {
            // Only item_id is set, so type keeps its default, UseItem, and the popup opens in use
            // mode.
            ItemUseOrBuyPopup.Parameter p = new ItemUseOrBuyPopup.Parameter();
            p.item_id = Info.internalId;
            p.onUseOrBuyCallBack = OnHandlePayload;
            UIManager.inst.OpenPopup("ItemUseOrBuyPopup", p);
        }
        else
        {
            ItemBag.Instance.UseItem(Info.internalId, 1, null, OnHandlePayload);
        }
    }

    private void OnHandlePayload(bool ret, object data)
    {
        if(ret)
            WishWellPayload.Instance.Decode(data);
    }
}
