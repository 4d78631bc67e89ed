
/*
 * Handles using a random-teleport item. Use is refused with a localized toast while the city sits
 * in a pit world. Otherwise a confirmation popup opens, and DirectlyUse runs only from its yes
 * button.
 */
using I2.Loc;

public class RandomTeleportUse : ItemBaseUse {

    public RandomTeleportUse(int id,bool isShopItem = false) : base(id, isShopItem) {}
    public RandomTeleportUse(string id,bool isShopItem = false): base(id ,isShopItem) {}

    protected override void CustomUse(System.Action<bool, object> resultHandler)
    {
		Coordinate currentCoord = PlayerData.inst.CityData.Location;
		// The pit-world check looks only at the K part of the city's location.
		if(MapUtils.IsPitWorld(currentCoord.K))
		{
			UIManager.inst.toast.Show(ScriptLocalization.Get("exception_2300150",true),null);
			return;
		}
        string Yes = ScriptLocalization.Get("item_use_uppercase_yes", true);
        string No = ScriptLocalization.Get("item_use_uppercase_no", true);
        string messageTitle = ScriptLocalization.Get("item_uppercase_use_item_title", true);
        string messageContent = ScriptLocalization.Get("item_use_random_teleport_warning", true);
        //启动确认框
        UIManager.inst.OpenPopup("DoubleButtonPopup", new DoubleButtonPopup.Parameter
        {
            setType = DoubleButtonPopup.Parameter.SET_BUTTON_TEXT,
            title = messageTitle,
            leftButtonText = No,
            leftButtonClickEvent = null,
            rightButtonText = Yes,
            rightButtonClickEvent = () =>
            {
                // Only this yes handler passes resultHandler on; the no button has no handler, so
                // cancelling neither uses the item nor reports back.
                DirectlyUse(resultHandler);
            },
            description = messageContent
        });
    }
}
