/*
 * Displays one contact with an online or offline tint and opens the profile dialog from the info
 * button. Clicks on the bar or its manage button go to the owner through onBarClick, carrying the
 * contact's uid.
 */
using UnityEngine;
using UI;
using DB;

public class ContactDetailBar : MonoBehaviour
{
	[System.Serializable]
	protected class Panel
	{
		[Tooltip("The Contact bar online color")]
		public Color onlineColor;
		[Tooltip("The Contact bar offline color")]
		public Color offlineColor;
		public UISprite state;
		public UITexture playerIcon;
		public UILabel playerName;
		public UIButton BT_Bar;
		public UIButton BT_Manage;
	}

	public long uid{ get; private set; }
	private bool _isOnline = true;

	/// <summary>
	/// The tint is applied only when the value changes; because the field starts true, a new bar
	/// set up as online keeps the sprite's prefab color.
	/// </summary>
	public bool isOnline { 
		get { 
			return _isOnline;
		} 
		set {
			if (_isOnline != value) {
				_isOnline = value;
				panel.state.color = _isOnline ? panel.onlineColor : panel.offlineColor;
			} 
		} 
	}

	public System.Action<long> onBarClick;
	[SerializeField]
	private Panel panel;

	public void OnBarClick()
	{
		if (onBarClick != null)
			onBarClick (uid);
	}

	public void OnManagerButtonClick()
	{
		if (onBarClick != null)
			onBarClick(uid);
	}

	public void OnPlayerInfoButtonClick()
	{
		UIManager.inst.CloseAllPopup ();
		PlayerProfileDlgDetail.Parameter para = new PlayerProfileDlgDetail.Parameter ();
		para.uid = uid;
		UIManager.inst.OpenDlg ("PlayerProfile/PlayerProfileDlgDetail", para);
	}


	public void Setup(long inUid, bool onlineState)
	{
		isOnline = onlineState;
		uid = inUid;
		// If the uid is not in the local user table, the icon and name keep whatever they showed
		// before.
		var user = DBManager.inst.DB_User.Get(inUid);
		if (user != null) {
			CustomIconLoader.Instance.requestCustomIcon (panel.playerIcon, UserData.GetPortraitIconPath (user.portrait), user.Icon);
			panel.playerName.text = user.userName_Kingdom_Alliance_Name;
		}
	}
}
