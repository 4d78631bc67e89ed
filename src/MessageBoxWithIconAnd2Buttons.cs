using System;
using UnityEngine;

/// <summary>
/// A question with an icon, a warning line and a yes and a no button, opened through
/// PopupManager. It takes itself away before the chosen button's callback runs.
/// </summary>
public class MessageBoxWithIconAnd2Buttons : MonoBehaviour
{
    public UILabel title;
    public UILabel content;
    public UILabel warning;
    public UILabel yesLabel;
    public UILabel noLabel;
    public UITexture icon;

    private Action _yesCallback;
    private Action _noCallback;

    public void Initialize(string title, string content, string warning, string yes, string no, Action yesCallback, Action noCallback, string iconPath = null)
    {
        this.title.text = title;
        this.content.text = content;
        this.warning.text = warning;
        yesLabel.text = yes;
        noLabel.text = no;
        _yesCallback = yesCallback;
        _noCallback = noCallback;
        if (!string.IsNullOrEmpty(iconPath))
            BuilderFactory.Instance.HandyBuild(icon, iconPath);
    }

    public void OnYesButtonClick()
    {
        Close(_yesCallback);
    }

    public void OnNoButtonClick()
    {
        Close(_noCallback);
    }

    private void Close(Action callback)
    {
        _yesCallback = null;
        _noCallback = null;
        BuilderFactory.Instance.Release(icon);
        Destroy(gameObject);
        if (callback != null)
            callback();
    }
}
