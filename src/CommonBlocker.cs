/*
 * Builds a modal blocker that shows one of four layouts (error, confirmation, icon confirmation,
 * choice) from a Parameter object. Setting Parameter.type picks the layout and loads a default
 * displayType bit mask. OnShow then activates that layout's container, writes each field whose bit
 * is set, and stores the button callbacks. Bit meanings depend on the layout: bit 0 is the shared
 * title everywhere, while bits 1 and up name different widgets in each layout. Every click handler
 * asks UIManager to hide the blocker under the name "CommonBlocker" and then runs the stored
 * callback, if there is one.
 */
using System;
using UnityEngine;

public class CommonBlocker : UI.SystemBlocker {
    /// <summary>
    /// Carries what OnShow writes, with displayType read as a bit mask whose bits mean different
    /// widgets depending on type. The type setter overwrites displayType, so assign type before any
    /// custom displayType; in an object initializer that means listing type first.
    /// </summary>
    public class Parameter : UI.SystemBlocker.SystemBlockerParameter {
        public const int DEFUALT_DISPLAY_TYPE_ALL_DISPLAY = 128;
        /// <summary>
        /// 14 sets bits 1 to 3: icon, error title and description.
        /// </summary>
        public const int DEFUALT_ERROR_WARNING_TYPE = 14;
        /// <summary>
        /// 6 sets bits 1 and 2 of the confirmation layout, the description and the button callback,
        /// so the button label keeps its earlier text.
        /// </summary>
        public const int DEFUALT_CONFIRMATION = 6;
        /// <summary>
        /// The same value as the error default, but the icon confirmation layout reads it as icon,
        /// description and button callback; button text, bit 4, stays off.
        /// </summary>
        public const int DEFUALT_CONFIRMATION_ICON = 14;
        /// <summary>
        /// 86 is 2 + 4 + 16 + 64: icon, description, left callback and right callback of the choice
        /// layout. The warning bit, both button-text bits and the title bit stay off, so the
        /// warning is hidden and the default title is shown.
        /// </summary>
        public const int DEFUALT_CHOICE = 86;

        public int displayType = DEFUALT_DISPLAY_TYPE_ALL_DISPLAY;
        public string title;

        public string iconName;

        public string errorTitleText;
        public string descriptionText;
        public string warningText;

        public Action buttonEvent;
        public Action leftButtonEvent;
        public Action rightButtonEvent;

        public string buttonEventText;
        public string leftButtonEventText;
        public string rightButtonEventText;

        public bool hideCloseButton;
        public Action closeButtonCallbackEvent;
      
        /// <summary>
        /// The setter replaces displayType with the layout's default mask, and a value outside the
        /// four cases leaves displayType unchanged. If type is never assigned, _type stays error,
        /// the enum's first member.
        /// </summary>
        public CommonBlockerType type {
            get { return _type; }
            set {
                _type = value;
                switch (value) {
                    case CommonBlockerType.error:
                        displayType = DEFUALT_ERROR_WARNING_TYPE;
                        break;
                    case CommonBlockerType.confirmation:
                        displayType = DEFUALT_CONFIRMATION;
                        break;
                    case CommonBlockerType.iconConfirmation:
                        displayType = DEFUALT_CONFIRMATION_ICON;
                        break;
                    case CommonBlockerType.choice:
                        displayType = DEFUALT_CHOICE;
                        break;
                }
            }
        }

        private CommonBlockerType _type;
    }

    public enum CommonBlockerType {
        error,
        confirmation,
        iconConfirmation,
        choice
    }

    /// <summary>
    /// Bit flags for displayType. Bit 0 is the title in every layout, but bits 1 and up are reused,
    /// so one value names a different widget per layout. For example, 1 &lt;&lt; 2 is the error
    /// title, the confirmation button, the icon confirmation description or the choice description.
    /// The string constants are the titles OnShow writes before it checks the title bit.
    /// </summary>
    public struct PanelChangeType {
        public const int title = 1 << 0;

        public const int errorWarningIcon = 1 << 1;
        public const int errorWarningTitle = 1 << 2;
        public const int errorWarningDescription = 1 << 3;

        public const int confirmationDescription = 1 << 1;
        public const int confirmationButton = 1 << 2;
        public const int confirmationButtonText = 1 << 3;

        public const int iconConfirmationIcon = 1 << 1;
        public const int iconConfirmationDescription = 1 << 2;
        public const int iconConfirmationButton = 1 << 3;
        public const int iconConfirmationButtonText = 1 << 4;

        public const int ChoiceIcon = 1 << 1;
        public const int ChoiceDescription = 1 << 2;
        public const int ChoiceWarning = 1 << 3;
        public const int ChoiceLeftButton = 1 << 4;
        public const int ChoiceLeftButtonText = 1 << 5;
        public const int ChoiceRightButton = 1 << 6;
        public const int ChoiceRightButtonText = 1 << 7;

