/*
 * Shows the profile of one player, picked by uid, in either a self layout or an other-player
 * layout. OnOpen or OnShow stores the uid. OnShow then sends player:loadUserProfile, whose reply
 * rebuilds the stats table, and Player:loadUserBasicInfo, whose reply calls UpdateUI to refill the
 * header, alliance symbol, portrait, bottom buttons and title controls from
 * DBManager.inst.DB_User. UpdateState picks the scroll view and table that UpdateTable and
 * UpdateHeroInfo write into, so it runs in OnShow and again at the start of UpdateUI. A hero data
 * listener keeps the artifact slots current while the dialog is shown and is removed in OnHide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using UI;
using UnityEngine;


public class PlayerProfileDlgDetail:Dialog
{
	/// <summary>
	/// UI控件，类型为UILabe，显示"玩家详情"字样
	/// </summary>
	public UILabel title;

	/// <summary>
	/// UI控件，类型为PlayerProfileInfo，显示玩家的基本信息
	/// </summary>
	public PlayerProfileInfo info;

	/// <summary>
	/// UI控件，类型为AllianceSymbol，显示联盟标志
	/// </summary>
	public AllianceSymbol mAllianceSymbol;

	/// <summary>
	/// UI控件，类型为UITexture，显示玩家头像预览
	/// </summary>
	public UITexture image;

	/// <summary>
	/// UI控件，类型为UIScrollView，显示玩家自己的详细，只在玩家的详情界面中使用
	/// </summary>
	public UIScrollView scrollViewSelf;

	/// <summary>
	/// UI控件，类型为UIScrollView，显示玩家自己的详细，只在其他玩家的详情界面中使用
	/// </summary>
	public UIScrollView scrollViewOther;

	/// <summary>
	/// UI控件，类型为UITable，显示玩家的详细信息条目，只在玩家的详情界面中使用
	/// </summary>
	public UITable detailTableSelf;

	/// <summary>
	/// UI控件，类型为UITable，显示玩家的详细信息条目，只在其他玩家的详情界面中使用
	/// </summary>
	public UITable detailTableOhter;

	/// <summary>
	/// UI控件，玩家的详情界面，只在查看其他玩家的详情界面中使用
	/// </summary>
	public GameObject otherView;

	/// <summary>
	/// UI控件，玩家的详情界面，只在查看自己的详情界面中使用
	/// </summary>
	public GameObject selfView;

	/// <summary>
	/// UI控件，发送世界礼物的按钮
	/// </summary>
	public UIButton btnSendWonderGift;

	/// <summary>
	/// UI控件，类型为UIButton，联盟按钮容器
	/// </summary>
	public UIButton btn1;

	/// <summary>
	/// UI控件，类型为UILabel，联盟按钮容器在初始化时显示的label
	/// </summary>
	public UILabel btnLabel1;

	/// <summary>
	/// UI控件，类型为UIButton，评论按钮容器
	/// </summary>
	public UIButton btn2;

	/// <summary>
	/// UI控件，类型为UILabel，评论按钮容器在初始化时显示的label
	/// </summary>
	public UILabel btnLabel2;

	/// <summary>
	/// UI控件，类型为UIButton，私信按钮容器
	/// </summary>
	public UIButton btn3;

	/// <summary>
	/// UI控件，类型为UILabel，私信按钮容器在初始化时显示的label
	/// </summary>
	public UILabel btnLabel3;

	/// <summary>
	/// UI控件，类型为UIButton，管理按钮容器
	/// </summary>
	public UIButton btn4;

	/// <summary>
	/// UI控件，类型为UILabel，管理按钮容器在初始化时显示的label
	/// </summary>
	public UILabel btnLabel4;

	/// <summary>
	/// 玩家详情弹窗中的条目容器
	/// </summary>
	public Icon contentTemplate;

	/// <summary>
	/// 玩家详情弹窗中的条目分割标题
	/// </summary>
	public Icon titleTemplate;

	/// <summary>
	/// Title display: UpdateNominateBtnStatus shows titleSprite when the viewed player has no title
	/// (Title &lt;= 0), and otherwise shows titleTexture with the title icon; titleText gets the
	/// title's name or the generic titles label.
	/// </summary>
	public UISprite titleSprite;
	public UITexture titleTexture;
	public UILabel titleText;

	// 英雄&个性化new状态标记
	public UISprite heroProfileNewSprite;

	/// <summary>
	/// Shown only while the viewed player's kingdom wonder is cached and protected, and either the
	/// local player is king or the viewed player holds a title.
	/// </summary>
	public UIButton nominateButton;
	/// <summary>
	/// Receives the viewed player's UserData in UpdateHeroInfo.
	/// </summary>
	public PlayerProfileDetailEquipmentPanel equipmentPanel;

	/// <summary>
	/// Every slot here, and artifactTimeLimitedSlot, is refreshed for uid by UpdateArtifactStatus
	/// on each UpdateState and on each hero data update.
	/// </summary>
	public ArtifactSlot[] allArtifactSlot;
	public ArtifactTimeLimitedSlot artifactTimeLimitedSlot;

	/// <summary>
	/// Repositioned at the end of UpdateUI, after the buttons have been shown or hidden.
	/// </summary>
	public UIGrid buttonContainer;

	private const string IMAGE_PRE = "Texture/Hero/player_portrait_";

	/// <summary>
	/// 玩家的uid
	/// </summary>
	private long uid = 0;

	/// <summary>
	/// 显示玩家详情的UIScrollView
	/// </summary>
	private UIScrollView scrollView;

	/// <summary>
	/// 显示玩家详情条目的UITable
	/// </summary>
	private UITable detailTable;

	// 弹窗打开时的参数
	public new class Parameter:Dialog.DialogParameter
	{
		/// <summary>
		/// Target player's uid; when it equals PlayerData.inst.uid the self layout is used.
		/// </summary>
		public long uid;
	}

	/// <summary>
	/// 打开玩家详情弹窗
	/// </summary>
	/// <param name="param"></param>
	public override void OnOpen(UIControler.UIParameter param = null)
	{
		// Expects a Parameter; OnShow also accepts a missing one and then keeps the uid stored
		// here.
		Parameter p = param as Parameter;
		uid = p.uid;
	}

	public override void OnClose (UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		// The third-party entries of the hero bag and the gem inventory are cleared on close, not
		// when the dialog is only hidden.
		DBManager.inst.GetInventory (BagType.Hero).ClearThirdPartyInventory ();
		DBManager.inst.DB_Gems.ClearThirdPartyInventory ();
	}

	/// <summary>
	/// Raises the show event.
	/// </summary>
	/// <param name="param">弹窗的切换参数</param>
	public override void OnShow(UIControler.UIParameter param = null)
	{
		base.OnShow (param);
		// A null or other-typed param keeps the uid from OnOpen or the previous show, so coming
		// back to this dialog shows the same player again.
		Parameter p = param as Parameter;
		if (p!=null) {
			uid = p.uid;
		}
		// AddEventHandler removes before adding, so repeated shows leave a single subscription.
		AddEventHandler();

		// Both requests go out on every show; their callbacks fill the table and the rest of the
		// UI when the replies arrive.
		SendMsg (uid);
		LoadUserBasicInfo (uid);
		// Picks the self or other layout at once, before any reply, and refreshes the artifact
		// slots.
		UpdateState ();
	}

	/// <summary>
	/// 隐藏玩家详情弹窗
	/// </summary>
	/// <param name="param">弹窗的切换参数</param>
	public override void OnHide(UIControler.UIParameter param = null)
	{
		base.OnHide (param);
		// The listeners are dropped while hidden; UpdateBtns clears and adds them again.
		btn1.onClick.Clear ();
		btn2.onClick.Clear ();
		btn3.onClick.Clear ();
		btn4.onClick.Clear ();
		artifactTimeLimitedSlot.ClearData();
		RemoveEventHandler();
	}

	#region 按钮事件处理
	/// <summary>
	/// 返回按钮的回调
	/// </summary>
	public void OnBackBtnClick ()
	{
		UIManager.inst.BackToPreDlg ();
	}

	/// <summary>
	/// 关闭按钮的回调
	/// </summary>
	public void OnCloseBtnClick ()
	{
		UIManager.inst.CloseDlg();
	}

	/// <summary>
	/// 重命名按钮的回调
	/// </summary>
	public void OnRenameBtnClick ()
	{
		PlayerProfileRenamePopup.Parameter popupParam = new PlayerProfileRenamePopup.Parameter ();
		// UpdateUI runs when the rename popup closes, so the header shows the new name.
		popupParam.closeCallBack = OnRenamePopupClose;
		UIManager.inst.OpenPopup("PlayerProfileRenamePopup",popupParam);
	}

	/// <summary>
	/// Acts only when the viewed player's UserData and the WonderData of that player's kingdom are
	/// cached and the wonder state is "protected"; it then loads title info for that kingdom and
	/// opens either the king's title dialog or a title info popup.
	/// </summary>
	public void OnNominateBtnClick(){
		DB.UserData ud = DBManager.inst.DB_User.Get (uid);

		if (ud != null) {
			DB.WonderData wd = DBManager.inst.DB_Wonder.Get (ud.world_id);
			if (wd != null && wd.State == "protected") {
				Hashtable postData = new Hashtable ();
				postData.Add ("target_world_id", ud.world_id);

				MessageHub.inst.GetPortByAction ("wonder:loadTitleInfo").SendRequest (postData, (result, data) => {
					if (result) {
						if (data != null) {
							// When the reply carries a Hashtable it is merged into the wonder
							// title config before either view opens.
							ConfigManager.inst.DB_WonderTitle.UpdateWonderTitleData (data as Hashtable, true);
						}

						// A king gets the full title dialog. needNominateUserId is the viewed uid
						// only when the local player is this kingdom's king and is viewing someone
						// else: a king with uid 100 viewing uid 200 passes 200, viewing himself
						// passes 0, and the king of another kingdom passes 0.
						if (PlayerData.inst.userData.IsKing) {
							UIManager.inst.OpenDlg ("Wonder/KingdomTitleDlg",
								new KingdomTitleDlg.Parameter () {
									kingdomId = ud.world_id,
									needNominateUserId = (wd != null && wd.KING_UID == PlayerData.inst.uid && wd.KING_UID != uid) ? uid : 0
								}, true, true, true);
						} else {
							// Other players see the info popup for the viewed player's current
							// title, looked up by its number as a string; nothing opens if the
							// config has no such title.
							WonderTitleInfo titleInfo = ConfigManager.inst.DB_WonderTitle.Get (ud != null ? ud.Title.ToString () : string.Empty);
							if (titleInfo != null)
								UIManager.inst.OpenPopup ("Wonder/KingdomTitleInfoPopup",
									new KingdomTitleInfoPopup.Parameter () {
										kingdomId = ud.world_id, 
										wonderTitleInfo = titleInfo,  
										showKingBenefit = (ud!=null && ud.IsKing),
										needViewInfo = false
									});
						}
					}
				}, true);
			}
		}		
	}

	/// <summary>
	/// 关闭重命名弹窗的回调
	/// </summary>
	private void OnRenamePopupClose ()
	{
		UpdateUI ();
	}

	public void OnChangePortraitClick ()
	{
		UIManager.inst.OpenDlg ("PlayerProfile/PlayerProfileChangePortraitDlg", null, true, true, true);
	}

	/// <summary>
	/// 打开修改签名的弹窗
	/// </summary>
	public void OnChangeMottoBtnClick()
	{
		// Closing the popup refreshes the whole UI so the new signature shows.
		UIManager.inst.OpenPopup ("PlayerProfileChangeMottoPopup", new PlayerProfileChangeMottoPopup.Parameter ()
		{
			closeCallBack = UpdateUI
		});
	}

	/// <summary>
	/// 点击发送王国宝物按钮的回调
	/// </summary>
	public void OnButtonSendWonderGiftClicked(){
		DB.UserData user = DBManager.inst.DB_User.Get (uid);
		if (user != null) {
			// The gift dialog gets the viewed uid as receiver only when both players are in the
			// same kingdom; otherwise receiverId is 0.
			long receiverId = PlayerData.inst.userData.world_id == user.world_id ? uid : 0L;

			WonderGiftDlg.Parameter p = new WonderGiftDlg.Parameter () {
				receiverId = receiverId
			};
			UIManager.inst.OpenDlg ("Wonder/WonderGiftDlg", p, true, true, true);
		}
	}
	#endregion


	/// <summary>
	/// 更新详情弹窗的界面
	/// </summary>
	private void UpdateUI()
	{
		// UpdateState comes first because it sets scrollView, which UpdateHeroInfo resets.
		UpdateState ();
		UpdateHeroInfo ();
		UpdateTitle ();
		UpdateSymbol ();
		UpdateImage ();
		UpdateBtns ();
		UpdateHeroProfileNewStatus ();

		// Runs after every button has been shown or hidden, so the grid lays out the final set.
		buttonContainer.repositionNow = true;
		buttonContainer.Reposition ();
	}

	private void UpdateHeroProfileNewStatus()
	{
		// With no sprite assigned, nothing is changed.
		if (heroProfileNewSprite) {
			NGUITools.SetActive (heroProfileNewSprite.gameObject, HeroProfileUtils.HasNewHeroProfile ());
		}
	}

	/// <summary>
	/// The self layout is used when uid matches the local player's uid; the chosen scrollView and
	/// detailTable are the ones every later table and header update writes to.
	/// </summary>
	void UpdateState(){
		otherView.SetActive (uid == PlayerData.inst.uid ? false : true);
		selfView.SetActive (uid == PlayerData.inst.uid ? true : false);
		if (uid == PlayerData.inst.uid) {
			otherView.SetActive (false);
			selfView.SetActive (true);
			scrollView = scrollViewSelf;
			detailTable = detailTableSelf;
		} else {
			otherView.SetActive (true);
			selfView.SetActive (false);
			scrollView = scrollViewOther;
			detailTable = detailTableOhter;
		}

		UpdateArtifactStatus ();
	}
	#region 玩家详情界面底部按钮相关的逻辑
	/// <summary>
	/// 更新底部按钮的状态
	/// </summary>
	private void UpdateBtns()
	{
		// Expects the viewed player's UserData to be cached already; all choices below read from
		// it.
		DB.UserData userData = DBManager.inst.DB_User.Get (uid);

		// Listeners are cleared before adding, so repeated UpdateUI calls do not stack handlers.
		btn1.onClick.Clear ();
		btn2.onClick.Clear ();
		btn3.onClick.Clear ();
		btn4.onClick.Clear ();
		btn1.isEnabled = true;
		// btn1 has three cases. If the viewed player is in an alliance, it opens the local
		// player's alliance dialog or a view of the other alliance. If only the local player is in
		// one, it offers an invite, enabled from TITLE_DUKE rank upward. If neither is, it stays
		// disabled.
		if (userData.allianceId != 0) {
			if (userData.allianceId == PlayerData.inst.allianceId) {
				btn1.onClick.Add (new EventDelegate (OnAllianceBtnClick));
			} else {
				btn1.onClick.Add (new EventDelegate (OnOtherAllianceBtnClick));
			}  
			btnLabel1.text = Utils.XLAT("id_uppercase_alliance");
		} else if (PlayerData.inst.allianceId != 0) {
			// The local player's own member entry decides whether inviting is allowed.
			AllianceMemberData member = PlayerData.inst.allianceData.members.Get (PlayerData.inst.uid);
			if (member.title >= AllianceMemberData.TITLE_DUKE)
				btn1.onClick.Add (new EventDelegate (OnInviteAllianceBtnClick));
			else
				btn1.isEnabled = false;
			btnLabel1.text = Utils.XLAT("player_profile_alliance_invite");
		} else {
			btn1.isEnabled = false;
			btnLabel1.text = Utils.XLAT("id_uppercase_alliance");
		}
		btn2.onClick.Add (new EventDelegate (OnCommentBtnClick));
		btnLabel2.text = Utils.XLAT("player_profile_comment");
		btn3.onClick.Add (new EventDelegate (OnMailBtnClick));
		btnLabel3.text = Utils.XLAT("player_profile_mail");
		btn4.onClick.Add (new EventDelegate (OnManagerBtnClick));
		btnLabel4.text = Utils.XLAT("player_profile_manage");
		UpdateNominateBtnStatus();

		// The wonder gift button shows only when the local player is king and the viewed player is
		// in the same kingdom, which includes the king viewing himself.
		if (userData.world_id == PlayerData.inst.userData.world_id && PlayerData.inst.userData.IsKing) {
			NGUITools.SetActive (btnSendWonderGift.gameObject, true);
		} else {
			NGUITools.SetActive (btnSendWonderGift.gameObject, false);
		}
	}

	/// <summary>
	/// A positive Title shows the title texture and the config name; zero or less shows the
	/// placeholder sprite and the id_titles text.
	/// </summary>
	private void UpdateNominateBtnStatus(){
		DB.UserData ud = DBManager.inst.DB_User.Get (uid);
		DB.WonderData wd = ud == null ? null : DBManager.inst.DB_Wonder.Get (ud.world_id);
		WonderTitleInfo titleInfo = ConfigManager.inst.DB_WonderTitle.Get (ud.Title.ToString ());

		// canNominate needs a cached protected wonder for the viewed player's kingdom, plus either
		// a local king or a viewed player with a title. For example, a non-king viewing a titled
		// player in a protected kingdom gets the button, and the same player in an unprotected
		// kingdom does not.
		bool canNominate = wd != null && wd.State == "protected" && (PlayerData.inst.userData.IsKing || ud.Title > 0);
		NGUITools.SetActive (nominateButton.gameObject, canNominate);
		NGUITools.SetActive (titleSprite.gameObject, ud.Title <= 0);
		NGUITools.SetActive (titleTexture.gameObject, ud.Title > 0);
		titleText.text = ud.Title > 0 ? titleInfo.Name : Utils.XLAT ("id_titles");

		// The icon texture is loaded only when nomination is possible and the title exists in
		// config.
		if (canNominate && titleInfo != null) {
			BuilderFactory.Instance.HandyBuild (titleTexture, "Texture/Kingdom/" + titleInfo.icon);
		}
	}

	/// <summary>
	/// 更新玩家详情列表
	/// </summary>
	/// <param name="args">玩家信息</param>
	private void UpdateTable(Hashtable args)
	{
		// Removes every earlier row before rebuilding. Each child is deactivated and detached
		// first, so childCount drops at once and the loop ends, because Unity's Destroy only takes
		// effect at the end of the frame.
		Transform table = detailTable.transform;

		while (table.childCount > 0) {
			Transform child = table.GetChild (0);
			child.gameObject.SetActive (false);
			child.transform.parent = null;
			GameObject.Destroy (child.gameObject);
		}

		// Your own profile gets combat_stats and power from the reply, plus four config-only
		// categories; another player's profile gets only combat_stats.
		if (uid == PlayerData.inst.uid) {
			AddBacicPlayerprofileInfo ("combat_stats", args);
			AddBacicPlayerprofileInfo ("power", args);
			AddPlayerprofileInfo ("military");
			AddPlayerprofileInfo ("resource");
			AddPlayerprofileInfo ("city_development");
			AddPlayerprofileInfo ("city_defense");
		} else {
			AddBacicPlayerprofileInfo ("combat_stats", args);
		}

		detailTable.Reposition ();
	}


	/// <summary>
	/// 在玩家详情中添加一个玩家的详细信息列表,注意：基本战斗力分类下的战斗力数据需要特殊处理
	/// </summary>
	/// <param name="category">添加的信息所属分类</param>
	/// <param name="args">所添加的信息</param>
	void AddBacicPlayerprofileInfo(string category, Hashtable args)
	{
		// Adds a subtitle row, then one row per config entry of this category, sorted by oder
		// ascending.
		AddInfoTitle(category);
		List<ConfigPlayerProfileInfo> list = ConfigManager.inst.DB_PlayerProfile.GetPlayerProfileInfoByCategory (category);
		list.Sort ((ConfigPlayerProfileInfo x, ConfigPlayerProfileInfo y) => {
			return x.oder.CompareTo(y.oder);
		});
		for (int i=0, size = list.Count; i<size; ++i) {
			// Each row shows the entry's name and the reply value stored under the entry's ID;
			// when the reply lacks that key, the ID string itself is shown.
			ConfigPlayerProfileInfo profileInfo = list [i];
			GameObject item = NGUITools.AddChild (detailTable.gameObject, contentTemplate.gameObject);
			item.SetActive(true);
			//特殊处理非城市建筑战斗力字段
			item.GetComponent<Icon>().FeedData(new IconData(null,  new[] { profileInfo.Name, args.ContainsKey(profileInfo.ID) ? args [profileInfo.ID].ToString():profileInfo.ID }));
		}

		//更新击杀数字段
		if (info.killValue != null && args.ContainsKey ("troops_killed")) {
			// The kill value is filled here from the reply, since UpdateHeroInfo sets only the
			// kill caption.
			info.killValue.text = args ["troops_killed"].ToString ();
		}
	}

	/// <summary>
	/// 在玩家详情中添加一个玩家的详细信息列表
	/// </summary>
	/// <param name="category">添加的信息所属分类</param>
	void AddPlayerprofileInfo(string category)
	{
		AddInfoTitle(category);
		AddInfoByCategory(category);
	}

	/// <summary>
	/// 在玩家详情中添加一个玩家的详细信息列表
	/// </summary>
	/// <param name="category">添加的信息所属分类</param>
	void AddInfoByCategory(string category)
	{
		// Rows in these categories take their value from the config entry's DisplayContent, not
		// from the server reply.
		List<ConfigPlayerProfileInfo> list = ConfigManager.inst.DB_PlayerProfile.GetPlayerProfileInfoByCategory (category);
		list.Sort ((ConfigPlayerProfileInfo x, ConfigPlayerProfileInfo y) => {
			return x.oder.CompareTo(y.oder);
		});
		for (int i=0, size = list.Count; i<size; ++i) {
			ConfigPlayerProfileInfo profileInfo = list [i];
			GameObject item = NGUITools.AddChild (detailTable.gameObject, contentTemplate.gameObject);
			item.SetActive(true);
			item.GetComponent<Icon>().FeedData(new IconData(null,  new[] { profileInfo.Name, profileInfo.DisplayContent }));
		}
	}

	/// <summary>
	/// 在玩家详情中添加信息小标题
	/// </summary>
	/// <param name="title">小标题的文本</param>
	void AddInfoTitle(string title)
	{
		// The subtitle text is the localized key lord_details_{category}_subtitle; for example,
		// category power looks up lord_details_power_subtitle.
		GameObject item = NGUITools.AddChild (detailTable.gameObject, titleTemplate.gameObject);
		item.SetActive(true);
		item.GetComponent<Icon>().FeedData(new IconData(null,  new[] { Utils.XLAT(string.Format("lord_details_{0}_subtitle",title)) }));
	}
	#endregion

	/// <summary>
	/// 更新头像
	/// </summary>
	private void UpdateImage ()
	{
		DB.UserData user = DBManager.inst.DB_User.Get(uid);
		// A negative portrait index leaves the current texture unchanged.
		if (user.portrait >= 0)
		{
			Utils.SetPortrait (image, user.PortraitPath);
		}
	}

	/// <summary>
	/// 更新标题
	/// </summary>
	private void UpdateTitle ()
	{
		title.text = I2.Loc.ScriptLocalization.Get ("player_profile_name");
	}

	/// <summary>
	/// 更新联盟标志
	/// </summary>
	private void UpdateSymbol ()
	{
		DB.UserData lordProfile = DBManager.inst.DB_User.Get (uid);
		// The symbol shows only when DB_Alliance has an entry for the viewed player's allianceId;
		// otherwise it is hidden.
		AllianceData alliance = DBManager.inst.DB_Alliance.Get (lordProfile.allianceId);
		if (alliance != null) {
			mAllianceSymbol.gameObject.SetActive (true);
			mAllianceSymbol.SetSymbols (alliance.allianceSymbolCode);
		} else {
			mAllianceSymbol.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// 更新玩家信息
	/// </summary>
	private void UpdateHeroInfo ()
	{
		DB.UserData lordProfile = DBManager.inst.DB_User.Get (uid);
		equipmentPanel.SetData (lordProfile);
		AllianceData alliance = DBManager.inst.DB_Alliance.Get (lordProfile.allianceId);

		info.name.text = I2.Loc.ScriptLocalization.Get ("player_profile_playername")+":";
		info.nameValue.text = lordProfile.userName;
		
		info.alliance.text = I2.Loc.ScriptLocalization.Get ("player_profile_alliance")+":";
		// "--" is shown when DB_Alliance has no entry for the allianceId.
		if (alliance != null) {
			info.allianceValue.text = alliance.allianceFullName;
		} else {
			info.allianceValue.text = "--";
		}

		info.kiongdom.text = I2.Loc.ScriptLocalization.Get ("player_profile_kingdom")+":";
		info.kingdomValue.text = lordProfile.world_id.ToString();

		info.group.text = I2.Loc.ScriptLocalization.Get("id_kingdom_group")+":";
		info.groupValue.text = lordProfile.groupName;

		info.motto.text = I2.Loc.ScriptLocalization.Get ("player_profile_motto")+":";
		info.mottoValue.text = lordProfile.signature;
		
		info.power.text = I2.Loc.ScriptLocalization.Get ("player_profile_power")+":";
		info.powerValue.text = "" + lordProfile.power;
		
		// Only the kill caption is set here; its value comes from the profile reply in
		// AddBacicPlayerprofileInfo.
		info.kill.text = I2.Loc.ScriptLocalization.Get ("player_profile_kills")+":";

		// Uses the scrollView chosen by UpdateState.
		scrollView.ResetPosition();
	}

	/// <summary>
	/// 发送玩家详情网络请求
	/// </summary>
	/// <param name="uid">玩家uid</param>
	private void SendMsg(long uid)
	{
		HubPort port = MessageHub.inst.GetPortByAction ("player:loadUserProfile");
		Hashtable postData = new Hashtable ();
		// The request carries both the local uid and the target uid; target_city_id is 0 when the
		// target's city is not cached.
		postData ["uid"] = PlayerData.inst.uid;
		postData ["target_uid"] = uid;
		DB.CityData city = DBManager.inst.DB_City.GetByUid (uid);
		postData ["target_city_id"] = city == null ? 0 : city.cityId;
		port.SendRequest (postData, OnProfileLoaded, true);
	}

	/// <summary>
	/// 发送获取玩家详情的请求
	/// </summary>
	/// <param name="uid">玩家uid</param>
	private void LoadUserBasicInfo (long uid)
	{
		HubPort port = MessageHub.inst.GetPortByAction ("Player:loadUserBasicInfo");
		Hashtable postData = new Hashtable ();
		postData ["target_uid"] = uid;
		port.SendRequest (postData, OnBasicInfoLoaded, true);
	}

	/// <summary>
	/// 获取玩家详情成功后的回调
	/// </summary>
	/// <param name="result">请求是否成功</param>
	/// <param name="args">请求返回信息</param>
	private void OnProfileLoaded (bool result, object args)
	{
		// The reply can arrive after the dialog is closed and destroyed; it is ignored then.
		if (result && this != null) {
			UpdateTable (args as Hashtable);
		}
	}

	/// <summary>
	/// 获取玩家基本信息成功后的回调
	/// </summary>
	/// <param name="result">请求是否成功</param>
	/// <param name="args">请求返回值</param>
	private void OnBasicInfoLoaded (bool result, object args)
	{
		// The reply can arrive after the dialog is closed and destroyed; it is ignored then.
		if (result && this != null) {
			UpdateUI ();
		}
	}
	 

	#region 玩家详情底部按钮的回调
	/// <summary>
	/// 打开联盟详情弹窗，自己的联盟
	/// </summary>
	private void OnAllianceBtnClick ()
	{
		UIManager.inst.OpenDlg ("Alliance/AllianceDlg", null, true, true, true);
	}

	/// <summary>
	/// 打开联盟详情弹窗，显示其他玩家的联盟信息
	/// </summary>
	private void OnOtherAllianceBtnClick()
	{
		DB.UserData user = DBManager.inst.DB_User.Get (uid);
		Hashtable postData = new Hashtable ();
		postData ["alliance_id"] = user.allianceId;
		// Loads the other alliance's details first, then reads that alliance from DB_Alliance for
		// the dialog; justView is true when the local player already belongs to an alliance.
		MessageHub.inst.GetPortByAction ("Alliance:getAllianceDetailInfo").SendRequest (postData, (bool ret, object data) => {
			if (ret)
			{
				AllianceJoinAndApplyDialog.Parameter param = new AllianceJoinAndApplyDialog.Parameter();
				param.allianceData = DBManager.inst.DB_Alliance.Get(user.allianceId);
				param.justView = PlayerData.inst.allianceId > 0;
				UIManager.inst.OpenDlg ("Alliance/AllianceJoinAndApplyDialog", param, true, true, true);
			}
		}, true);

	}

	/// <summary>
	/// 打开管理玩家弹窗
	/// </summary>
	private void OnManagerBtnClick ()
	{
		Utils.PopUpCommingSoon ();
	}

	/// <summary>
	/// 打开发送信件弹窗
	/// </summary>
	private void OnMailBtnClick ()
	{
		DB.UserData lordInfo = DBManager.inst.DB_User.Get (uid);
		// Opens a mail draft addressed to the viewed player's name.
		PlayerData.inst.mail.ComposeMail (new List<string>{ lordInfo.userName });
	}

	public void onCopyNameClick ()
	{
		DB.UserData lordInfo = DBManager.inst.DB_User.Get (uid);
		// Copies the viewed player's name and confirms with a toast.
		Utils.SetClipboardText (lordInfo.userName);
		string toast =  I2.Loc.ScriptLocalization.Get ("toast_player_profile_copy_name_success");
		UIManager.inst.toast.Show (toast);
	}

	/// <summary>
	/// 打开邀请玩家弹窗
	/// </summary>
	private void OnInviteAllianceBtnClick ()
	{
		AllianceInviteConfirmPopup.Parameter param = new AllianceInviteConfirmPopup.Parameter ();
		param.uid = uid;
		UIManager.inst.OpenPopup ("Alliance/AllianceInviteConfirmPopup", param);
	}

	/// <summary>
	/// 触发评论按钮的回调，目前未实现该功能
	/// </summary>
	private void OnCommentBtnClick ()
	{
		Utils.PopUpCommingSoon ();
	}
	#endregion

	/// <summary>
	/// Refreshes every artifact slot and the time-limited slot for the viewed uid.
	/// </summary>
	private void UpdateArtifactStatus(){
		foreach (ArtifactSlot slot in allArtifactSlot) {
			slot.RefreshForPlayer (uid);
		}

		artifactTimeLimitedSlot.RefreshForPlayer (uid, false);
	}

	/// <summary>
	/// Any hero data update, whatever the id, refreshes the artifact slots; the argument is not
	/// checked.
	/// </summary>
	private void OnHeroDataUpdated(long cityId){
		UpdateArtifactStatus ();
	}

	private void AddEventHandler(){
		// Removing before adding keeps exactly one subscription across repeated OnShow calls.
		DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
		DBManager.inst.DB_hero.onDataUpdated += OnHeroDataUpdated;
	}

	private void RemoveEventHandler(){
		DBManager.inst.DB_hero.onDataUpdated -= OnHeroDataUpdated;
	}

}
