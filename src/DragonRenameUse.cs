/*
 * Using a dragon rename item only opens the dragon rename popup with no parameter; no item is
 * consumed here.
 */
using System;
using UnityEngine;
using I2.Loc;
using UI;

public class DragonRenameUse : ItemBaseUse
{
    public DragonRenameUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public DragonRenameUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        UIManager.inst.OpenPopup("Dragon/DragonRenamePopup", null);
    }
}