        public const string defaultTitle_Error = "Error";
        public const string defaultTitle_Confirmation = "Confirmation";
        public const string defaultTitle_IconConfirmation = "Confirmation";
        public const string defaultTitle_Choice = "Confirmation";
    }

    /// <summary>
    /// Ready displayType masks of the error layout.
    /// </summary>
    public struct TypeDisplay {
        /// <summary>
        /// 1 + 4 + 8 = 13: custom title, error title and description. Bit 1 is off, so the icon
        /// sprite keeps whatever it had.
        /// </summary>
        public const int exclude_icon = PanelChangeType.title | PanelChangeType.errorWarningTitle | PanelChangeType.errorWarningDescription;
        /// <summary>
        /// 4 + 8 = 12: error title and description only. Without bit 0 the panel title stays at
        /// defaultTitle_Error.
        /// </summary>
        public const int exclude_title_icon = PanelChangeType.errorWarningTitle | PanelChangeType.errorWarningDescription;
    }

    /// <summary>
    /// Ready displayType masks by layout and buttons.
    /// </summary>
    public struct ButtonDisplayType {
        public struct ConfirmationType {
            /// <summary>
            /// 1 + 2 + 4 + 8 = 15: custom title, description, button callback and button text of
            /// the confirmation layout.
            /// </summary>
            public const int one_button = PanelChangeType.title | PanelChangeType.confirmationDescription | PanelChangeType.confirmationButton | PanelChangeType.confirmationButtonText;
        }
    }

    /// <summary>
    /// Widget references held by the serialized panel field: one container per layout, plus the
    /// shared title label and close button.
    /// </summary>
    [Serializable]
    protected class Panel {
        public UILabel title;
        public Transform ErrorWarningContainer;
        public UISprite ErrorWarning_Icon;
        public UILabel ErrorWarning_Title;
        public UILabel ErrorWarning_Description;
        public Transform ConfirmationContainer;
        public UILabel Confirmation_Description;
        public UIButton Confirmation_Button;
        public UILabel Confirmation_ButtonText;
        public Transform iconConfirmationContainer;
        public UISprite iconConfirmation_Icon;
        public UILabel iconConfirmation_Description;
        public UIButton iconConfirmation_Button;
        public UILabel iconConfirmation_ButtonText;
        public Transform ChoiceContainer;
        public UISprite Choice_Icon;
        public UILabel Choice_Description;
        public UILabel Choice_Warning;
        public UIButton Choice_LeftButton;
        public UILabel Choice_LeftButtonText;
        public UIButton Choice_RightButton;
        public UILabel Choice_RightButtonText;

        public UIButton BT_Close;
    }

    /// <summary>
    /// OnShow writes the three button callbacks only when their bit is set, so a reused blocker
    /// keeps an earlier callback if a later mask leaves that bit off. onCloseButtonClick is
    /// replaced on every show with a Parameter.
    /// </summary>
    private Action onButtonClick;
    private Action onLeftButtonClick;
    private Action onRightButtonClick;
    private Action onCloseButtonClick;

    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Like the other click handlers, this requests the hide before the callback runs.
    /// </summary>
    public void OnCloseClick() {
        UI.UIManager.inst.HideSystemBlocker("CommonBlocker");
        if (onCloseButtonClick != null) {
            onCloseButtonClick.Invoke();
        }
    }

    public void OnButtonClick()
    {
        UI.UIManager.inst.HideSystemBlocker("CommonBlocker");

		if (onButtonClick != null) 
		{
			onButtonClick();
		}
    }

    public void OnLeftButtonClick()
    {
        UI.UIManager.inst.HideSystemBlocker("CommonBlocker");

        if (onLeftButtonClick != null)
        {
            onLeftButtonClick();
        }
    }

    public void OnRightButtonClick()
    {
        UI.UIManager.inst.HideSystemBlocker("CommonBlocker");

        if (onRightButtonClick != null)
        {
            onRightButtonClick();
        }
    }

