/*
 * Uses a city boost item, asking for confirmation first when a boost of the same type is already
 * running. The item's boost config is found through its internal id. Both paths end in
 * DirectlyUse, which consumes one item and forwards the caller's resultHandler.
 */
using System;
using UI;

public class CityBuffUse : ItemBaseUse
{
    public CityBuffUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public CityBuffUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        this.OnUseItem(resultHandler);
    }

    private void OnUseItem(Action<bool, object> resultHandler)
    {
        var boost = ConfigManager.inst.DB_Boosts.GetBoostByItemInternalId(Info.internalId);
        var isStart = Utils.CheckBoostIsStart(boost.Type);
        var content = I2.Loc.ScriptLocalization.Get("boost_replace_warning", true);
        // Only a running boost brings up the replace warning; the left button has no callback, so
        // declining leaves the item unused.
        if (isStart)
        {
            string yesText = I2.Loc.ScriptLocalization.Get("shop_buy_yesbtlabel", true);
            string noText = I2.Loc.ScriptLocalization.Get("shop_buy_nobtlabel", true);
            string titleText = I2.Loc.ScriptLocalization.Get("shop_buy_useTitle", true);
            UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
            {
                setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
                title = titleText,
                leftButtonText = noText,
                leftButtonClickEvent = null,
                rightButtonText = yesText,
                rightButtonClickEvent = () => { DirectlyUse(resultHandler); },
                description = content,
            });
        }
        else
        {
            DirectlyUse(resultHandler);
        }
    }
}
