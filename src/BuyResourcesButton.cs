/*
 * When clicked, publishes the city HUD resource-clicked event with this button's resource type.
 */
using UnityEngine;

public class BuyResourcesButton : MonoBehaviour {
    public CityManager.ResourceTypes type;

    public void OnResourcesBtnClicked()
    {
        GameEngine.Instance.events.Publish_onCityHUDResourceClicked(type);
    }
}
