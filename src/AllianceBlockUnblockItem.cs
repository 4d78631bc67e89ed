/*
 * Shows one user row in the block list dialog. SetDetails stores the member id and fills the
 * labels and portrait, and each button passes that id to the callback the dialog subscribed.
 */
using UnityEngine;

public class AllianceBlockUnblockItem : MonoBehaviour {

    public System.Action<int> onBlockBtnPressed;
    public System.Action<int> onUnblockBtnPressed;

    public UILabel mName;
    public UILabel mPower;
    public UILabel mLevel;
    public UITexture mPortrait;
    
	/// <summary>
	/// Stays -1 until SetDetails runs, so a press before that reports -1.
	/// </summary>
	private int m_MemberID = -1;

	public void SetDetails(int memberID, string name, int portrait, int power, int level, string customIconUrl)
	{
		m_MemberID = memberID;

		mName.text = name;
		mPower.text = power.ToString();
		mLevel.text = level.ToString();

        CustomIconLoader.Instance.requestCustomIcon(mPortrait, "Texture/Hero/Portrait_Icon/player_portrait_icon_" + portrait, customIconUrl, false);
	}

    public void OnBlockBtnPressed()
    {
        if (onBlockBtnPressed != null)
        {
            onBlockBtnPressed(m_MemberID);
        }
    }

    public void OnUnblockBtnPressed()
    {
        if (onUnblockBtnPressed != null)
        {
            onUnblockBtnPressed(m_MemberID);
        }
    }
}
