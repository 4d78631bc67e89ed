/*
 * Shows the management subpage that matches the player's title in their own alliance. ShowPage
 * activates the object and then runs UpdatePage, which hides all five subpages and enables only
 * the one for the current title. With no alliance data, no member record for the player, or a
 * title outside 1, 2, 3, 4 and 6 (such as 5), every subpage stays hidden.
 */
using UnityEngine;

public class AllianceManagePage : MonoBehaviour
{
    public GameObject m_BlockListDlg;

    public GameObject m_HighlordPage;
    public GameObject m_DukePage;
    public GameObject m_BaronPage;
    public GameObject m_KnightPage;
    public GameObject m_VassalPage;

    public GameObject m_HighlordLeave;
    public GameObject m_HighlordDisban;

    public UIGrid m_HighlordGrid;

    public void ShowPage()
    {
        this.gameObject.SetActive(true);
        UpdatePage();
    }

    public void HidePage()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdatePage()
    {
        // Hiding every page first means a title change between calls never leaves two pages
        // visible.
        m_HighlordPage.SetActive(false);
        m_DukePage.SetActive(false);
        m_BaronPage.SetActive(false);
        m_KnightPage.SetActive(false);
        m_VassalPage.SetActive(false);
        var data = PlayerData.inst.allianceData;
        if (data != null)
        {
            var member = data.members.Get(PlayerData.inst.uid);
            if (member != null)
            {
                switch (member.title)
                {
                    case 6:
                        m_HighlordPage.SetActive(true);
                        // A highlord with other members gets Leave and a sole member gets Disband;
                        // for example, memberCount 1 shows only Disband. The grid is repositioned
                        // because one of its children was toggled.
                        m_HighlordLeave.SetActive(data.memberCount > 1);
                        m_HighlordDisban.SetActive(!(data.memberCount > 1));
                        m_HighlordGrid.Reposition();
                        break;
                    case 4:
                        m_DukePage.SetActive(true);
                        break;
                    case 3:
                        m_BaronPage.SetActive(true);
                        break;
                    case 2:
                        m_KnightPage.SetActive(true);
                        break;
                    case 1:
                        m_VassalPage.SetActive(true);
                        break;
                }
            }
        }
    }
}
