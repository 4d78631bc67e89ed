/*
 * Sets the six protected and unprotected food, wood and ore labels of a storehouse dialog to "0"
 * and selects its first tab. SetDetails stores a callback that OnCloseBtnPressed calls just before
 * destroying the dialog's GameObject.
 */
using UnityEngine;

public class StorehouseInfoDlg : MonoBehaviour 
{
    [System.Serializable]
    public class ResourceGroup
    {
        public UILabel mFoodValue;
        public UILabel mWoodValue;
        public UILabel mOreValue;
    }
    
    public ResourceGroup mResourcesProtected = new ResourceGroup();
    public ResourceGroup mResourcesUnprotected = new ResourceGroup();
    
    private System.Action _onFinished;
	
	public void SetDetails(System.Action onFinished)
    {
        _onFinished = onFinished;
        mResourcesProtected.mFoodValue.text = "0";
        mResourcesProtected.mWoodValue.text = "0";
        mResourcesProtected.mOreValue.text = "0";
        mResourcesUnprotected.mFoodValue.text = "0";
        mResourcesUnprotected.mWoodValue.text = "0";
        mResourcesUnprotected.mOreValue.text = "0";     
        
        // listen tab selection
        PageTabsMonitor pageTabsMonitor = this.gameObject.transform.GetComponentInChildren<PageTabsMonitor>();
        // SetDetails must run before closing, since it is what stores the callback.
        pageTabsMonitor.onTabSelected += OnTabSelected;
        pageTabsMonitor.SetCurrentTab(0);
	}
    
    private void OnTabSelected(int selectedTab)
    {
        // Both tab cases are empty, so switching tabs changes no labels.
        switch (selectedTab)
        {
            case 0: // protected
                break;
            case 1: // unprotected
                break;
        }
    }
    
    public void OnCloseBtnPressed()
    {
        // The callback is optional; null skips it.
        if (null != _onFinished)
        {
            _onFinished();
        }
		GameObject.Destroy(this.gameObject);
    }
}
