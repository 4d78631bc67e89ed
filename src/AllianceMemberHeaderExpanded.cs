/*
 * Shows one expanded rank section: the header row plus one cloned AllianceMemberPanel for each
 * matching member, stacked downward. SetDetails builds the panels and sizes the section to fit
 * them. UpdateOnlineStatus hands the online list to each panel and counts the ones that report
 * online, so its total is the number of panels built rather than a fresh database count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceMemberHeaderExpanded : MonoBehaviour, IOnlineUpdateable
{
    public UISprite mHeaderIcon;
	public UILabel mHeaderLabel;
	public UILabel mOnlineLabel;
	public GameObject mMemberItemPrefab;
    public UIWidget mPanelFrame;

	DB.AllianceData m_AllianceData = null;
    int m_Title = DB.AllianceMemberData.TITLE_VASSAL;
	List<AllianceMemberPanel> m_AllianceMembers = new List<AllianceMemberPanel>();

	public void SetDetails(DB.AllianceData allianceData, int title, int online, int total, System.Action<DB.AllianceMemberData> callback)
	{
		m_AllianceData = allianceData;
        m_Title = title;

        mHeaderIcon.spriteName = AllianceUtilities.GetTitleIconPath(title);
		mHeaderLabel.text = m_AllianceData.GetTitleName(title);
		mOnlineLabel.text = string.Format("({0}/{1})",online, total);

		// Rows start at the template's own y and each one moves down by the template height; e.g.
		// y = -60 and height 40 with three members place rows at -60, -100 and -140 and leave ypos
		// at -180.
		float ypos = mMemberItemPrefab.transform.localPosition.y;
		float height = mMemberItemPrefab.GetComponent<UIWidget>().height;

        UIWidget mainPanel = GetComponent<UIWidget>();

		foreach (DB.AllianceMemberData member in allianceData.members.datas.Values)
		{
			// Same member filter as the collapsed header: this title and status 0.
			if (member.title == title && member.status == 0)
			{
                AllianceMemberPanel panel = Utils.DuplicateGOB(mMemberItemPrefab).GetComponent<AllianceMemberPanel>();
                panel.gameObject.SetActive(true);
				panel.SetDetails(member, callback);
                Utils.SetLPY(panel.gameObject, ypos);
                ypos -= height;

				m_AllianceMembers.Add(panel);
			}
		}

        // ypos ends just below the last row, so its negation becomes the section height; with the
        // example above the widget becomes 180 tall.
        mainPanel.height = -(int)(ypos);
	}

    public int title
    {
        get
        {
            return m_Title;
        }
    }

    public void UpdateOnlineStatus(List<long> status)
    {
        int online = 0;
        int total = m_AllianceMembers.Count;

		for (int i = 0; i < total; ++i)
		{
			AllianceMemberPanel panel = m_AllianceMembers[i];
			if (panel.UpdateOnlineStatus(status) == true)
				++online;
		}

        mOnlineLabel.text = string.Format("({0}/{1})", online, total);
    }

    GameObject IOnlineUpdateable.gameObject
    {
        get
        {
            return this.gameObject;
        }
    }

}
