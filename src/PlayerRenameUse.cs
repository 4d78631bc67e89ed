using System;
using UI;

/// <summary>
/// The rename item opens the player's rename popup; the popup spends the item when the new name
/// is sent.
/// </summary>
public class PlayerRenameUse : ItemBaseUse
{
    public PlayerRenameUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public PlayerRenameUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        UIManager.inst.OpenPopup("PlayerProfileRenamePopup", new PlayerProfileRenamePopup.Parameter());
    }
}
