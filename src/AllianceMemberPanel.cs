/*
 * One member row: shows an alliance member's name, power, city level and online indicator, and
 * passes a press of its button to the callback given in SetDetails. SetDetails caches the member,
 * user and city records that the member, user and city properties return. UpdateOnlineStatus later
 * rechecks presence against a list of online channel ids and returns the result to the expanded
 * header that owns the row.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceMemberPanel : MonoBehaviour
{
	public UILabel mPanelMemberName;
	public UILabel mPanelLevel;
	public UILabel mPanelPower;
	public UISprite mOnlineStateOn;
	public UISprite mOnlineStateOff;
    public UIButton mSendBtn;

	DB.AllianceMemberData m_MemberData = null;
	DB.UserData m_UserData = null;
	DB.CityData m_CityData = null;
    System.Action<DB.AllianceMemberData> m_Callback = null;

	public void SetDetails(DB.AllianceMemberData member, System.Action<DB.AllianceMemberData> callback)
	{
        m_Callback = callback;
		m_MemberData = member;
		m_UserData = DB.DBManager.inst.DB_User.Get(member.uid);
		m_CityData = DB.DBManager.inst.DB_City.GetByUid(member.uid);
		mPanelMemberName.text = m_UserData.userName;
        // Power is formatted with thousands separators; the level shown is the city's level.
        mPanelPower.text = Utils.FormatThousands(m_UserData.power.ToString());
		mPanelLevel.text = m_CityData.level.ToString();

		// The two sprites always have opposite states, so exactly one indicator shows for the
		// current flag.
		mOnlineStateOff.gameObject.SetActive(!m_UserData.online);
		mOnlineStateOn.gameObject.SetActive(m_UserData.online);

        if (mSendBtn != null && member.uid == PlayerData.inst.uid)
        {
            // disable to send to self.
            mSendBtn.isEnabled = false;
        }

	}
	
    // Define the button event functions for each button
	public void OnMemberBtnPressed()
	{
        // With no callback the press does nothing.
        if (m_Callback != null)
        {
            m_Callback(m_MemberData);
        }
	}

    public DB.AllianceMemberData member
    {
        get
        {
            return m_MemberData;
        }
    }

    public DB.CityData city
    {
        get
        {
            return m_CityData;
        }
    }

    public DB.UserData user
    {
        get
        {
            return m_UserData;
        }
    }

	public bool UpdateOnlineStatus(List<long> onlineStatus)
	{
        // Cleared first so a user missing from the list shows offline; the flag is written to the
        // shared user record, not only to this row.
        m_UserData.online = false;
		for (int i = 0; i < onlineStatus.Count; ++i)
		{
			if (onlineStatus[i] == m_UserData.channelId)
			{
				m_UserData.online = true;
				break;
			}
		}
        mOnlineStateOff.gameObject.SetActive(!m_UserData.online);
        mOnlineStateOn.gameObject.SetActive(m_UserData.online);
        // Returned so the owning header can add up its online members.
        return m_UserData.online;
	}
}
