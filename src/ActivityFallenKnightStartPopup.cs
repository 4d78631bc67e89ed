/*
 * Confirms starting the fallen-knight attack at the difficulty passed in the show parameter.
 * StartFallenKnightActivity posts the uid and difficulty to alliance:startKnightAttack. On success
 * the callback announces the start in chat with the server time, passes the response to the
 * activity manager and closes the popup. On failure the popup stays open.
 */
using System;
using System.Collections;
using UI;

public class ActivityFallenKnightStartPopup : Popup
{
	/// <summary>
	/// Holds -1 while the popup is hidden, and the shown difficulty otherwise.
	/// </summary>
	private int difficultyLevel = -1;

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		// A parameter of another type makes this cast null, and the next line would then throw.
		ActivityFallenKnightStartPopup.Parameter parameter = orgParam as ActivityFallenKnightStartPopup.Parameter;
		this.difficultyLevel = parameter.difficluty;
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);
		this.difficultyLevel = -1;
	}

	public void StartFallenKnightActivity()
	{
		Hashtable postData = new Hashtable();
		postData.Add("uid", PlayerData.inst.uid);
		postData.Add("difficult", this.difficultyLevel);
		MessageHub.inst.GetPortByAction("alliance:startKnightAttack").SendRequest(postData, this.OnStartKnightAttackCallback, true);
	}

	private void OnStartKnightAttackCallback(bool ret, object data)
	{
		if (ret)
		{
			ChatMessageManager.SendKnightStart(NetServerTime.inst.ServerTimestamp);
			ActivityManager.Intance.UpdateKnightData(data);
			UIManager.inst.ClosePopup(this.ID, null);
		}
	}

	public void OnCloseButtonPressed()
	{
		UIManager.inst.ClosePopup(this.ID, null);
	}

	public class Parameter : Popup.PopupParameter
	{
		public int difficluty;
	}
}
