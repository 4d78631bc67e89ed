using UnityEngine;

/// <summary>
/// This script is for a reward entry in the construction popup dialog when a player needs to build/upgrade a building.
/// 
/// This has the following items:
///		- Socket for texture
///		- Reward details label
///		- Reward name label
///		- Reward description popup
/// </summary>
public class ConstructionRewardBtn : MonoBehaviour 
{
    public UITexture mIcon;
    public UILabel mRequirementLabel;
    public UILabel mName;
    public GameObject mDescriptionPopup;
    public UILabel mDescriptionLabel;

    private string iconName;

    public void SetDetails(string iconName, string reqDetails, string reqName)
    { 
        if (iconName != null)
        {
            if (this.iconName != iconName)
            {
                this.iconName = iconName;
                BuilderFactory.Instance.HandyBuild(mIcon, iconName, null);
            }                
        }

        mRequirementLabel.text = reqDetails;

        if (reqName != null)
        {
            // Strips "_name" from the key before localization lookup.
            reqName = reqName.Replace("_name", string.Empty);
            mName.text = I2.Loc.ScriptLocalization.Get(reqName, false);
        }
    }

    /// <summary>
    /// Closes every sibling's popup first, so only this one stays open.
    /// </summary>
    public void OnBtnClicked()
    {
        ConstructionRewardBtn[] rewards = gameObject.transform.parent.transform.GetComponentsInChildren<ConstructionRewardBtn>();

        foreach (ConstructionRewardBtn reward in rewards)
        {
            reward.OnPopupClicked();
        }

        mDescriptionPopup.SetActive(true);
    }

    public void OnPopupClicked()
    {
        mDescriptionPopup.SetActive(false);
    }
}
