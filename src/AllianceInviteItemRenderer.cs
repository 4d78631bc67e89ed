/*
 * Displays one player search result and opens the invite confirmation for that player when
 * clicked. SetData loads the portrait by number, so portrait 3 gives
 * Texture/Hero/player_portrait_3. It also formats power with thousands separators, turns the
 * language code into a name, and keeps the row so that OnItemClick can pass on its uid.
 */
using UnityEngine;
using UI;

public class AllianceInviteItemRenderer : MonoBehaviour
{
    public UITexture m_PlayerIcon;
    public UILabel m_PlayerName;
    public UILabel m_PlayerPower;
    public UILabel m_PlayerLanguage;

    private InviteSearchData m_InviteData;

    public void SetData(InviteSearchData inviteData)
    {
        BuilderFactory.Instance.HandyBuild(m_PlayerIcon, 
            "Texture/Hero/player_portrait_" + inviteData.portrait, 
            null, 
            true, 
            false,
            string.Empty);
        m_PlayerName.text = inviteData.name;
        m_PlayerPower.text = Utils.FormatThousands(inviteData.power.ToString());
        m_PlayerLanguage.text = Language.Instance.GetLanguageName(inviteData.language);
        m_InviteData = inviteData;
    }

    public void OnItemClick()
    {
        AllianceInviteConfirmPopup.Parameter p = new AllianceInviteConfirmPopup.Parameter();
        p.uid = m_InviteData.uid;

        UIManager.inst.OpenPopup("Alliance/AllianceInviteConfirmPopup", p);
    }
}
