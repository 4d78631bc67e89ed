using System;
using UI;

/// <summary>
/// A treasure map item opens the treasure map popup on its maps, where a map is opened, followed
/// or discarded.
/// </summary>
public class TreasureMapUse : ItemBaseUse
{
    public TreasureMapUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public TreasureMapUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        TreasureMapPopup.Paramenter parameter = new TreasureMapPopup.Paramenter();
        parameter.itemInfo = Info;
        UIManager.inst.OpenPopup("TreasureMapPopup", parameter);
    }
}
