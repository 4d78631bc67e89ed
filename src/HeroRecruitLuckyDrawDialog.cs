using UI;
using UnityEngine;

/// <summary>
/// Shows what a hero draw gave: the card turns over to the hero, its fragments or an item. The
/// recruit-again buttons show only when asked for; closing goes back to the screen before.
/// </summary>
public class HeroRecruitLuckyDrawDialog : Dialog
{
    public class Parameter : Dialog.DialogParameter
    {
        public HeroRecruitPayloadData heroPayload;
        public bool showButton;
        public HeroRecruitDataGold heroRecruitData;
    }

    public HeroCardRotator m_Rotator;
    public GameObject m_ButtonRoot;
    public UIButton m_CloseButton;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        Parameter parameter = orgParam as Parameter;
        if (parameter == null || parameter.heroPayload == null)
            return;
        NGUITools.SetActive(m_ButtonRoot, false);
        // The close button waits for the card to turn, so the result is seen before leaving.
        NGUITools.SetActive(m_CloseButton.gameObject, false);
        bool showButton = parameter.showButton;
        m_Rotator.Play(parameter.heroPayload, () =>
        {
            NGUITools.SetActive(m_ButtonRoot, showButton);
            NGUITools.SetActive(m_CloseButton.gameObject, true);
        });
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        m_Rotator.Reset();
    }

    public void OnCloseButtonClicked()
    {
        UIManager.inst.BackToPreDlg();
    }
}
