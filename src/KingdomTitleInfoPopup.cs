/*
 * Fills a popup from the WonderTitleInfo passed in its parameter: the name, an icon loaded from
 * TITLE_ICON_PATH plus the title's icon, and one benefit row per benefit pair. When
 * showKingBenefit is set and the title is not the king's, the king title's benefits are added
 * after the title's own. Rows are destroyed and the icon released on close. The view-info button,
 * shown only when needViewInfo is set, closes the popup and opens KingdomTitleDlg for the same
 * kingdom.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// One kingdom title: its name, icon and what it gives (a title's bonus in green, a penalty in
/// red), with the king's own bonuses when the holder is the king; it can lead on to all the
/// kingdom's titles.
/// </summary>
public class KingdomTitleInfoPopup : Popup
{
    public const string TITLE_ICON_PATH = "Texture/Kingdom/";
    public const string TITLE_DLG = "Wonder/KingdomTitleDlg";

    public class Parameter : Popup.PopupParameter
    {
        public int kingdomId;
        public WonderTitleInfo wonderTitleInfo;
        public bool showKingBenefit;
        public bool needViewInfo;
    }

    public UILabel titleName;
    public UITexture titleIcon;
    public UIGrid benefitGrid;
    public KingdomTitleBenefitSlotRenderer benefitTemplate;
    public UIButton viewInfoButton;

    private Parameter _param;
    private readonly List<GameObject> _rows = new List<GameObject>();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        _param = orgParam as Parameter;
        // With no parameter or no title, the widgets keep what they showed before and the
        // view-info button is left as it was.
        if (_param == null || _param.wonderTitleInfo == null)
            return;
        WonderTitleInfo info = _param.wonderTitleInfo;
        titleName.text = info.Name;
        BuilderFactory.Instance.HandyBuild(titleIcon, TITLE_ICON_PATH + info.icon, null, true);
        // Removes rows left from an earlier show before any are added.
        ClearRows();
        AddBenefits(info);
        // The check on the king's id keeps the king's bonuses from being listed twice when the
        // title shown is the king's.
        if (_param.showKingBenefit && info.id != ConfigWonderTitle.KING_ID)
            AddBenefits(ConfigManager.inst.DB_WonderTitle.Get(ConfigWonderTitle.KING_ID));
        benefitGrid.repositionNow = true;
        NGUITools.SetActive(viewInfoButton.gameObject, _param.needViewInfo);
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
        ClearRows();
        BuilderFactory.Instance.Release(titleIcon);
    }

    public void OnViewInfoClick()
    {
        // Taken before the popup closes. The dialog gets no player to name, so its rows open info
        // popups rather than appointing.
        int kingdomId = _param != null ? _param.kingdomId : 0;
        UIManager.inst.ClosePopup(ID);
        UIManager.inst.OpenDlg(TITLE_DLG, new KingdomTitleDlg.Parameter() { kingdomId = kingdomId }, true, true, true);
    }

    public void OnCloseBtnClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void AddBenefits(WonderTitleInfo info)
    {
        // A null info or a null benefit list adds no rows and leaves the grid as it is.
        List<Benefits.BenefitValuePair> benefits = info != null ? info.GetTitleBenefits() : null;
        if (benefits == null)
            return;
        foreach (Benefits.BenefitValuePair benefit in benefits)
        {
            GameObject row = NGUITools.AddChild(benefitGrid.gameObject, benefitTemplate.gameObject);
            row.SetActive(true);
            // Each row gets the title's type, the benefit's internal id as a string and its value,
            // and the slot renderer draws from these.
            row.GetComponent<KingdomTitleBenefitSlotRenderer>().SetData(info.titleType, benefit.internalID.ToString(), benefit.value);
            _rows.Add(row);
        }
    }

    private void ClearRows()
    {
        // Shared by OnShow and OnClose, so reopening never stacks rows from an earlier show.
        foreach (GameObject row in _rows)
            Destroy(row);
        _rows.Clear();
    }
}
