/*
 * Confirmation dialog for deconstructing a building. SetDetails fills the labels and icon, hides
 * the time row when bInstant is set, and stores the Yes callback. No only hides the dialog; Yes
 * hides it and then invokes the callback, if one was given.
 */
using System;
using UnityEngine;

public class FinalDeconstructConfirm : MonoBehaviour 
{
    public UILabel mTitleLabel;
    public UILabel mTimeValue;
    public UITexture mIcon;
    public UILabel mLevelValue;
    public UILabel mLosePowerMsg;
    public GameObject mDestructTimeLabel;
    public GameObject mDestructTimeValue;
    public GameObject mDestructTimeIcon;

    System.Action _onYesBtn;

    public void SetDetails(string title, string time, Texture icon, int iconW, int iconH, string level, string powerMsg, bool bInstant, System.Action onYesBtn)
    { 
        mTitleLabel.text = title;
        mTimeValue.text = time;
        mLevelValue.text = level;
        mLosePowerMsg.text = powerMsg;
        mIcon.mainTexture = icon;
        mIcon.width = iconW;
        mIcon.height = iconH;

        mDestructTimeIcon.SetActive(!bInstant);
        mDestructTimeValue.SetActive(!bInstant);
        mDestructTimeLabel.SetActive(!bInstant);

        _onYesBtn = onYesBtn;
    }

    public void OnNoBtnPressed()
    {
        gameObject.SetActive(false);
    }

    public void OnYesBtnPressed()
    {
        // Hiding comes before the callback, so a callback that shows this dialog again is not
        // undone.
        gameObject.SetActive(false);

        if (_onYesBtn != null)
        {
            _onYesBtn();
        }
    }
}
