/*
 * Base class for dialogs. On open and close it registers or unregisters its dialogType with
 * BuilderFactory as a dialog, and on show it wires the back and close buttons. The back button is
 * shown only when UIManager's dialog stack holds more than one dialog. Back and close key presses
 * go through the buttons' click lists when the buttons exist, and otherwise straight to UIManager.
 */
using System;
using UnityEngine;

namespace UI
{
    public abstract class Dialog : UIControler
    {

        [HideInInspector]
        public string dialogType;

        [SerializeField]
        public UIManagerPanel uiManagerPanel;

        public class DialogParameter : UIControler.UIParameter {}

        /// <summary>
        /// Sets the buttons.
        /// </summary>
        /// <param name="showBack">If set to <c>true</c> show back.</param>
        public void SetButtons(bool showBack = true)
        {
            if (uiManagerPanel.BT_Back != null)
            {
                uiManagerPanel.BT_Back.gameObject.SetActive(showBack);

				// A handler is added only to an empty onClick list, so repeated shows add no
				// duplicates. A button that already has any handler never gets this one.
				if(uiManagerPanel.BT_Back.onClick.Count == 0)
				{
	                EventDelegate delegateFunc = new EventDelegate(this.OnBackButtonPress);
	                uiManagerPanel.BT_Back.onClick.Add(delegateFunc);
				}
            }

            if (uiManagerPanel.BT_Close != null)
            {
				if(uiManagerPanel.BT_Close.onClick.Count == 0)
				{
	                EventDelegate delegateFunc = new EventDelegate(this.OnCloseButtonPress);
	                uiManagerPanel.BT_Close.onClick.Add(delegateFunc);
				}
            }
        }

        [Serializable]
        public class UIManagerPanel
        {
            public UIButton BT_Back;
            public UIButton BT_Close;
        }

        #region Componentsevents

        protected override void _Open(UIControler.UIParameter orgParam)
        {
            BuilderFactory.Instance.Register(dialogType, BuilderFactory.UIType.dialog);
            base._Open(orgParam);
        }

        protected override void _Close(UIControler.UIParameter orgParam)
        {
            BuilderFactory.Instance.Unregister(dialogType, BuilderFactory.UIType.dialog);
            base._Close(orgParam);
        }

        /// <summary>
        /// Dialog on shows. Set button visibility
        /// </summary>
        public override void OnShow(UIControler.UIParameter orgParam)
        {
            base.OnShow(orgParam);
            SetButtons(UIManager.inst.dialogStackCount > 1);
        }

        /// <summary>
        /// OnBackHandler, which is empty here, runs first as the override point.
        /// </summary>
        public virtual void OnBackButtonPress()
        {
            OnBackHandler();
            UIManager.inst.BackToPreDlg();
        }

        public virtual void OnCloseButtonPress()
        {
            UIManager.inst.CloseDlg();
        }

        protected virtual void OnBackHandler() { }

        public void OnBackKeyPress()
        {
            if (uiManagerPanel.BT_Back != null)
            {
                // Runs the back button's click list even when SetButtons has hidden the button.
                // Without a back button, BackToPreDlg is called directly and OnBackHandler is
                // skipped.
                EventDelegate.Execute(uiManagerPanel.BT_Back.onClick);
            }
            else
            {
                UIManager.inst.BackToPreDlg();
            }
        }

        // If there is a close button, click it. If not, close the dialog
        public void OnCloseKeyPress()
        {
            if (uiManagerPanel.BT_Close != null)
            {
                EventDelegate.Execute(uiManagerPanel.BT_Close.onClick);
            }
            else
            {
                UIManager.inst.CloseDlg();
            }
        }

        #endregion
    }
}
