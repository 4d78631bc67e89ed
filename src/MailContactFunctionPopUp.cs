/*
 * Pop-up of contact actions. Initailize wires three caller callbacks and the close button, and the
 * two listener methods wire the ban and mod-mail buttons. Those two moderator buttons show only
 * for moderators, and the grid repositions around the buttons that are visible. OnClosePopup
 * clears every button's handlers, so callbacks from one opening do not carry over to the next.
 */
using UnityEngine;

public class MailContactFunctionPopUp : PopupBase {

	public UIButton btn1;
	public UIButton btn2;
	public UIButton btn3;
	public UIButton banSpeak;
	public UIButton closeBtn;
	public UIButton modMailBtn;
	public UIGrid grid;

	public override void OnShowPopup(){
		if (PlayerData.inst.moderatorInfo.IsModerator) {
			banSpeak.gameObject.SetActive (true);
			modMailBtn.gameObject.SetActive (true);
		} else {
			banSpeak.gameObject.SetActive (false);
			modMailBtn.gameObject.SetActive (false);
		}

		grid.repositionNow = true;
		grid.Reposition ();
	}

	public void Initailize(EventDelegate callBack1, EventDelegate callBack2, EventDelegate callBack3){
		// Each callback is added before Close, so it runs before the pop-up closes.
		btn1.onClick.Add (callBack1);
		btn1.onClick.Add (new EventDelegate (this, "Close"));

		btn2.onClick.Add (callBack2);
		btn2.onClick.Add (new EventDelegate (this, "Close"));

		btn3.onClick.Add (callBack3);
		btn3.onClick.Add (new EventDelegate (this, "Close"));

		closeBtn.onClick.Add (new EventDelegate (this, "Close"));
	}

	public void AddBanSpeakListener(EventDelegate banCallBack){
		banSpeak.onClick.Add (banCallBack);
		banSpeak.onClick.Add (new EventDelegate (this, "Close"));
	}

    public void AddModMailListener(EventDelegate modCallBack)
    {
        modMailBtn.onClick.Add(modCallBack);
        modMailBtn.onClick.Add(new EventDelegate(this, "Close"));
    }

    public override void OnClosePopup(){
		base.OnClosePopup ();
		btn1.onClick.Clear ();
		btn2.onClick.Clear ();
		btn3.onClick.Clear ();
		closeBtn.onClick.Clear ();
		banSpeak.onClick.Clear ();
        modMailBtn.onClick.Clear();
    }
}
