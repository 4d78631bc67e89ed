/*
 * Extends an NGUI input field to report changes to the on-screen keyboard area and to deselection.
 * Each select or deselect arms a one-shot check, and Update fires the area event the first time
 * TouchScreenKeyboard.area differs from the last reported rect, then disarms until the next
 * selection. GetKeyboardSize asks the Android view for its visible frame instead.
 */
using UnityEngine;

public class ExtendUIInput : UIInput {

    public delegate void KeyboardAreaChange(Rect area);
    public event KeyboardAreaChange OnKeayboardAreaChange;

    public delegate void OnExtendUIInputDeselect();
    public event OnExtendUIInputDeselect OnExtendUIInputDeselectEvent;

	/// <summary>
	/// Armed by every OnSelect and cleared after one area report, so at most one report follows
	/// each selection change.
	/// </summary>
	bool beginCheckingKeyboardArea = false;

	Rect currentKeyboardArea = new Rect(0,0,0,0);

	protected override void OnSelect(bool isSelected){
		base.OnSelect (isSelected);
		
		beginCheckingKeyboardArea = true;

		if(!isSelected && OnExtendUIInputDeselectEvent!=null){
            OnExtendUIInputDeselectEvent();
		}
	}


	protected override void Update(){
		base.Update ();
		
		Rect keyboardArea = TouchScreenKeyboard.area;
		// The check also needs a subscriber; with no subscriber the flag stays armed and
		// currentKeyboardArea is left unchanged.
		if(beginCheckingKeyboardArea && OnKeayboardAreaChange!=null && keyboardArea!=currentKeyboardArea){
		
			beginCheckingKeyboardArea = false;
			
			currentKeyboardArea = keyboardArea;
			
            OnKeayboardAreaChange(currentKeyboardArea);
		}
	}
	
	public int GetKeyboardSize(){
		using (AndroidJavaClass UnityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject View = UnityClass.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
			using(AndroidJavaObject Rct = new AndroidJavaObject("android.graphics.Rect")){
				
				View.Call("getWindowVisibleDisplayFrame", Rct); 

				// Keyboard height is the screen height minus the visible frame height, e.g. 1920 -
				// 1100 = 820 pixels.
				return Screen.height - Rct.Call<int>("height"); 
			}
		}
	}

}
