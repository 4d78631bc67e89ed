/*
 * Lets a talent icon be dragged into one of the dragon knight's three assigned-skill slots.
 * OnDragDropStart records the slot and the talent being dragged. OnDragDropRelease parses the
 * target slot and has AssignedSkills rewrite the stored slot map from the dungeon data (key 0L) so
 * the talent moves there or swaps places. The map is converted to a string-keyed Hashtable and
 * sent with the player uid to "dragonKnight:setSkill". If the server rejects it, the drag is
 * undone and the map is restored from a copy taken before the edit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DragonKnightDragDropItem : UIDragDropItemEx
{
	private int _originSlot;

	private int _originSlotTalentId;

	private DragonKnightSkillSettingItemRenderer _settingItem;

	protected override string DragImagePath
	{
		get
		{
			return "Texture/Talent/Icon/";
		}
	}

	protected override bool GenerateNewSurface
	{
		get
		{
			return false;
		}
	}

	protected override void OnDragDropStart()
	{
		// The parent's name gives the slot. A parent not named "AssignedSkill_N" parses to 0,
		// which means the drag began outside the slots.
		_originSlot = GetSkillSlotIndex(base.transform.parent.name);
		_originSlotTalentId = GetSlotSkillId(_originSlot);
		_settingItem = base.transform.parent.GetComponent<DragonKnightSkillSettingItemRenderer>();
		// When the origin slot holds nothing, the talent id comes from the item renderer on the
		// parent instead, so a drag from a talent list still carries an id.
		if (_originSlotTalentId <= 0 && (bool)_settingItem && _settingItem.TalentInfo != null)
		{
			_originSlotTalentId = _settingItem.TalentInfo.internalId;
		}
		base.OnDragDropStart();
	}

	protected override void OnDragDropRelease(GameObject surface)
	{
		// The dragged clone is hidden first, on every path.
		CheckCloneObjects();
		int skillSlotIndex = GetSkillSlotIndex(surface.transform.parent.name);
		int slotSkillId = GetSlotSkillId(skillSlotIndex);
		if (IsAvailabeSlot(skillSlotIndex))
		{
			base.OnDragDropRelease(surface);
			Hashtable postData = new Hashtable();
			DB.DragonKnightDungeonData dungeonData = DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0L);
			Dictionary<int, int> storedSkills = (dungeonData != null && dungeonData.AssignedSkill != null) ? dungeonData.AssignedSkill.talentSkills : null;
			// The copy is taken before AssignedSkills runs, because that call changes storedSkills
			// itself; the failure callback needs the old map to put back.
			Dictionary<int, int> previousSkills = (storedSkills != null) ? new Dictionary<int, int>(storedSkills) : null;
			Hashtable skills = AssignedSkills(_originSlot, _originSlotTalentId, skillSlotIndex, slotSkillId);
			postData.Add("uid", PlayerData.inst.uid);
			postData.Add("skills", skills);
			// AssignedSkills returns null when no talent id is known or the target is not a slot,
			// and then no request is sent.
			if (skills != null && skills.Count > 0)
			{
				MessageHub.inst.GetPortByAction("dragonKnight:setSkill").SendRequest(postData, delegate(bool ret, object data)
				{
					// On a failed request the drag is visually undone. The local slot map, edited
					// in place by AssignedSkills, is put back as it was.
					if (!ret)
					{
						ResetDragStatus();
						if (storedSkills != null && previousSkills != null)
						{
							storedSkills.Clear();
							foreach (KeyValuePair<int, int> item in previousSkills)
							{
								storedSkills.Add(item.Key, item.Value);
							}
						}
					}
					BringBackward();
					AudioManager.Instance.StopAndPlaySound("sfx_city_dragon_skill_assign");
				}, true);
			}
		}
		else
		{
			ResetDragStatus();
			BringBackward();
		}
		// Runs on every path: after a sent request, a rejected drop or an invalid slot.
		EnableGeneratedObject(base.gameObject);
	}

	private void CheckCloneObjects()
	{
		if (cloneOnDrag && mTouch.dragged != null)
		{
			NGUITools.SetActive(mTouch.dragged, false);
		}
	}

	private void ResetDragStatus()
	{
		if (!cloneOnDrag)
		{
			ResetDropItem();
		}
		else
		{
			ClearCurrentTexture(true);
		}
	}

	private int GetSkillSlotIndex(string surfaceParentName)
	{
		// For example "AssignedSkill_2" becomes "2" and parses to 2. Any text that does not parse
		// leaves result at 0, which IsAvailabeSlot rejects.
		string slotText = surfaceParentName.Replace("AssignedSkill_", string.Empty);
		int result = 0;
		int.TryParse(slotText, out result);
		return result;
	}

	private int GetSlotSkillId(int slotIndex)
	{
		int skillId = 0;
		DB.DragonKnightDungeonData dragonKnightDungeonData = DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0L);
		if (dragonKnightDungeonData != null && dragonKnightDungeonData.AssignedSkill != null)
		{
			// A slot with no entry leaves skillId at 0.
			dragonKnightDungeonData.AssignedSkill.talentSkills.TryGetValue(slotIndex, out skillId);
		}
		return skillId;
	}

	/// <summary>
	/// Moves originSlotTalentId into finalSlot and, when the drag started in a slot, puts
	/// finalSlotTalentId where it came from. Example: {1:500,2:600}, slot 1 dropped on slot 2:
	/// remove 500 gives {2:600}, set 2=500, remove 600 finds nothing, set 1=600, giving
	/// {1:600,2:500}. Dropped on an empty slot 2 the result is {2:500}, because id 0 is never
	/// assigned.
	/// </summary>
	private Hashtable AssignedSkills(int originSlot, int originSlotTalentId, int finalSlot, int finalSlotTalentId)
	{
		if (originSlotTalentId <= 0 || !IsAvailabeSlot(finalSlot))
		{
			return null;
		}
		DB.DragonKnightDungeonData dragonKnightDungeonData = DB.DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData(0L);
		Dictionary<int, int> assignedSkills = new Dictionary<int, int>();
		assignedSkills = ((dragonKnightDungeonData != null && dragonKnightDungeonData.AssignedSkill != null) ? dragonKnightDungeonData.AssignedSkill.talentSkills : assignedSkills);
		// The talent is removed first so that after the move it sits in only one slot.
		RemoveExistSkill(originSlotTalentId, ref assignedSkills);
		AssignSkill(finalSlot, originSlotTalentId, ref assignedSkills);
		if (IsAvailabeSlot(originSlot))
		{
			RemoveExistSkill(finalSlotTalentId, ref assignedSkills);
			AssignSkill(originSlot, finalSlotTalentId, ref assignedSkills);
		}
		return ConvertDict2Hash(assignedSkills);
	}

	/// <summary>
	/// Keys become strings, for example {2:500} becomes {"2":500}.
	/// </summary>
	private Hashtable ConvertDict2Hash(Dictionary<int, int> dict)
	{
		Hashtable hashtable = new Hashtable();
		if (dict != null)
		{
			foreach (KeyValuePair<int, int> item in dict)
			{
				hashtable.Add(item.Key.ToString(), item.Value);
			}
		}
		return hashtable;
	}

	private bool IsAvailabeSlot(int slot)
	{
		// Only slots 1 to 3 exist.
		if (slot <= 0 || slot > 3)
		{
			return false;
		}
		return true;
	}

	private void RemoveExistSkill(int removeSkillId, ref Dictionary<int, int> assignedSkills)
	{
		// Only the first slot holding the id is removed. When no slot holds it, key stays 0 and
		// Remove(0) is tried, which removes nothing unless a slot 0 entry is present.
		int key = 0;
		if (assignedSkills != null)
		{
			foreach (KeyValuePair<int, int> assignedSkill in assignedSkills)
			{
				if (assignedSkill.Value == removeSkillId)
				{
					key = assignedSkill.Key;
					break;
				}
			}
			assignedSkills.Remove(key);
		}
	}

	private void AssignSkill(int slotIndex, int assignSkillId, ref Dictionary<int, int> assignedSkills)
	{
		// An id of 0 or less, as read from an empty target slot, is skipped, so a move into an
		// empty slot leaves the origin slot cleared.
		if (!IsAvailabeSlot(slotIndex) || assignSkillId <= 0)
		{
			return;
		}
		if (assignedSkills != null)
		{
			if (assignedSkills.ContainsKey(slotIndex))
			{
				assignedSkills[slotIndex] = assignSkillId;
			}
			else
			{
				assignedSkills.Add(slotIndex, assignSkillId);
			}
		}
	}
}
