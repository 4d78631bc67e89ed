/*
 * On screens wider than MaxAspectRation, pulls this object's UISprite anchors inward by half the
 * excess width on each side.
 */
using UnityEngine;

public class ResolutionLimit : MonoBehaviour {
	public float MaxAspectRation = 1.6f;

	void Awake () {
		float aspect = (float)Screen.width / (float)Screen.height;
		if(UI.UIManager.inst == null || UI.UIManager.inst.uiRoot == null || aspect <= MaxAspectRation)
			return;
		
		UISprite allSP = GetComponent<UISprite>();
		if (allSP != null)
		{
			// For example, aspect 2.0, limit 1.6 and activeHeight 720 give 288 extra units; half
			// rounds up to 144, so the left anchor moves +144 and the right anchor moves -144.
			float extraSpace = ((aspect - MaxAspectRation) * UI.UIManager.inst.uiRoot.activeHeight);
			int extraHalf = Mathf.CeilToInt (extraSpace * 0.5f);
			allSP.leftAnchor.absolute += extraHalf;
			allSP.rightAnchor.absolute -= extraHalf; 
		}
	}
}
