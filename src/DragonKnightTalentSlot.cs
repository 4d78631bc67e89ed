/*
 * Draws one node of the talent tree: its icon, name, level text and frame, all chosen from tree
 * config. Assigning talentTreeId does all the work. It looks up the max-level and current-level
 * talent records and reloads the icon only when the id changes. It then picks the plain or
 * advanced layout by tier, colours the node by whether the tree's requirements are met, and writes
 * the level as "current/max". A click reports the stored tree id through onTalentSlotClick.
 */
using UnityEngine;

using System.Collections.Generic;

public class DragonKnightTalentSlot : MonoBehaviour {
	[System.Serializable]
	public class Panel
	{
		public Color CL_enable, CL_disable;
		public UITexture icon;
		public UILabel talentName;
		public UILabel talentAdvanceName;
		public Transform talentFrame;
		public Transform talentAdvanceFrame;
		public Transform talentLevelContainer;
		public UILabel talentLevel;
		public Transform talentAdvanceLevelContainer;
		public UILabel telentAdvanceLevel;
		public UIDragScrollView dragScrollView;
	}
	
	public System.Action<int> onTalentSlotClick;

	private int _talentTreeId = 0;
	/// <summary>
	/// Tier n shows entry n-1, so only tiers 1 to 15 get a numeral; a higher tier matches no layout
	/// branch and keeps the previous frame.
	/// </summary>
	private List<string> romanNumbers = new List<string>() {"I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX" , "X" , "XI" , "XII", "XIII" , "XIV" , "XV"};

	[SerializeField]
	public Panel panel;
	/// <summary>
	/// These are write-only switches: true hides the parts and false shows them again.
	/// </summary>
	public bool hideTitle
	{
		set
		{
			panel.talentName.gameObject.SetActive(!value);
			panel.talentAdvanceName.gameObject.SetActive(!value);
		}
	}

	public bool hideLevel
	{
		set
		{
			panel.talentLevelContainer.gameObject.SetActive(!value);
		}
	}

	public int talentTreeId
	{
		get {
			return _talentTreeId;
		}
		set {
			// An id of zero is ignored, and the slot stays unchanged.
			if (value != 0)
			{

				DragonKnightTalentInfo talentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetMaxLevelTalentByTalentTreeId(value);
				DragonKnightTalentInfo curTalentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetCurrentLevelTalentByTalentTreeId(value);
				// This check runs before _talentTreeId is updated, so assigning the same id again
				// skips the texture reload but still refreshes everything else.
				if(_talentTreeId != value)
				{
					BuilderFactory.Instance.HandyBuild (panel.icon, talentInfo.imagePath, null, true, false);
				}
				
				_talentTreeId = value;
				// Tier -1 uses the advanced frame with only the advanced name and no level rows.
				// Tier 0 uses the normal frame with the level row. Tiers 1 to 15 also show the
				// numeral row, so tier 3 shows "III".
				if (talentInfo.tier == -1)
				{
					panel.talentAdvanceLevelContainer.gameObject.SetActive(false);
					panel.talentLevelContainer.gameObject.SetActive(false);
					panel.talentFrame.gameObject.SetActive(false);
					panel.talentAdvanceFrame.gameObject.SetActive(true);
					panel.talentAdvanceName.text = talentInfo.LocName;
				}
				else if (talentInfo.tier == 0)
				{
					panel.talentAdvanceLevelContainer.gameObject.SetActive(false);
					panel.talentLevelContainer.gameObject.SetActive(true);
					panel.talentFrame.gameObject.SetActive(true);
					panel.talentAdvanceFrame.gameObject.SetActive(false);
					panel.talentName.text = talentInfo.LocName;
				}
				else if (talentInfo.tier > 0 && talentInfo.tier <= romanNumbers.Count)
				{
					panel.talentAdvanceLevelContainer.gameObject.SetActive(true);
					panel.talentLevelContainer.gameObject.SetActive(true);
					panel.telentAdvanceLevel.text = romanNumbers[talentInfo.tier - 1];
					panel.talentFrame.gameObject.SetActive(true);
					panel.talentAdvanceFrame.gameObject.SetActive(false);
					panel.talentName.text = talentInfo.LocName;
				}

				if(ConfigManager.inst.DB_DragonKnightTalent.IsTalentTreeRequirementsComplete(_talentTreeId))
				{
					GreyUtility.Normal (panel.icon.gameObject);
					panel.talentLevel.color = panel.CL_enable;
					panel.telentAdvanceLevel.color = panel.CL_enable;
				}
				else
				{
					GreyUtility.Grey(panel.icon.gameObject);
					panel.talentLevel.color = panel.CL_disable;
					panel.telentAdvanceLevel.color = panel.CL_disable;
				}
				
				// A missing current-level record counts as level 0, so a max level of 5 shows
				// "0/5".
				if(curTalentInfo == null)
				{
					panel.talentLevel.text = string.Format("{0}/{1}",0,  talentInfo.maxLevel);
				}
				else
				{
					panel.talentLevel.text = string.Format("{0}/{1}", curTalentInfo.level, talentInfo.maxLevel);
				}
				// These run last, so the title labels and the level container end up visible
				// whatever the tier branch set.
				hideTitle = false;
				hideLevel = false;
			}
		}
	}

	public void OnSlotClick()
	{
		if (onTalentSlotClick != null) {
			onTalentSlotClick (_talentTreeId);
		}
	}

	public void ToggleBoxcollider(bool enable)
	{
		// The collider toggled here belongs to the icon's object, not to the slot root.
		panel.icon.GetComponent<BoxCollider> ().enabled = enable;
	}
}
