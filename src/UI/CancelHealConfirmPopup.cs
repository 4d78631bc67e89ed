/*
 * Yes/no popup that runs the callback set by Init on Yes and then closes; No and Close only close
 * it. Without Init, Yes just closes.
 */
using System;

namespace UI
{
    public class CancelHealConfirmPopup:Popup
    {
        System.Action yes;

        public void OnYesBtnClick()
        {
            if (yes != null)
            {
                yes();
            }
            UIManager.inst.ClosePopup(ID);
        }

        public void OnNoBtnClick()
        {
            UIManager.inst.ClosePopup(ID);
        }

        public void OnCloseBtnClick()
        {
            UIManager.inst.ClosePopup(ID);
        }

        public void Init(System.Action yes)
        {
            this.yes = yes;
        }
    }
}
