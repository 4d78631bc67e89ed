/*
 * Uses a castle display item after a yes/no confirmation, then moves the map to the player's own
 * city. The yes callback consumes one item through ItemBag. Only a successful result leads to
 * GotoMyCity, which copies the kingdom, x and y of the player's city into a tile for LinkerHub.
 */
using System;
using UnityEngine;
using I2.Loc;
using UI;

public class CityDecorationUse : ItemBaseUse
{
    public CityDecorationUse(int id, bool isShopItem = false) : base(id, isShopItem) {
    }

    public CityDecorationUse(string id, bool isShopItem = false) : base(id, isShopItem) {
    }

    protected override void CustomUse(Action<bool, object> resultHandler)
    {
        MessageBoxWith2Buttons.Parameter parameter = new MessageBoxWith2Buttons.Parameter();

        parameter.title = I2.Loc.ScriptLocalization.Get("id_uppercase_confirm", true);
        parameter.content = I2.Loc.ScriptLocalization.Get("item_use_warning", true);
        parameter.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
        parameter.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);

        parameter.yesCallback = this.OnUseCityDecroation;
        parameter.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", parameter);
    }

    private void OnUseCityDecroation()
    {
        ItemBag.Instance.UseItem(this.Info.internalId, 1, null, (bool ret, object data) =>
        {
            // When the server reports failure, the view stays where it is.
            if (ret)
            {
                this.GotoMyCity();
            }
        });
    }

    private void GotoMyCity()
    {
        LPTile targetTile = new LPTile();
        targetTile.k = PlayerData.inst.playerCityData.cityLocation.K;
        targetTile.x = PlayerData.inst.playerCityData.cityLocation.X;
        targetTile.y = PlayerData.inst.playerCityData.cityLocation.Y;
        LinkerHub.Instance.LHGotoTile(targetTile);
    }
}
