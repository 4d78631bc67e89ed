/*
 * Popup that asks the player to rate the game and keeps escape handling and the tutorial paused
 * while it is open. Showing it records a per-level flag; the display action closes the popup,
 * opens the platform's store and sends a comment-reward request.
 */
using System;
using UI;
using UnityEngine;
using I2.Loc;

public class RecommendPopUp : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int level;   
    }
    
    public void OnCloseHandler()
    {
        // OnClose runs through the UI manager here and resumes escape handling and the tutorial.
        UIManager.inst.ClosePopup(ID);
    }

    public void OnDisplay()
    {
        // The popup is closed before the store opens, so the pause is lifted first.
        OnCloseHandler();
        Open();
        RequestManager.inst.SendLoader("gift:commentReward", null, null, true, false);
    }

    private void Open()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                {
                    OpenGoogleStore();
                    break;
                }
            case RuntimePlatform.IPhonePlayer:
                {
                    OpenAppStore();
                    break;
                }
        }
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        // Stores 1 under "recommend_" plus the level for this user, e.g. "recommend_5" for level
        // 5.
        PlayerPrefsEx.SetIntByUid("recommend_" + param.level, 1);
        GameEngine.Instance.LockEscape();
        TutorialManager.Instance.Pause();
    }

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose(orgParam);
        GameEngine.Instance.UnLockEscape();
        TutorialManager.Instance.Resume();
	}

    private void OpenAppStore()
    {
    }
    
    private void OpenGoogleStore()
    {
        AndroidJavaClass unifyUri = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject Uri = unifyUri.CallStatic<AndroidJavaObject>("parse", "market://details?id=" + "com.ixnelix.kingofavalon");
        AndroidJavaClass unifyIntent = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject Intent = new AndroidJavaObject("android.content.Intent", unifyIntent.GetStatic<string>("ACTION_VIEW"), Uri);
        AndroidJavaClass unifyPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unifyPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", Intent);
    }
}
