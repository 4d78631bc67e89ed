/*
 * Polls TouchScreenKeyboard.visible on every widget update and acts only when it changes. When the
 * keyboard shows, the bottom anchor's absolute offset is set from the keyboard's share of this
 * widget's height; when it hides, the offset goes back to 0.
 */
using UnityEngine;

/// <summary>
/// 手机键盘适配
/// 用法：将该脚本挂在需要自适应键盘的目标对象身上。
/// 目的：当屏幕键盘出现的时候，收缩对象，当屏幕键盘消失的时候，复原该对象。
/// 注意：
/// 1.如果对象是一个面板（UIPanel），该对象必须有Anchors属性，并且正确的配置了（Bottom一项）。
/// </summary>
public class TouchKeyboardAdaptor : UIWidget
{
    bool _keyboardState;

    protected override void Awake()
    {
        base.Awake();

        // Because this starts false, a keyboard that is already showing triggers a resize on the
        // first update.
        _keyboardState = false;
    }

    protected override void OnUpdate ()
    {
        base.OnUpdate ();

        var keyboardIsVisible = TouchScreenKeyboard.visible;

        if (_keyboardState != keyboardIsVisible)
        {
            _keyboardState = keyboardIsVisible;

            if (keyboardIsVisible)
            {
                ResizeWithKeyboard();
            }
            else
            {
                Revert();
            }
        }
    }

    /// <summary>
    /// 根据键盘的位置实时的调整锚
    /// </summary>
    void ResizeWithKeyboard()
    {
        var area = TouchScreenKeyboard.area;

        // For example, a 600-pixel keyboard on a 1920-pixel screen with height 1000 passes -312.5.
        bottomAnchor.Set(0, -area.height / Screen.height * height);
    }

    /// <summary>
    /// 还原锚
    /// </summary>
    private void Revert()
    {
        bottomAnchor.Set(0, 0);
    }
}
