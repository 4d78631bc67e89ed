/*
 * Shows the "not enough" popup for the casino currencies and links to the store. A type containing
 * "casino1" selects the wheel's talus texts and icon, reveals a next-free-spin countdown refreshed
 * on every Oscillator second tick, and opens the store on the Talus tab. Any other type uses the
 * card texts, the rune stone icon and the Card tab. The countdown is filled immediately on show so
 * it is not blank until the first tick.
 */
using System;
using UnityEngine;
using UI;

public class CasinoGetMorePopup : Popup
{
    public UILabel nextFreeTime;
    public UILabel panelTitle;
    public UILabel panelDetailes;
    public UITexture iconTexture;

    private string type;

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);

        CasinoGetMorePopup.Parameter parameter = orgParam as CasinoGetMorePopup.Parameter;
        if (null != parameter)
        {
            type = parameter.type;
        }

        // Only the wheel variant shows a free-spin countdown, so the per-second handler is
        // attached only then and removed under the same test in OnHide.
        if (type.Contains("casino1"))
        {
            nextFreeTime.gameObject.SetActive(true);
            AddEventHandler();
        }

        ExecuteInSecond(0);
        ShowPanelDetails();
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        if(type.Contains("casino1"))
            RemoveEventHandler();
    }

    public void ShowPanelDetails()
    {
        string path = "Texture/ItemIcons/";

        if (type.Contains("casino1"))
        {
            panelTitle.text = Utils.XLAT("tavern_wheel_not_enough_title");
            panelDetailes.text = Utils.XLAT("tavern_wheel_not_enough_description");
            path += "item_casino_knucklebone_tiny";
        }
        else
        {
            panelTitle.text = Utils.XLAT("tavern_cards_not_enough_title");
            panelDetailes.text = Utils.XLAT("tavern_cards_not_enough_description");
            path += "item_casino_rune_stone_tiny";
        }

        BuilderFactory.Instance.HandyBuild(iconTexture, path, null);
    }

    public void OnGetMoreBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
        // The popup closes before the store opens, and the store tab follows the same type test as
        // the texts.
        UIManager.inst.OpenDlg("Casino/CasinoStoreDlg", new CasinoStoreDlg.Parameter() { displayType = type.Contains("casino1") ? (int)CasinoStoreDlg.DisplayType.Talus : (int)CasinoStoreDlg.DisplayType.Card }, true, true, true);
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    #region Public
    private void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += ExecuteInSecond;
    }

    private void RemoveEventHandler()
    {
        // Unsubscribes only while the Oscillator still exists, so hiding during teardown does not
        // access it.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= ExecuteInSecond;
        }
    }

    private void ExecuteInSecond(int time = 0)
    {
        // FreeSpinLeftTime counts down to the end of the current server day, when the free spin
        // returns.
        nextFreeTime.text = string.Format(Utils.XLAT("tavern_wheel_next_free_spin"), CasinoFunHelper.Instance.FreeSpinLeftTime);
    }
    #endregion

    public class Parameter : PopupParameter
    {
        public string type;
    }
}
