/*
 * Welcome popup for joining an alliance. It loads two textures on open, releases them on close,
 * and shows its join button only when its parameter asks for it. Joining opens the alliance join
 * dialog and closes this popup.
 */
using UnityEngine;
using UI;

public class AllianceJoinPopup : Popup {
    public class Parameter : PopupParameter
    {
        public bool showButton;
    }
    public UITexture m_Girl;
    public UITexture m_Banner;
    public UIButton BT_join;
    /// <summary>
    /// Session-wide flag set by AllianceJoinDlg so that dialog opens this popup only once.
    /// </summary>
    public static bool Displayed = false;
    public override void OnOpen(UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        
        BuilderFactory.Instance.Build(m_Girl,"Texture/Alliance/alliance_welcome_character", null);
        BuilderFactory.Instance.Build(m_Banner, "Texture/Alliance/first_join_alliance_banner", null);
    }

    public override void OnClose(UIParameter orgParam)
    {
        base.OnClose(orgParam);
        BuilderFactory.Instance.Release(m_Girl);
        BuilderFactory.Instance.Release(m_Banner);
    }

    public override void OnShow(UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // A null parameter, which AllianceJoinDlg passes, hides the join button.
        if (orgParam != null)
        {
            Parameter param = orgParam as Parameter;
            BT_join.gameObject.SetActive(param.showButton);
        }
        else
        {
            BT_join.gameObject.SetActive(false);
        }
    }

    public override void OnHide(UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }

    public void OnCloseClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnJoinClicked()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg",null);
        UIManager.inst.ClosePopup(ID);
    }
}
