/*
 * Reusable yes/no confirmation popup. SetDetails shows an icon and a name and stores up to three
 * callbacks, and each button handler invokes its callback only when one was supplied, so passing
 * null leaves that button doing nothing.
 */
using UnityEngine;

public class AllianceDiplomacyInvitePopup : MonoBehaviour
{
	public 		UISprite 			mAllianceIcon;
	public 		UILabel 			mAllianceName;
	
	public		System.Action		onYes;
	public		System.Action		onNo;
	public		System.Action		onNo2;
	
	public void SetDetails(string icon, string name, System.Action yes, System.Action no, System.Action no2)
	{
		mAllianceIcon.spriteName = icon;
		mAllianceName.text = name;
		
		onYes = yes;
		onNo = no;
		onNo2 = no2;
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
	
	public void OnNo2BtnPressed()
	{
		if (onNo2 != null)
			onNo2();
	}
}
