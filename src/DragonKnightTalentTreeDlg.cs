/*
 * Dialog that shows one of three talent trees (tabs 0 to 2) as a grid of pooled node slots joined
 * by prerequisite lines. OnShow picks the tab from the parameter or from the saved preference.
 * ChangeTag then saves that choice, retints the background and lines, and calls FreshTreeData,
 * which fills slots from tree config, redraws the lines and updates the reset button. Data-change
 * events and the enhance popup only set needUpdate, so the rebuild happens once in the next Update
 * and not inside the event. When the popup raises onTalentLvlUpFull, NeedShowEffect records the
 * talent id and tree, and the next rebuild of that tree plays an unlock effect on the nodes that
 * require it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;
using System;

public class DragonKnightTalentTreeDlg : Dialog
{
	/// <summary>
	/// Slot position is x = 400 + 230 * tier and y = 180 * (row - 2), so tier 2, row 1 lands at
	/// (860, -180) and row 2 sits at y = 0.
	/// </summary>
	public const int FIRST_SLOT_DELTA = 400;
	public const int SLOT_HER_STEP = 230;
	public const int SLOT_VET_STEP = 180;
	private const string VFX_PATH = "Prefab/VFX/fx_unlock";
	/// <summary>
	/// Marks reqId and treeIndex as holding no pending unlock effect.
	/// </summary>
	private const int INVALID_FLAG = -1;

	public class Parameter : Dialog.DialogParameter
	{
		/// <summary>
		/// Tab index 0 to 2 to open; it is used as given, so it must be within the title and tint
		/// arrays.
		/// </summary>
		public  int index;
	}

	[System.Serializable]
	protected class Panel
	{
		/// <summary>
		/// A tree's entry count must stay within this pool size, because FreshTreeData indexes
		/// slots directly by entry.
		/// </summary>
		public const int MAX_TALENT_SLOT_NUM = 50;
		private bool isInit = false;
		public UITexture backgroundCircle;
		public UITexture backgroundImage;
		public TweenColor backgroundTweenCircle;
		public TweenColor backgroundTweenImage;
		public UILabel talentLeftPoint;
		public UILabel[] talentTreeTitle;
		public Transform[] talentTitleBackground;
		public UIScrollView panelScrollView;
		/// <summary>
		/// Number of pooled lines in use during a rebuild; SetLine takes the next free line and
		/// ClearLine resets the count.
		/// </summary>
		public int usedLineNum;
		public Transform linesParent;
		public TalentLine lineOrg;
		public List<TalentLine> lines = new List<TalentLine> ();

		public Material[] lineMats;
		/// <summary>
		/// One tint per tab, chosen by tab index; SetTitleIndex applies it to both backgrounds and
		/// to every line material.
		/// </summary>
		public Color[] backgroundColor = new Color[] { new Color32(255,74,74,141), new Color32(73,255,97,141), new Color32(73,81,255,141)};
		public int usedSlotNum;
		public Transform slotsParent;
		public DragonKnightTalentSlot talentSlotOrg;
		public List<DragonKnightTalentSlot> slots = new List<DragonKnightTalentSlot> ();
		public UIButton BT_Reset;

		/// <summary>
		/// Stays -1 until the first SetTitleIndex, which makes the first tint immediate; later
		/// tints are tweened over 0.3 seconds.
		/// </summary>
		private int titleCurIndex = -1;

		public void SetTitleIndex(int titleIndex)
		{
			TweenBackgroundImage(titleIndex, titleCurIndex == -1);
			for(int i = 0; i < talentTitleBackground.Length; i++)
			{
				talentTitleBackground[i].gameObject.SetActive(false);
			}
			talentTitleBackground [titleIndex].gameObject.SetActive (true);
			if(lineMats != null)
			{
				for(int i = 0; i < lineMats.Length; i++)
				{
					// This changes the material itself, so every line that uses it changes tint at
					// once.
					lineMats[i].SetColor("_TintColor", backgroundColor[titleIndex]);
				}
			}
			titleCurIndex = titleIndex;
		}

		private void TweenBackgroundImage(int titleIndex, bool immediate = true)
		{
			if(immediate)
			{
				backgroundCircle.color = backgroundColor[titleIndex];
				backgroundImage.color = backgroundColor[titleIndex];
			}
			else
			{
				TweenColor.Begin (backgroundCircle.gameObject, 0.3f, backgroundColor[titleIndex]);
				TweenColor.Begin (backgroundImage.gameObject, 0.3f, backgroundColor[titleIndex]);
			}
		}

		public void Init()
		{
			// Runs only once; later calls do nothing, which lets FreshTreeData call it on every
			// rebuild.
			if(!isInit)
			{
				// 创建可用slot
				for(int i = 0; i < MAX_TALENT_SLOT_NUM; i++)
				{
					var slot = NGUITools.AddChild(slotsParent.gameObject, talentSlotOrg.gameObject);
					slot.name = string.Format("Talent_slot_{0}", (100 + i));
					slots.Add(slot.GetComponent<DragonKnightTalentSlot>());
					slot.SetActive(false);
				}
				usedSlotNum = 0;

				isInit = true;
			}

		}
	}

	[SerializeField]
	private Panel panel;
	/// <summary>
	/// Handles of unlock effects created by PlayEffect; ClearVfxHandle deletes them when the dialog
	/// hides.
	/// </summary>
	private List<long> vfxCreatedList = new List<long>();
	/// <summary>
	/// Set by event handlers; Update turns it into a single FreshTreeData that keeps the scroll
	/// position.
	/// </summary>
	private bool needUpdate = false;
	/// <summary>
	/// Talent id and 1-based tree number from NeedShowEffect; both are cleared once that tree has
	/// been rebuilt.
	/// </summary>
	private int reqId = INVALID_FLAG;
	private int treeIndex = INVALID_FLAG;
	/// <summary>
	/// Localization keys for the three tab titles; the same index also selects tree index + 1 and
	/// the tint.
	/// </summary>
	public static string[] Titles = new string[3] { "dragon_knight_skills_berserker_title", "dragon_knight_skills_knight_title", "dragon_knight_skills_mage_title"};

	int tagIndex = 0;
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);

		// Reset to -1 so that ChangeTag never skips on reopen, even when the same tab is
		// requested.
		tagIndex = -1;

		if (orgParam == null)
		{
			// Without a parameter, the last saved tab is reopened, with 1 as the default.
			ChangeTag(PlayerPrefsEx.GetInt("dragon_knight_talent_tree_index", 1));
		}
		else
		{
			var tmpParam = orgParam as Parameter;
			// A non-null parameter must be a Parameter, because `as` gives null for any other
			// type.
			ChangeTag(tmpParam.index);
		}
		AddEventHandler ();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		ClearVfxHandle ();
		RemoveEventHandler ();
	}

	public void Update()
	{
		if(needUpdate)
		{
			// False keeps the current scroll position when data changes.
			FreshTreeData(tagIndex, false);
		}
	}

	private void ChangeTag(int tabIndex)
	{
		// Requesting the current tab skips the save and the rebuild.
		if (tagIndex == tabIndex)
		{
			return;
		}
		tagIndex = tabIndex;
		// The tab is saved so that a later OnShow without a parameter comes back to it.
		PlayerPrefsEx.SetInt ("dragon_knight_talent_tree_index", tabIndex);
		PlayerPrefsEx.Save ();
		panel.SetTitleIndex (tagIndex);
		FreshTreeData (tagIndex);
	}

	private void FreshTreeData(int tabIndex = 0, bool scollBack = true)
	{
		// The flag is cleared first, so an event raised during this rebuild queues another one.
		needUpdate = false;
		panel.Init ();
		for(int i = 0; i < panel.talentTreeTitle.Length; i++)
		{
			// Each title shows its localized name plus the talent count for tree i + 1, wrapped in
			// NGUI colour markup.
			panel.talentTreeTitle[i].text = string.Format("{0} [F9B845]{1}[-]", I2.Loc.ScriptLocalization.Get(Titles[i], true), DB.DBManager.inst.DB_DragonKnightTalent.GetTalentTreeTalentCount(i+1));
		}
		DB.DragonKnightData dkData = DB.DBManager.inst.DB_DragonKnight.Get (PlayerData.inst.uid);
		if (dkData != null) {
			panel.talentLeftPoint.text = string.Format ("{0}: {1}", Utils.XLAT("player_profile_skill_points"), dkData.TalentPoint);
		}
		// Tree config numbers trees from 1, while tabs count from 0.
		List<DragonKnightTalentTreeInfo> allTalents = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentsByTreeIndex (tabIndex + 1);

		if (allTalents != null) {
			panel.usedSlotNum = allTalents.Count;
		} else {
			panel.usedSlotNum = 0;
		}
		// All lines are hidden and rebuilt from zero; SetSlot draws one line per requirement.
		ClearLine ();
		for (int i = 0; i < panel.usedSlotNum; i++) {
			SetSlot (panel.slots[i], allTalents [i]);
		}

		// A pending effect applies to one rebuild of its own tree; by this point SetSlot has
		// already used it.
		if (tabIndex + 1 == treeIndex) {
			reqId = INVALID_FLAG;
			treeIndex = INVALID_FLAG;
		}

		// Pool slots beyond this tree's entry count are hidden.
		for(int i = panel.usedSlotNum; i < panel.slots.Count; ++i)
		{
			panel.slots[i].gameObject.SetActive(false);
		}
		if (scollBack) {
			panel.panelScrollView.ResetPosition ();
		}
		CheckResetButtonState ();
	}

	private void SetSlot(DragonKnightTalentSlot slot, DragonKnightTalentTreeInfo talentTreeInfo)
	{
		slot.gameObject.SetActive(true);
		
		slot.talentTreeId = talentTreeInfo.internalId;
		
		slot.onTalentSlotClick = OnTalentSlotClick;

		slot.panel.dragScrollView.scrollView = panel.panelScrollView;

		slot.transform.localPosition = new Vector3 (FIRST_SLOT_DELTA + SLOT_HER_STEP * talentTreeInfo.tier, SLOT_VET_STEP * (talentTreeInfo.row - 2), 0);

		DragonKnightTalentInfo myTalentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetCurrentLevelTalentByTalentTreeId (talentTreeInfo.internalId);
		Requirements req = ConfigManager.inst.DB_DragonKnightTalent.GetRequirementsByTalentTreeId (talentTreeInfo.internalId);

		List<int> refIds = new List<int> ();

		if (req != null) {
			foreach (string requireId in req.requires.Keys) {
				int refId = int.Parse (requireId);
				refIds.Add (refId);
				// A line is drawn lit only if this node has a current level and the required
				// talent is owned.
				SetLine (talentTreeInfo.internalId, refId, myTalentInfo != null && DB.DBManager.inst.DB_DragonKnightTalent.IsTalentOwned (refId));
			}
		}
		// A node with no level whose requirements include the talent just reported by the popup
		// plays the unlock effect after 0.2 seconds.
		if (refIds.Contains (reqId) && myTalentInfo == null) {
			StartCoroutine(PlayEffect(0.2f, slot.transform));
		}

	}

	private IEnumerator PlayEffect(float time, Transform parent)
	{
		yield return new WaitForSeconds (time);
		long vfxHandle = VfxManager.Instance.CreateAndPlay (VFX_PATH, parent);
		AudioManager.Instance.PlaySound ("sfx_lord_talent_unlock", false);
		vfxCreatedList.Add (vfxHandle);
	}

	private void ClearVfxHandle()
	{
		if (vfxCreatedList != null) {
			for (int i = 0; i < vfxCreatedList.Count; i++) {
				VfxManager.Instance.Delete (vfxCreatedList [i]);
			}
		}
	}

	private void SetLine(int endTalentTreeId, int startTalentId, bool active = false)
	{ 
		// Grows the line pool on demand, creating each missing line as an inactive clone.
		while (panel.usedLineNum >= panel.lines.Count) {
			GameObject lineObj = NGUITools.AddChild(panel.linesParent.gameObject, panel.lineOrg.gameObject);
			lineObj.name = string.Format("line_{0}", (100 + panel.lines.Count));
			panel.lines.Add(lineObj.GetComponent<TalentLine>());
			lineObj.SetActive(false);
		}
		// The start is a talent id, so it is first mapped to its tree node; the end is already a
		// tree node id.
		DragonKnightTalentTreeInfo startTreeInfo = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo (startTalentId).talentTreeInternalId);
		DragonKnightTalentTreeInfo endTreeInfo = ConfigManager.inst.DB_DragonKnightTalentTree.GetTalentTreeInfo(endTalentTreeId);
		panel.lines [panel.usedLineNum].gameObject.SetActive (true);
		panel.lines [panel.usedLineNum].SetPosition(endTreeInfo.tier, endTreeInfo.row, startTreeInfo.tier, startTreeInfo.row, active);
		panel.usedLineNum++;
	}

	private void ClearLine()
	{
		for (int i = 0; i < panel.lines.Count; i++) {
			panel.lines[i].gameObject.SetActive(false);
			panel.usedLineNum = 0;
		}
	}

	private void AddEventHandler()
	{
		DB.DBManager.inst.DB_DragonKnight.onDataChanged += DragonKnightDataChanged;
		DB.DBManager.inst.DB_DragonKnightTalent.onDataChanged += OnTalentDataChange;
		DB.DBManager.inst.DB_DragonKnightTalent.onDataRemoved += OnTalentDataChange;
	}

	private void RemoveEventHandler()
	{
		DB.DBManager.inst.DB_DragonKnight.onDataChanged -= DragonKnightDataChanged;
		DB.DBManager.inst.DB_DragonKnightTalent.onDataChanged -= OnTalentDataChange;
		DB.DBManager.inst.DB_DragonKnightTalent.onDataRemoved -= OnTalentDataChange;
	}

	public void CheckResetButtonState()
	{
		// The reset button is enabled whenever the player holds any talent record.
		panel.BT_Reset.isEnabled = DB.DBManager.inst.DB_DragonKnightTalent.Datas.Count > 0;
	}
	/// <summary>
	/// Both overloads, with and without an id, only queue a rebuild.
	/// </summary>
	public void OnTalentDataChange(int talentId)
	{
		needUpdate = true;
	}

	public void OnTalentDataChange()
	{
		needUpdate = true;
	}
	public void DragonKnightDataChanged(DB.DragonKnightData dragonKnightData)
	{
		// Only a change to the current player's record queues a rebuild.
		if(dragonKnightData != null && dragonKnightData.UserId == PlayerData.inst.uid)
		{
			needUpdate = true;
		}
	}

	public void OnTreeTag1Click()
	{
		ChangeTag(0);
	}

	public void OnTreeTag2Click()
	{
		ChangeTag(1);
	}

	public void OnTreeTag3Click()
	{
		ChangeTag(2);
	}

	public void OnTalentSlotClick(int talentTreeId)
	{
		DragonKnightTalentEnhancePopup.Parameter param = new DragonKnightTalentEnhancePopup.Parameter ();
		param.talentTreeId = talentTreeId;
		var popup = UIManager.inst.OpenPopup("DragonKnight/DragonKnightTalentEnhancePopup", param) as DragonKnightTalentEnhancePopup;
		popup.onTalentLvlUpFull += NeedShowEffect;
	}

	private void NeedShowEffect(int internalId,int tree)
	{
		// SetSlot compares internalId with requirement ids, and FreshTreeData compares tree with
		// tab + 1.
		reqId = internalId;
		treeIndex = tree;
		needUpdate = true;
	}
	public void OnResetButtonClick()
	{
		UseOrBuyAndUseItemPopup.Parameter parameter = new UseOrBuyAndUseItemPopup.Parameter();
		parameter.itemStaticInfo = ConfigManager.inst.DB_Items.GetItem("item_dragon_knight_talent_reset");
		parameter.callback = null;
		parameter.titleText = Utils.XLAT("talent_uppercase_reset_points_title");
		parameter.btnText = Utils.XLAT("talent_reset_points_button");
		UIManager.inst.OpenPopup("UseOrBuyAndUseItemPopup", parameter);
	}
}
