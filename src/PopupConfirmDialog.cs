using UnityEngine;
using System;

/// <summary>
/// 通用提示弹出框
/// </summary>
public class PopupConfirmDialog : MonoBehaviour
{
    /// <summary>
    /// Handlers are single-use: after either button is clicked, both events are cleared, so
    /// subscribe again before each Show.
    /// </summary>
    public event Action onCloseButtonClick;
    public event Action onOkeyButtonClick;
    public UILabel LB_Title;
    public UILabel LB_Description;

    /// <summary>
    /// 标题
    /// </summary>
    public string TEXT_title
    {
        set
        {
            if (LB_Title != null)
                LB_Title.text = value;
        }
    }
    /// <summary>
    /// 内容
    /// </summary>
    public string TEXT_Description
    {
        set
        {
            if (LB_Description != null)
                LB_Description.text = value;
        }
    }
    /// <summary>
    /// 显示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
    }
    /// <summary>
    /// （自带） 点击关闭按钮时，处理回调，关闭弹出框
    /// </summary>
    public void OnCloseButtonClick()
    {
        // The dialog hides and drops both handlers whether or not this button's handler is set.
        if (onCloseButtonClick != null)
        {
            onCloseButtonClick();
        }
        Dispose();

        gameObject.SetActive(false);
    }
    /// <summary>
    /// （自带） 点击确定按钮时，处理回调
    /// </summary>
    public void OnOkeyButtonClick()
    {
        if (onOkeyButtonClick != null)
        {
            onOkeyButtonClick();
        }
        Dispose();

        gameObject.SetActive(false);
    }
    /// <summary>
    /// （自带）销毁对应代码
    /// </summary>
    public void Dispose()
    {
        // Clears both buttons' subscriptions, not only the one that fired.
        onCloseButtonClick = null;
        onOkeyButtonClick = null;
    }
}
