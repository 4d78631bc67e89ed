/*
 * Forwards a click to the BuildingControllerForge found in its parents, if any.
 */
using UnityEngine;

public class CollectionForgeUI : MonoBehaviour
{
    public void OnClick()
    {
        BuildingControllerForge bl = this.GetComponentInParent<BuildingControllerForge>();
        if (null != bl)
        {
            bl.OnClick();
        }
    }
}
