/*
 * Click handler that checks GameEngine.Instance and takes no action either way.
 */
using UnityEngine;

public class ItemInventoryTagButton : MonoBehaviour {

    public void OnClick()
    {
        if (GameEngine.Instance != null)
        {
        }
    }
}