    /// <summary>
    /// The base show runs first. If orgParam is null or of another type, the method stops there and
    /// the panel stays as it was. Otherwise each container is active only when type matches its
    /// layout.
    /// </summary>
    public override void OnShow(UI.UIControler.UIParameter orgParam) {
		base.OnShow(orgParam);

        var param = orgParam as Parameter;
        if (param == null)
            return;
        
        panel.BT_Close.gameObject.SetActive(param.hideCloseButton);
        onCloseButtonClick = param.closeButtonCallbackEvent;

        panel.ErrorWarningContainer.gameObject.SetActive(param.type == CommonBlockerType.error);
        panel.ConfirmationContainer.gameObject.SetActive(param.type == CommonBlockerType.confirmation);
        panel.iconConfirmationContainer.gameObject.SetActive(param.type == CommonBlockerType.iconConfirmation);
        panel.ChoiceContainer.gameObject.SetActive(param.type == CommonBlockerType.choice);

        // display Type = Error.
        if (param.type == CommonBlockerType.error)
        {
            // The default title is written first, and the shared title step at the end replaces it
            // when bit 0 is set. For example, the error default 14 leaves bit 0 off, so the label
            // reads defaultTitle_Error.
            panel.title.text = PanelChangeType.defaultTitle_Error;

            // Fields whose bit is off are not cleared, so the widget keeps what an earlier showing
            // wrote.
            if ((param.displayType & PanelChangeType.errorWarningIcon) > 0)
            {
                panel.ErrorWarning_Icon.spriteName = param.iconName;
            }

            if ((param.displayType & PanelChangeType.errorWarningTitle) > 0)
            {
                panel.ErrorWarning_Title.text = param.errorTitleText;
            }

            if ((param.displayType & PanelChangeType.errorWarningDescription) > 0)
            {
                panel.ErrorWarning_Description.text = param.descriptionText;
            }
        }


        // display Type = Confirmation
        if (param.type == CommonBlockerType.confirmation)
        {
            panel.title.text = PanelChangeType.defaultTitle_Confirmation;

            if ((param.displayType & PanelChangeType.confirmationDescription) > 0)
            {
                panel.Confirmation_Description.text = param.descriptionText;
            }

            if ((param.displayType & PanelChangeType.confirmationButton) > 0)
            {
                // The callback is only stored here, and OnButtonClick runs it. With the bit off,
                // the previous callback stays.
                onButtonClick = param.buttonEvent;
            }

            if ((param.displayType & PanelChangeType.confirmationButtonText) > 0)
            {
                panel.Confirmation_ButtonText.text = param.buttonEventText;
            }
        }

        // display Type = Icon with Confirmation 
        if (param.type == CommonBlockerType.iconConfirmation)
        {
            panel.title.text = PanelChangeType.defaultTitle_IconConfirmation;

            if ((param.displayType & PanelChangeType.iconConfirmationIcon) > 0)
            {
                panel.iconConfirmation_Icon.spriteName = param.iconName;
            }

            if ((param.displayType & PanelChangeType.iconConfirmationDescription) > 0)
            {
                panel.iconConfirmation_Description.text = param.descriptionText;
            }

            if ((param.displayType & PanelChangeType.iconConfirmationButton) > 0)
            {
                onButtonClick = param.buttonEvent;
            }

            if ((param.displayType & PanelChangeType.iconConfirmationButtonText) > 0)
            {
                panel.iconConfirmation_ButtonText.text = param.buttonEventText;
            }
        }

        // display Type = choice
        if (param.type == CommonBlockerType.choice)
        {
            panel.title.text = PanelChangeType.defaultTitle_Choice;

            // Choice example with DEFUALT_CHOICE (86): bits 1, 2, 4 and 6 are set. So the icon,
            // the description and both callbacks are written, the warning is hidden, and both
            // button labels keep their earlier text.
            if ((param.displayType & PanelChangeType.ChoiceIcon) > 0)
            {
                panel.Choice_Icon.spriteName = param.iconName;
            }

            if ((param.displayType & PanelChangeType.ChoiceDescription) > 0)
            {
                panel.Choice_Description.text = param.descriptionText;
            }

            if ((param.displayType & PanelChangeType.ChoiceWarning) > 0)
            {
                panel.Choice_Warning.text = param.warningText;
                panel.Choice_Warning.gameObject.SetActive(true);
            }
            else {
                // The warning label is hidden here and reactivated when a later choice has a warning.
                panel.Choice_Warning.gameObject.SetActive(false);
            }

            if ((param.displayType & PanelChangeType.ChoiceLeftButton) > 0)
            {
                onLeftButtonClick = param.leftButtonEvent;
            }

            if ((param.displayType & PanelChangeType.ChoiceLeftButtonText) > 0)
            {
                panel.Choice_LeftButtonText.text = param.leftButtonEventText;
            }

            if ((param.displayType & PanelChangeType.ChoiceRightButton) > 0)
            {
                onRightButtonClick = param.rightButtonEvent;
            }

            if ((param.displayType & PanelChangeType.ChoiceRightButtonText) > 0)
            {
                panel.Choice_RightButtonText.text = param.rightButtonEventText;
            }
        }

        // setting the common item
        if ((param.displayType & PanelChangeType.title) > 0)
        {
            // This runs after every layout branch, so a custom title (bit 0 in all layouts) wins
            // over the default title set above.
            panel.title.text = param.title;
        }
    }
}
