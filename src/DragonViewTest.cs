/*
 * Creates a dragon view from DragonUtils view data, mounts it under this object's transform and
 * loads it, disposing any earlier view first.
 */
using UnityEngine;

public class DragonViewTest : MonoBehaviour
{
    private DragonView _dragonView;

    public Color color = Color.black;

	private void CreateDragon()
    {
        ReleaseDragon();

        // create data        
        var viewData = DragonUtils.GetDragonViewData(0, 0, 0);

        // create dragon
        _dragonView = new DragonView();
        _dragonView.Mount(transform);
        _dragonView.Load(viewData);
    }

    private void ReleaseDragon()
    {   
        if (_dragonView != null)
        {
            _dragonView.Dispose();
        }        
    }
}
