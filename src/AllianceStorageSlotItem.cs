/*
 * Shows one member's row in an alliance warehouse list: the row number, the player's name and
 * portrait, and their stored resource amounts. Clicking the row toggles it between a collapsed and
 * an expanded layout. After a toggle, the owning table is repositioned so the rows below shift to
 * fit the new height.
 */
using UnityEngine;

public class AllianceStorageSlotItem : MonoBehaviour {
	
	public UILabel m_indexLabel;
	public UITexture m_playerIconTexture;
	public UILabel m_playerNameLabel;
	public UILabel m_resourceWeightLabel;
	public UILabel m_foodLabel;
	public UILabel m_woodLabel;
	public UILabel m_oreLabel;
	public UILabel m_silverLabel;
	public UIWidget m_backgroundWidget;
	public Transform m_arrawTransform;
	/// <summary>
	/// Index 0 is the collapsed height and index 1 is the expanded height, so the array needs at
	/// least two entries.
	/// </summary>
	public int[] m_backgroundHeight;
	public GameObject m_rootOpened;
	
	protected bool m_isOpened = false;
	
	protected UITable _ParentTable;
	
	public UITable ParentTable
	{
		get{ return _ParentTable; }
		set{ _ParentTable = value; }
	}
	
	public void SetData(int index, long userId, DB.AllianceWareHouseData.ResourceData resourceData)
	{
		m_indexLabel.text = index.ToString();
		DB.UserData user = DB.DBManager.inst.DB_User.Get(userId);
		// When the user record is missing, only the index label is filled and the open state is
		// not refreshed.
		if(user == null)
		{
			return;
		}
		m_playerNameLabel.text = user.userName;
		string url = DB.UserData.GetPortraitIconPath(user.portrait);
		CustomIconLoader.Instance.requestCustomIcon( m_playerIconTexture,url,user.Icon, false);
		
		m_resourceWeightLabel.text = Utils.FormatShortThousandsLong(resourceData.TotalWeight);
		m_foodLabel.text = Utils.FormatShortThousandsLong(resourceData.food);
		m_woodLabel.text = Utils.FormatShortThousandsLong(resourceData.wood);
		m_oreLabel.text = Utils.FormatShortThousandsLong(resourceData.ore);
		m_silverLabel.text = Utils.FormatShortThousandsLong(resourceData.sliver);
		
		// Reapplies the current open state so a reused row matches its flag.
		RefreshOpenState();
	}
	
	public void OnItemClicked()
	{
		m_isOpened = !m_isOpened;
		RefreshOpenState();
		// The table is repositioned because the row's height has just changed and the rows below
		// must move.
		if(ParentTable)
		{
			ParentTable.Reposition();
		}
	}
	
	protected void RefreshOpenState()
	{
		m_backgroundWidget.height = m_backgroundHeight[m_isOpened?1:0];
		// When open, the arrow is turned -90 degrees about the z axis.
		m_arrawTransform.localRotation = Quaternion.AngleAxis(m_isOpened? -90 : 0, Vector3.forward);
		m_rootOpened.SetActive(m_isOpened);
	}
}
