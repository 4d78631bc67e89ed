/*
 * Opens the altar summon dialog for this item after running the base CustomUse, which is empty.
 */
using System;
using UI;

public class ItemAltarSummonUse : ItemBaseUse
{
    public ItemAltarSummonUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public ItemAltarSummonUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler = null)
    {
        base.CustomUse(resultHandler);
        // Only the int constructor without isShopItem sets item_internal; in every other case it
        // is 0 here.
        UIManager.inst.OpenDlg("AltarSummon/AltarSummonDialog", new AltarSummonDlg.Parameter() { itemId = item_internal }, true, true, true);
    }
}
