using UnityEngine;
using UI;

/// <summary>
/// Construction building button.
/// </summary>
public class ConstructionBuildingBtn : MonoBehaviour
{
	public UITexture mBuildingIcon;		// building icon
	public UILabel 	 mBuildingName;		// building name
	public UILabel   mRequirementsLabel;	// requirement label
	public UILabel   mIntroduction;		// introduction label
    public string mBuildingIconStr = string.Empty;		//construction icon string
	public string mBuildingCodeStr = string.Empty;		//construction building code	
	
	/// <summary>
	/// set the data for button
	/// </summary>
	/// <param name="buildingCode">Building code.</param>
	/// <param name="iconName">Icon name.</param>
	/// <param name="buildingName">Building name.</param>
	/// <param name="briefName">Short description.</param>
	/// <param name="bRequirementsOk">If set to <c>true</c> the requirements are met.</param>
	public void SetDetails(string buildingCode,  string iconName, string buildingName, string briefName, bool bRequirementsOk)
	{
		mBuildingIconStr = iconName;
		mBuildingCodeStr = buildingCode;
		BuilderFactory.Instance.HandyBuild(mBuildingIcon, iconName, null,true);
		Utils.SnapAndScale(mBuildingIcon, 1f);

		// Scales so the larger overshoot ratio over 330 by 218 becomes 1.4. For example, 660 by
		// 218 gives ratios 2 and 1, so the scale is 0.7.
		float x_size = mBuildingIcon.width / 330f;
		float z_size = mBuildingIcon.height / 218f;
		float max_size = x_size > z_size ? x_size : z_size;
		Utils.SnapAndScale(mBuildingIcon, 1.4f / max_size);

		mBuildingName.text = Utils.XLAT(buildingName + "_name");

		// Shows the description when the requirements are met, otherwise the Not Available text.
		if (bRequirementsOk)
		{
			if(mIntroduction.gameObject.activeSelf == false)
				mIntroduction.gameObject.SetActive(true);
			if(mRequirementsLabel.gameObject.activeSelf == true)
				mRequirementsLabel.gameObject.SetActive(false);
			mIntroduction.text = Utils.XLAT(briefName);
		}
		else
		{
			if(mIntroduction.gameObject.activeSelf == true)
			mIntroduction.gameObject.SetActive(false);
			if(mRequirementsLabel.gameObject.activeSelf == false)
				mRequirementsLabel.gameObject.SetActive(true);
			mRequirementsLabel.text = Utils.XLAT("Not Available");
		}
	}
}
