using UnityEngine;

/// <summary>
/// Confirm popup for setting an alliance to neutral.
/// </summary>
public class AllianceDiplomacyNeutralPopup : MonoBehaviour
{
	public UISprite 		mAllianceIcon;
	public UILabel 			mAllianceName;
	public UILabel			mContent;
	
	public System.Action	onYes;
	public System.Action	onNo;
	
	public void SetDetails(string icon, string name, System.Action yes, System.Action no)
	{
		mAllianceIcon.spriteName = icon;
		mAllianceName.text = name;
		
		// Replaces "..." in the current label text. After the first call the marker is gone, so
		// reusing the popup keeps the first name.
		string content = mContent.text;
		mContent.text = content.Replace("...", name);
		
		onYes = yes;
		onNo  = no;
	}
	
	public void OnYesBtnPressed()
	{
		if (onYes != null)
			onYes();
	}
	
	public void OnNoBtnPressed()
	{
		if (onNo != null)
			onNo();
	}
}
