using UnityEngine;

/// <summary>
/// Confirm popup for setting an alliance to neutral.
/// </summary>
public class AllianceDiplomacyNeutralPopup : MonoBehaviour
{
	public UISprite 		mAllianceIcon;
	public UILabel 			mAllianceName;
	public UILabel			mContent;
	
	private string			mContentTemplate;
	
	public System.Action	onYes;
	public System.Action	onNo;
	
	public void SetDetails(string icon, string name, System.Action yes, System.Action no)
	{
		mAllianceIcon.spriteName = icon;
		mAllianceName.text = name;
		
		// Replaces "..." in the label text captured on the first call, so reusing the popup
		// shows the current name.
		if (mContentTemplate == null)
			mContentTemplate = mContent.text;
		string content = mContentTemplate;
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
