/*
 * Shows a player's equipped gear or a closed notice, depending on userData setting 1, then passes
 * the user data to every slot. Start hides both views until SetData runs.
 */
using UnityEngine;
using DB;
using I2.Loc;

public class PlayerProfileDetailEquipmentPanel : MonoBehaviour
{
    public PlayerProfileDetailEquipmentSlot[] m_Slots;
    public GameObject m_RootNode;
    public GameObject m_ClosedTip;

    void Start()
    {
        m_RootNode.SetActive(false);
        m_ClosedTip.SetActive(false);
    }

    public void SetData(UserData userData)
    {
        bool showEquipments = userData.IsSettingOn(1);
        m_RootNode.SetActive(showEquipments);
        m_ClosedTip.SetActive(!showEquipments);

		if (m_Slots != null) {
			for (int i = 0; i < m_Slots.Length; i++) {
				m_Slots [i].SetData (userData);
			}
		}
    }

}
