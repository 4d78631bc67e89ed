/*
 * Shows a user's portrait and name text from the user data. A null user leaves both widgets
 * unchanged.
 */
using UnityEngine;

public class DragonKnightUserPanel : MonoBehaviour
{
    public UITexture m_UserPortrait;
    public UILabel m_UserName;

    public void SetData(DB.UserData userData)
    {
        if (userData != null)
        {
            CustomIconLoader.Instance.requestCustomIcon(m_UserPortrait, userData.PortraitIconPath, userData.Icon, false);
            m_UserName.text = userData.userName_Alliance_Name;
        }
    }
}
