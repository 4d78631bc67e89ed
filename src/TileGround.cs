/*
 * While a tutorial runs, a click on the ground is sent to the PvP map as a tap at the screen
 * position of the tutorial dialog's click target.
 */
using UnityEngine;

public class TileGround : MonoBehaviour {

	void OnClick(){
        if (TutorialManager.Instance.IsRunning)
        {
            TapGesture tap = new TapGesture();
            Camera camera = UI.UIManager.inst.ui2DOverlayCamera;
            tap.Position = camera.WorldToScreenPoint(TutorialManager.Instance.TutorialDialogObj.clickTriger.transform.position);
            PVPSystem.Instance.Map.OnTap(tap);
        }
	}
}
