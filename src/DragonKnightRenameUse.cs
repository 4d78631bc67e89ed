/*
 * Using a dragon knight rename item only opens the rename popup with no parameter; no item is
 * consumed here.
 */
using System;
using UI;

public class DragonKnightRenameUse : ItemBaseUse
{
    public DragonKnightRenameUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public DragonKnightRenameUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        UIManager.inst.OpenPopup("DragonKnight/DragonKnightProfileRenamePopup", null);
    }
}
