/*
 * Shows a one-button popup configured by a Parameter and a SetType bit mask. OnShow copies the
 * flagged fields and the close callback. OnClose runs the close callback and clears it, and
 * OnButtonClick clears it before ClosePopup, so a later OnClose finds nothing to run.
 */
using System;
using UI;
using UnityEngine;

public class SingleButtonPopup : Popup {
    private Action onButtonClick;
    private Action onCloseButtonClick;

    [SerializeField]
    private Panel panel;

    public enum SetType
    {
        title = 1 << 0,
        description = 1 << 1,
        buttonEvent = 1 << 2,
        buttonText = 1 << 3
    }

    public class Parameter : PopupParameter {
        public const SetType BASIC_TYPE = SetType.title | SetType.description | SetType.buttonEvent;
        public const SetType SET_BUTTON_TEXT = SetType.title | SetType.description | SetType.buttonEvent | SetType.buttonText;
        /// <summary>
        /// WARNING_POPUP is 1 + 2 = 3: title and description only. OnShow therefore clears the
        /// button callback, and the button just plays its sound and closes.
        /// </summary>
        public const SetType WARNING_POPUP = SetType.title | SetType.description;

        public Action buttonClickEvent;
        public string buttonText;
        public string description;
        public string title;
        public Action closeButtonCallbackEvent;

        public SetType setType = Parameter.BASIC_TYPE;
    }

    #region Open & Close

    /// <summary>
    /// Does not run the close callback itself; only OnClose does.
    /// </summary>
    public void OnCloseButtonClick()
    {
        UI.UIManager.inst.ClosePopup(ID);
    }

    /// <summary>
    /// The callback is nulled after the call, so it runs at most once per show.
    /// </summary>
    public override void OnClose(UI.UIControler.UIParameter orgParam) {
        base.OnClose(orgParam);

        if (onCloseButtonClick != null) {
            onCloseButtonClick();
            onCloseButtonClick = null;
        }
    }

    public void OnButtonClick()
    {
        if (onButtonClick != null)
        {
            onButtonClick();
        }
        onCloseButtonClick = null;
        AudioManager.Instance.PlaySound("sfx_ui_comfirm", false);
        UI.UIManager.inst.ClosePopup(ID);
    }

    #endregion

    public override void OnShow(UI.UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // orgParam must be a SingleButtonPopup.Parameter; any other type makes param null, and the
        // first flag check throws.
        var param = orgParam as SingleButtonPopup.Parameter;

        // Label fields whose flag is unset are left untouched, so a reused popup keeps whatever was
        // there before; the button callback is cleared when its flag is unset.
        if ((param.setType & SetType.title) > 0)
        {
            panel.LB_title.text = param.title;
        }

        if ((param.setType & SetType.description) > 0)
        {
            panel.LB_description.text = param.description;
        }

        if ((param.setType & SetType.buttonText) > 0)
        {
            panel.LB_buttonText.text = param.buttonText;
        }

        if ((param.setType & SetType.buttonEvent) > 0)
        {
            onButtonClick = param.buttonClickEvent;
        }
        else
        {
            onButtonClick = null;
        }

        onCloseButtonClick = param.closeButtonCallbackEvent;
    }

    [Serializable]
    protected class Panel
    {
        public UILabel LB_title;
        public UILabel LB_description;
        public UILabel LB_buttonText;
        public UIButton BTN_button;
        public UIButton BTN_closeButton;
    }
}
