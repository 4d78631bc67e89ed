using UnityEngine;
using System;

/// <summary>
/// Confirmation popup for making an alliance an enemy; yes and no are forwarded to the caller.
/// </summary>
public class AllianceDiplomacyEnemyPopup : MonoBehaviour
{

    public UISprite mAllianceIcon;
    public UILabel mAllianceName;
    public UILabel mContent;

    public Action onYes;
    public Action onNo;

    public void SetDetails(string icon, string name, Action yes, Action no)
    {
        mAllianceIcon.spriteName = icon;
        mAllianceName.text = name;
        string str = mContent.text;
        // Replaces "..." in the label's current text with the name, so calling this a second time
        // finds no "..." and keeps the first name.
        mContent.text = str.Replace("...", name);
        onYes = yes;
        onNo = no;
    }

    public void OnYesBtnPressed()
    {
        if (onYes != null)
        {
            onYes();
        }
    }

    public void OnNoBtnPressed()
    {
        if (onNo != null)
        {
            onNo();
        }
    }
}
