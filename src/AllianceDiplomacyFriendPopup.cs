/*
 * Yes/no popup showing an alliance icon and name, with a template line whose "..." is replaced by
 * the name. The button handlers call whatever callbacks the last SetDetails stored. The popup does
 * not hide itself.
 */
using UnityEngine;
using System;

public class AllianceDiplomacyFriendPopup : MonoBehaviour
{

    public UISprite mAllianceIcon;
    public UILabel mAllianceName;
    public UILabel mContent;

    private string mContentTemplate;

    /// <summary>
    /// Overwritten by each SetDetails call; checked for null before each invocation.
    /// </summary>
    public Action onYes;
    public Action onNo;

    public void SetDetails(string icon, string name, Action yes, Action no)
    {
        mAllianceIcon.spriteName = icon;
        mAllianceName.text = name;
        // Replaces "..." in the label text captured on the first call, so reusing the popup
        // shows the current name.
        if (mContentTemplate == null)
        {
            mContentTemplate = mContent.text;
        }
        string str = mContentTemplate;
        mContent.text = str.Replace("...", name);
        onYes = yes;
        onNo = no;
    }

    public void OnYesBtnPressed()
    {
        // Pressing with no callback stored has no effect.
        if (onYes != null)
        {
            onYes();
        }
    }

    public void OnNoBtnPressed()
    {
        // Same null guard as the yes button, so an unset callback is ignored.
        if (onNo != null)
        {
            onNo();
        }
    }
}
