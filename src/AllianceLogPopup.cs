/*
 * Popup hosting the alliance log page behind three category buttons. OnShow subscribes to the
 * button bar, fills AllianceLogManager's shared tables and selects the first category; OnHide
 * reverses each step, which lets the tables be filled again on the next show.
 */
using UI;
using UnityEngine;

public class AllianceLogPopup : Popup
{
    public UILabel memberNormal;
    public UILabel memberPressed;

    public UILabel eventNormal;
    public UILabel eventPressed;

    public UILabel battleNormal;
    public UILabel battlePressed;

    public UILabel title;

    public UIButtonBar uiButtonBar;

    public AllianceLogPageRender logPageRender;

    public void OnCloseBtnClicked()
    {
        UIManager.inst.CloseTopPopup(null);
    }

    public void UpdateUI()
    {
        LocalizeCategoryLabel();
        SetDefaultCategory();
    }

    public void LocalizeCategoryLabel()
    {
        title.text = Utils.XLAT("alliance_log_header");
        memberNormal.text = memberPressed.text = Utils.XLAT("alliance_log_member");
        eventNormal.text = eventPressed.text = Utils.XLAT("alliance_log_event");
        battleNormal.text = battlePressed.text = Utils.XLAT("alliance_log_battle");
    }

    void SetDefaultCategory()
    {
        uiButtonBar.SelectedIndex = 0;
    }

    /// <summary>
    /// The button index goes unchanged to the page, which uses it as the manager's category key (0
    /// member, 1 event, 2 battle) and as each row's logType.
    /// </summary>
    private void OnCategoryBtnClicked(int index)
    {
        logPageRender.Show(index);
    }

    /// <summary>
    /// The handler is attached before UpdateUI selects index 0, and the shared tables are filled
    /// before any page binds rows.
    /// </summary>
    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        uiButtonBar.OnSelectedHandler += OnCategoryBtnClicked;
        AllianceLogManager.Instance.InitCommonData();
        UpdateUI();
    }

    /// <summary>
    /// Clearing the shared tables here lets the next OnShow call InitCommonData again without
    /// duplicate keys.
    /// </summary>
    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        uiButtonBar.OnSelectedHandler -= OnCategoryBtnClicked;
        logPageRender.Hide();
        AllianceLogManager.Instance.ClearCommonData();
    }
}
