/*
 * Shows one collapsed rank row of the alliance member list: the title's icon, its name and an
 * online/total count. SetDetails fills it once from counts the caller has already computed.
 * UpdateOnlineStatus later recounts from the alliance database against a list of online channel
 * ids, and as a side effect writes each matching user's online flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceMemberHeader : MonoBehaviour, IOnlineUpdateable
{
    public UISprite mHeaderIcon;
	public UILabel mHeaderLabel;
	public UILabel mOnlineLabel;

	DB.AllianceData m_AllianceData = null;
    int m_Title = DB.AllianceMemberData.TITLE_VASSAL;

	public void SetDetails(DB.AllianceData allianceData, int title, int online, int total)
	{
		m_AllianceData = allianceData;
        m_Title = title;

        mHeaderIcon.spriteName = AllianceUtilities.GetTitleIconPath(title);
		mHeaderLabel.text = m_AllianceData.GetTitleName(title);
		mOnlineLabel.text = string.Format("({0}/{1})",online, total);
	}

    /// <summary>
    /// Read by the trade dialog's OnExpandRank to decide which rank flag to set.
    /// </summary>
    public int title
    {
        get
        {
            return m_Title;
        }
    }

    public void UpdateOnlineStatus(List<long> onlineStatus)
    {
        int online = 0;
        int total = 0;

        // Reads the player's current alliance from the database, not the data stored by
        // SetDetails.
        DB.AllianceData allianceData = DB.DBManager.inst.DB_Alliance.Get(PlayerData.inst.allianceId);
        foreach (DB.AllianceMemberData member in allianceData.members.datas.Values)
        {
            // Only members of this title with status 0 are counted. A member is online when its
            // channel id appears anywhere in the list; e.g. ids {5, 9} and two such members on
            // channels 9 and 12 give (1/2).
            if (member.title == this.title && member.status == 0)
            {
                DB.UserData userData = DB.DBManager.inst.DB_User.Get(member.uid);
                userData.online = false;
                total++;

                for (int i = 0; i < onlineStatus.Count; ++i)
                {
                    if (onlineStatus[i] == userData.channelId)
                    {
                        userData.online = true;
                        online++;
                        break;
                    }
                }
            }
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
