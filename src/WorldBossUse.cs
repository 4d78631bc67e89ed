using System;

/// <summary>
/// A boss summoner is used one at a time: the server calls the world boss out near the player's
/// city. The bag lets it be used only from the player's own kingdom (ItemBag.CanUseInItemBag).
/// </summary>
public class WorldBossUse : ItemBaseUse
{
    public WorldBossUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public WorldBossUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        DirectlyUse(resultHandler);
    }
}
