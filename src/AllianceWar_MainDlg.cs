/*
 * Shows the alliance war dialog, which has three tabs: marches and rallies involving the player's
 * alliance, fallen-knight event marches, and alliance magic. OnOpen picks the starting tab. OnShow
 * subscribes to the war manager's load callback and to magic data changes, and OnHide removes
 * both, so the two must stay paired. Every refresh goes through FreshPanel, which calls one Select
 * method per tab. Each Select method destroys the previous slot clones and builds new ones by
 * cloning hidden template slots from panel.orgSlots, through an AddSlot overload per data type,
 * and the tab badges are recounted afterwards. Reset fills the template array and the other panel
 * references from fixed hierarchy paths.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB;
using UI;

public class AllianceWar_MainDlg : UI.Dialog
{
    /// <summary>
    /// Number of temple_attack marches that SelectWar found in the demolishing state. AddSlot shows
    /// this whole total on every temple demolish slot, so the count must be complete before any
    /// slot is added.
    /// </summary>
    int templeDemolishingeCount;
    /// <summary>
    /// Maps a fortress id to how many demolishing fortress_attack marches target it. Only the first
    /// such march per fortress gets a slot, and AddSlot reads the count from here; for example,
    /// three marches on fortress 7 give one slot with userCount 3. GetWarNotifyCount clears and
    /// refills it too, but FreshPanel only calls that after SelectWar has built its slots.
    /// </summary>
    Dictionary<long,int> fortressDemolishinges = new Dictionary<long, int>();
    [SerializeField]
    private Panel panel;

    /// <summary>
    /// Holds the tab chosen on open or by a tab button; FreshPanel reads it to decide which list to
    /// build.
    /// </summary>
    Data _data = new Data();

    public class Params : UI.Dialog.DialogParameter
    {
        
    }
    private class Data
    {
        public Parameter.SelectType selectType;
    }

    /// <summary>
    /// Panel
    /// </summary>
    [System.Serializable]
    protected class Panel  
    {
        /// <summary>
        /// Indices into orgSlots, one per template slot kind. SLOT_ORG_COUNT is the array length
        /// Reset allocates, so a new kind needs a new index below it and a raised count.
        /// </summary>
        public const int SLOT_CITY_MARCH_ATTACK_INDEX = 0;
        public const int SLOT_CITY_MARCH_DEFENSE_INDEX = 1;
        public const int SLOT_CITY_RALLY_ATTACK_INDEX = 2;
        public const int SLOT_CITY_RALLY_DEFENSE_INDEX = 3;
        public const int SLOT_FORTRESS_MARCH_ATTACK_INDEX = 4;
        public const int SLOT_FORTRESS_MARCH_DEFENSE_INDEX = 5;
        public const int SLOT_FORTRESS_MARCH_REINFORCE_INDEX = 6;
        public const int SLOT_FORTRESS_RALLY_ATTACK_INDEX = 7;
        public const int SLOT_FORTRESS_RALLY_DEFENSE_INDEX = 8;
        public const int SLOT_FORTRESS_DEPOLISHING_INDEX = 9;
        public const int SLOT_BOSS_RALLY_ATTACK_INDEX = 10;
        public const int SLOT_FALLEN_KNIGHT_CITY_ATTACK = 11;
        public const int SLOT_FALLEN_KNIGHT_RALLY_ATTACK = 12;
        public const int SLOT_FALLEN_KNIGHT_FORTRESS_ATTACK = 13;
        public const int SLOT_ALLIANCE_BOSS_RALLY_ATTACK = 14;
        public const int SLOT_ALLIANCE_SKILL_BENEFIT = 15;
        public const int SLOT_ALLIANCE_SKILL_ATTACK = 16;
        public const int SLOT_ALLIANCE_SKILL_DEFENSE = 17;
        public const int SLOT_ORG_COUNT = 18;

		public Transform mainPanel;
        public Transform Tag_Event;
        public Transform Tag_Combat;
        public Transform Tag_Skill;

        public GameObject NoWarContainer;
        public GameObject NoEventConatiner;
        public GameObject NoSkillContainer;

        public UIViewport viewPort;
        public UIScrollView scrollView;
        public UITable list;

        public UILabel warNotifyCount;
        public UILabel eventNotifyCount;
        public Transform magicNotifyContainer;
        public UILabel magicNotifyCount;
        
        public UIButton BT_WarLog;
        public UIButton BT_MagicLog;
        
        /// <summary>
        /// Hidden template slots indexed by the constants above; AddSlot clones them and never
        /// shows the templates themselves.
        /// </summary>
        public AllianceWar_MainDlg_Slot[] orgSlots;

        /// <summary>
        /// Clones currently in the list. Each Select method destroys and clears them before
        /// rebuilding, and OnSecond compares their number with the live data count.
        /// </summary>
        [HideInInspector]
        public List<AllianceWar_MainDlg_Slot> slots = new List<AllianceWar_MainDlg_Slot>();

        public Transform JoinAllianceContainer;
    }

    public class Parameter : UI.Dialog.DialogParameter
    {
        public enum SelectType
        {
            war,
            knight,
            magic
        }
        public SelectType selectType;
        public bool isKnight;
    }

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        // With no parameter the dialog opens on the war tab. A parameter of another type leaves
        // selectType as it was: war on first open, since that is the enum's first value, or the
        // last chosen tab when this instance opens again.
        if (orgParam != null)
        {
            Parameter parameter = orgParam as Parameter;
            if (parameter != null)
            {
                _data.selectType = parameter.selectType;
            }
        }
        else
        {
            _data.selectType = Parameter.SelectType.war;
        }


        panel.viewPort.sourceCamera = UIManager.inst.ui2DCamera;
    }

    /// <summary>
    /// Write-only: the assigned value is ignored and the magic badge container is hidden on every
    /// set. With the paths Reset binds, that container is the parent of magicNotifyCount, which
    /// UpdateNotifyInfo shows again when the magic count is above zero.
    /// </summary>
    public int magicCount
    {
        set
        {
            panel.magicNotifyContainer.gameObject.SetActive(false);
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // FreshPanel is subscribed before LoadDatas is called, so a load that finishes during or
        // after this call still refreshes the panel.
        PlayerData.inst.allianceWarManager.loadDatasCallback += FreshPanel;
        DBManager.inst.DB_AllianceMagic.onDataChanged += OnMagicChanged;

        // When LoadDatas returns false, the panel is built at once from the current data; when it
        // returns true, the build is left to loadDatasCallback.
        if (!PlayerData.inst.allianceWarManager.LoadDatas())
        {
            FreshPanel();
        }
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        // Removes exactly the handlers OnShow added, so repeated show/hide cycles do not stack
        // refreshes.
        PlayerData.inst.allianceWarManager.loadDatasCallback -= FreshPanel;
        DBManager.inst.DB_AllianceMagic.onDataChanged -= OnMagicChanged;
    }

    public void FreshPanel()
    {
        // Callbacks and request replies can arrive while the dialog object is inactive. activeSelf
        // checks only this object's own flag, and no list is built while it is off.
        if (!gameObject.activeSelf)
        {
            return;
        }
        // Goes through the write-only setter, which only hides the magic badge container;
        // UpdateNotifyInfo at the end re-shows it when there is magic to report.
        magicCount = DBManager.inst.DB_AllianceMagic.GetAllianceWarMagicList().Count;
        switch (_data.selectType)
        {
            case Parameter.SelectType.war:
                SelectWar();
                break;
            case Parameter.SelectType.knight:
                SelectEvent();
                break;
            case Parameter.SelectType.magic:
                SelectSkill();
                break;
        }

        // Badges for all three tabs are recounted on every refresh, whichever tab is shown.
        UpdateNotifyInfo();
    }

    /// <summary>
    /// Each badge label is optional. When bound, its text is the count and its parent object is
    /// shown only for counts above zero, so a count of 0 hides the badge instead of showing "0".
    /// </summary>
    void UpdateNotifyInfo()
	{
		int count = 0;
		if(panel.warNotifyCount != null)
		{
			count = GetWarNotifyCount();
			panel.warNotifyCount.text = count.ToString();
			NGUITools.SetActive(panel.warNotifyCount.transform.parent.gameObject,count > 0 ? true : false);
		}

		if(panel.magicNotifyCount != null)
		{
			count = GetMagicNotifyCount();
			panel.magicNotifyCount.text = count.ToString();
            NGUITools.SetActive(panel.magicNotifyCount.transform.parent.gameObject, count > 0 ? true : false);
		}

		if(panel.eventNotifyCount != null)
		{
			count = GetEventNotifyCount();
			panel.eventNotifyCount.text = count.ToString();
            NGUITools.SetActive(panel.eventNotifyCount.transform.parent.gameObject, count > 0 ? true : false);
		}
	}

	/// <summary>
	/// Counts the war entries SelectWar would list, using the same filters. Returning marches are
	/// skipped, demolishing fortress_attack marches count once per fortress, each demolishing
	/// temple_attack march counts, and other demolishing marches are dropped. Rallies count only
	/// while marchSystem.allianceWarCount is above zero.
	/// </summary>
	int GetWarNotifyCount()
	{
		if(gameObject == null)
			return 0;

		// Clears the shared fortress map and refills it as a side effect; SelectWar reads the map
		// only for slots it builds before this runs.
		fortressDemolishinges.Clear();
		List<MarchData> sortStayMarches = new List<MarchData>();
		List<RallyData> sortStayRallys = new List<RallyData>();
		List<long> warMarchs = PlayerData.inst.allianceWarManager.warMarchs;

		for(int i = 0; i < warMarchs.Count; i++)
		{
			MarchData march = DBManager.inst.DB_March.Get (warMarchs [i]);

			if(march == null)
				continue;

			if(march.IsReturn)
			{
				continue;
			}

			if(march.state == MarchData.MarchState.demolishing_fortress) // 如果部队在停留 则每个要塞拆除不同的显示
			{
				if(march.type == MarchData.MarchType.fortress_attack)
				{
					AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(march.targetLocation);

					if(fortressData == null)
						continue;

					if(fortressDemolishinges.ContainsKey(fortressData.fortressId))
					{
						fortressDemolishinges[fortressData.fortressId] = fortressDemolishinges[fortressData.fortressId] + 1;
					}
					else
					{
						fortressDemolishinges.Add(fortressData.fortressId,1);
						sortStayMarches.Add(DBManager.inst.DB_March.Get(march.marchId));
					}
				}
				else if(march.type == MarchData.MarchType.temple_attack)
				{
					sortStayMarches.Add(DBManager.inst.DB_March.Get (march.marchId));
				}
			}
			else
			{
				sortStayMarches.Add(DBManager.inst.DB_March.Get (warMarchs[i]));
			}
		}

		foreach(var rallyId in PlayerData.inst.allianceWarManager.warRallys.Keys)
		{
			RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);

			if(rallyData == null)
				continue;

			// When allianceWarCount is zero or below, every rally is left out, whatever rallies
			// the manager holds.
			if(GameEngine.Instance.marchSystem.allianceWarCount <= 0)
				continue;

			sortStayRallys.Add(rallyData);
		}

		int marchIndex = 0;
		int rallyIndex = 0;
		int count = 0;

		// These lists are unsorted and the merge only counts, taking one item per step. The result
		// is therefore the two list sizes added together: 3 marches and 2 rallies give 5.
		while(marchIndex < sortStayMarches.Count && rallyIndex < sortStayRallys.Count)
		{
			if(sortStayMarches [marchIndex].startTime < sortStayRallys [rallyIndex].waitTimeDuration.startTime)
			{
				count ++;
				marchIndex++;
			}
			else
			{
				count ++;
				rallyIndex++;
			}
		}

		for(; marchIndex < sortStayMarches.Count; marchIndex++)
		{
			count ++;
		}

		for(; rallyIndex < sortStayRallys.Count; rallyIndex++)
		{
			count ++;
		}

		return count;
	}

	int GetEventNotifyCount()
	{
		// Counts knight marches straight from the manager, without the march-record lookup that
		// AddSlot does.
		return PlayerData.inst.allianceWarManager.knightMarches.Count;
	}

	/// <summary>
	/// A null or empty magic list gives 0.
	/// </summary>
	int GetMagicNotifyCount()
	{
		var magicList = DBManager.inst.DB_AllianceMagic.GetAllianceWarMagicList();
		var count = 0;
		if(magicList != null && magicList.Count > 0)
        {
			count = magicList.Count;
        }
        return count;
    }

    /// <summary>
    /// Builds the war tab from the war manager's marches and rallies: it filters them, sorts each
    /// by start time and merges them into one list of slots in time order.
    /// </summary>
    void SelectWar()
    {
        panel.Tag_Event.gameObject.SetActive(false);
        panel.Tag_Combat.gameObject.SetActive(true);
        panel.Tag_Skill.gameObject.SetActive(false);

        panel.BT_WarLog.gameObject.SetActive(true);
        panel.BT_MagicLog.gameObject.SetActive(false);
        
        // 没有事件
        panel.NoEventConatiner.gameObject.SetActive(false);
        panel.NoSkillContainer.gameObject.SetActive(false);

        // With no alliance, the join prompt replaces the main panel; the slot list below is still
        // rebuilt behind it.
        if (PlayerData.inst.allianceId == 0)
        {
            panel.JoinAllianceContainer.gameObject.SetActive(true);
            panel.mainPanel.gameObject.SetActive(false);
        }
        else
        {
            panel.JoinAllianceContainer.gameObject.SetActive(false);
            if(!panel.mainPanel.gameObject.activeSelf)
			{
				panel.mainPanel.gameObject.SetActive (true);
			}
        }

        if (gameObject == null)
        {
            UIManager.inst.CloseDlg(null);
        }

        // Destroy takes effect only at the end of the frame, so each old clone is deactivated
        // first to drop it from view right away.
        for (int i = 0; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
            Destroy(panel.slots[i].gameObject);
        }
        panel.slots.Clear();
        // Both demolish counters restart at zero here, and the loop below rebuilds them before any
        // AddSlot reads them.
        fortressDemolishinges.Clear();
        templeDemolishingeCount = 0;

        //处理部队队列
        List<MarchData> sortStayMarches = new List<MarchData>();
        List<RallyData> sortStayRallys = new List<RallyData>();

        List<long> warMarchs = PlayerData.inst.allianceWarManager.warMarchs;
        for (int i = 0; i < warMarchs.Count; i++)
        {

			MarchData march = DBManager.inst.DB_March.Get (warMarchs [i]);

			if (march == null)
			{
				continue;
			}

			// Returning marches are not listed.
			if (march.IsReturn == true)
            {
                continue;
            }
			// A demolishing march of any type other than fortress_attack or temple_attack matches
			// neither branch and is not listed.
			if (march.state == MarchData.MarchState.demolishing_fortress) // 如果部队在停留 则每个要塞拆除不同的显示
            {
				if (march.type == MarchData.MarchType.fortress_attack) // 拆要塞
                {
					AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(march.targetLocation);
					// A demolishing fortress march whose fortress cannot be found by its target
					// coordinate is dropped. Otherwise only the first march per fortress is listed
					// and the rest only raise its count, so AddSlot can find that fortress again
					// later.
					if (fortressData != null) 
					{
						if (fortressDemolishinges.ContainsKey(fortressData.fortressId))
						{
							fortressDemolishinges[fortressData.fortressId] = fortressDemolishinges[fortressData.fortressId] + 1;
						}
						else
						{
							fortressDemolishinges.Add(fortressData.fortressId, 1);
							sortStayMarches.Add(DBManager.inst.DB_March.Get (march.marchId));
						}
					}
                }
				else if (march.type == MarchData.MarchType.temple_attack) // 拆神殿
			    {
                    // Every demolishing temple march is listed, and each one adds to the shared
                    // total.
                    templeDemolishingeCount ++;
					sortStayMarches.Add(DBManager.inst.DB_March.Get (march.marchId));
                }
            }
            else
            {
				sortStayMarches.Add(DBManager.inst.DB_March.Get (warMarchs [i]));
            }
        }

        foreach (var rallyId in PlayerData.inst.allianceWarManager.warRallys.Keys)
        {
            RallyData rallyData = DBManager.inst.DB_Rally.Get(rallyId);
            if (rallyData == null)
            {
                continue;
            }
            // As in GetWarNotifyCount, no rallies are listed while allianceWarCount is zero or
            // below.
            if (GameEngine.Instance.marchSystem.allianceWarCount <= 0)
            {
                continue;
            }
            sortStayRallys.Add(rallyData);
        }

        // Both lists are sorted ascending by start time, which the merge below needs to place
        // items in time order; rallies use the start of their waiting period.
        sortStayMarches.Sort(delegate(MarchData a, MarchData b)
        {
            return a.startTime.CompareTo(b.startTime);
        });

        sortStayRallys.Sort(delegate(RallyData a, RallyData b)
        {
            var d = a.waitTimeDuration;
            return d.startTime.CompareTo(b.waitTimeDuration.startTime);
        });

        // The empty-state placeholder appears only when neither list has anything.
        panel.NoWarContainer.SetActive(sortStayMarches.Count + sortStayRallys.Count == 0);

        int marchIndex = 0;
        int rallyIndex = 0;

        // This is a merge of two sorted lists. Whichever item starts earlier is placed next, and
        // on equal start times the rally goes first. marchIndex + rallyIndex is the item's
        // position in the merged list.
        while (marchIndex < sortStayMarches.Count && rallyIndex < sortStayRallys.Count)
        {
            if (sortStayMarches[marchIndex].startTime < sortStayRallys[rallyIndex].waitTimeDuration.startTime)
            {
                AddSlot(sortStayMarches[marchIndex], marchIndex + rallyIndex);
                marchIndex++;
            }
            else
            {
                AddSlot(sortStayRallys[rallyIndex], marchIndex + rallyIndex);
                rallyIndex++;
            }
        }

        // Once one list is used up, the rest of the other is appended, and the index keeps
        // counting from the merged position; for example, after 2 marches and 3 rallies the next
        // march gets index 5.
        for (; marchIndex < sortStayMarches.Count; marchIndex++)
        {
            AddSlot(sortStayMarches[marchIndex], marchIndex + rallyIndex);
        }

        for (; rallyIndex < sortStayRallys.Count; rallyIndex++)
        {
            AddSlot(sortStayRallys[rallyIndex], marchIndex + rallyIndex);
        }

        // Asks the table to lay out the new children and the scroll view to keep its content
        // inside the panel.
        panel.list.repositionNow = true;
        panel.scrollView.restrictWithinPanel = true;
    }

    /// <summary>
    /// Builds the event tab with one slot per knight march, indexed by its position in the
    /// manager's list.
    /// </summary>
    void SelectEvent()
    {
        panel.Tag_Event.gameObject.SetActive(true);
        panel.Tag_Combat.gameObject.SetActive(false);
        panel.Tag_Skill.gameObject.SetActive(false);

        panel.BT_WarLog.gameObject.SetActive(true);
        panel.BT_MagicLog.gameObject.SetActive(false);
        
        // 没有战争
        panel.NoWarContainer.gameObject.SetActive(false);
        panel.NoSkillContainer.gameObject.SetActive(false);
        for (int i = 0; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
            Destroy(panel.slots[i].gameObject);
        }
        panel.slots.Clear();

        List<AllianceWarManager.KnightWarData> knightMarches = PlayerData.inst.allianceWarManager.knightMarches;

        for (int i = 0; i < knightMarches.Count; i++)
        {
            AddSlot(knightMarches[i], i);
        }

        // The placeholder depends on the manager's count, not on how many slots AddSlot actually
        // built.
        panel.NoEventConatiner.gameObject.SetActive(knightMarches.Count == 0);

        panel.list.repositionNow = true;
        panel.scrollView.restrictWithinPanel = true;
    }

    /// <summary>
    /// Builds the magic tab from the alliance magic list. Magic in the releasing state is skipped
    /// inside AddSlot, so indices can have gaps.
    /// </summary>
    void SelectSkill()
    {
        panel.Tag_Combat.gameObject.SetActive(false);
        panel.Tag_Event.gameObject.SetActive(false);
        panel.Tag_Skill.gameObject.SetActive(true);

        panel.BT_WarLog.gameObject.SetActive(false);
        panel.BT_MagicLog.gameObject.SetActive(true);
        
        panel.NoWarContainer.gameObject.SetActive(false);
        panel.NoEventConatiner.gameObject.SetActive(false);

        for (int i = 0; i < panel.slots.Count; i++)
        {
            panel.slots[i].gameObject.SetActive(false);
            Destroy(panel.slots[i].gameObject);
        }
        panel.slots.Clear();

        var magicList = DBManager.inst.DB_AllianceMagic.GetAllianceWarMagicList();

        // A null or empty list shows the no-magic placeholder instead of slots.
        if (magicList != null && magicList.Count>0)
        {
            panel.NoSkillContainer.gameObject.SetActive(false);
            for (int i = 0; i < magicList.Count; i++)
            {
                AddSlot(magicList[i], i);
            }
        }
        else
        {
            panel.NoSkillContainer.gameObject.SetActive(true);
        }

        panel.list.repositionNow = true;
        panel.scrollView.restrictWithinPanel = true;
    }

    /// <summary>
    /// Picks a template for a march, clones it under the list and sets it up with the march id.
    /// Demolishing marches take the demolish template and also get a user count; other marches
    /// choose attack or defense by whether they belong to the player's alliance.
    /// </summary>
    void AddSlot(MarchData march, int index)
	{
		GameObject slot;
		if(march.state == MarchData.MarchState.demolishing_fortress)
		{
			slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_DEPOLISHING_INDEX].gameObject) as GameObject;
			// The 1000 offset gives four-digit suffixes for indexes 0 to 8999, so names sort as
			// text in the same order as the indexes: index 3 becomes Slot_1003 and index 12
			// becomes Slot_1012.
			slot.name = "Slot_" + (1000 + index);
			// Setting parent this way keeps the world transform, so the scale is reset to one for
			// the clone to take on the list's own scale.
			slot.transform.parent = panel.list.transform;
			slot.transform.localScale = Vector3.one;
			slot.SetActive(true);
			AllianceWar_MainDlg_Slot com = slot.GetComponent<AllianceWar_MainDlg_Slot>();

			if(march.type == MarchData.MarchType.fortress_attack)
			{
				// The fortress is looked up again by coordinate to read the count that SelectWar
				// stored under its id; SelectWar only added this march after that same lookup
				// succeeded.
				AllianceFortressData fortressData = DBManager.inst.DB_AllianceFortress.GetDataByCoordinate(march.targetLocation);

				com.Setup(march.marchId,new AllianceWar_MainDlg_Stay_Slot.StaySlotParameter()
					{
						userCount = fortressDemolishinges[fortressData.fortressId]
					});

				panel.slots.Add (com);
			}
			else if(march.type == MarchData.MarchType.temple_attack)
			{
				com.Setup(march.marchId,new AllianceWar_MainDlg_Stay_Slot.StaySlotParameter()
					{
						userCount = templeDemolishingeCount
					});

				panel.slots.Add (com);
			}
		}
		else
		{
			// Fortress and temple attacks use the attack template when the march belongs to the
			// player's alliance, and the defense template otherwise.
			if(march.type == MarchData.MarchType.fortress_attack || march.type == MarchData.MarchType.temple_attack)
			{
				if (march.ownerAllianceId == PlayerData.inst.allianceId)
				{
					slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_ATTACK_INDEX].gameObject) as GameObject;
				}
				else
				{
					slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_DEFENSE_INDEX].gameObject) as GameObject;
				}
			}
			else if(march.type == MarchData.MarchType.fortress_reinforce && march.ownerAllianceId == PlayerData.inst.allianceId && march.targetAllianceId == PlayerData.inst.allianceId && march.targetAllianceId != 0)
			{
				// The reinforce template is used only when both the owner and the target alliance
				// are the player's own non-zero alliance. A reinforce march that fails this test
				// falls through to the city templates below.
				slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_REINFORCE_INDEX].gameObject) as GameObject;
			}
			else 
			{
				// All other marches use the city templates, again chosen by ownership.
				if (march.ownerAllianceId == PlayerData.inst.allianceId)
				{
					slot = Instantiate(panel.orgSlots[Panel.SLOT_CITY_MARCH_ATTACK_INDEX].gameObject) as GameObject;
				}
				else
				{
					slot = Instantiate(panel.orgSlots[Panel.SLOT_CITY_MARCH_DEFENSE_INDEX].gameObject) as GameObject;
				}
			}

			slot.name = "Slot_" + (1000 + index);
			slot.transform.parent = panel.list.transform;
			slot.transform.localScale = Vector3.one;
			slot.SetActive(true);
			AllianceWar_MainDlg_Slot com = slot.GetComponent<AllianceWar_MainDlg_Slot>();

			com.Setup(march.marchId);

			panel.slots.Add (com);
		}
        
    }

    /// <summary>
    /// Chooses a rally template in priority order: a non-zero fortressId wins, then a non-zero
    /// bossId, then the city templates. Fortress and city rallies pick attack or defense by
    /// ownership. Boss rallies do not check ownership and split only on whether the type is
    /// TYPE_RALLY_RAB.
    /// </summary>
    void AddSlot(RallyData rally, int index)
    {
        GameObject slot;
        if(rally.fortressId != 0)
        {
            if (rally.ownerAllianceId == PlayerData.inst.allianceId)
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_RALLY_ATTACK_INDEX].gameObject) as GameObject;
            }
            else
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_FORTRESS_RALLY_DEFENSE_INDEX].gameObject) as GameObject;
            }
        }
        else if(rally.bossId != 0)
        {
            if (rally.type == DB.RallyData.RallyType.TYPE_RALLY_RAB)
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_ALLIANCE_BOSS_RALLY_ATTACK].gameObject) as GameObject;
            }
            else
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_BOSS_RALLY_ATTACK_INDEX].gameObject) as GameObject;
            }

        }
        else
        {
            if (rally.ownerAllianceId == PlayerData.inst.allianceId)
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_CITY_RALLY_ATTACK_INDEX].gameObject) as GameObject;
            }
            else
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_CITY_RALLY_DEFENSE_INDEX].gameObject) as GameObject;
            }
        }

        slot.name = "Slot_" + (1000 + index);
        slot.transform.parent = panel.list.transform;
        slot.transform.localScale = Vector3.one;
        slot.SetActive(true);
        AllianceWar_MainDlg_Slot com = slot.GetComponent<AllianceWar_MainDlg_Slot>();

        com.Setup(rally.rallyId);

        panel.slots.Add (com);
    }

    /// <summary>
    /// Builds a slot only when the knight march's record exists, so a missing record leaves a gap
    /// in the slot names.
    /// </summary>
    void AddSlot(AllianceWarManager.KnightWarData knightData, int index)
    {
		MarchData march = DBManager.inst.DB_March.Get (knightData.marchId);
		if(march != null)
		{
			GameObject slot;
			// The para_2 string picks the template. The troop case and any unlisted value both use
			// the city template, and the lord and army cases use the rally template.
			switch (knightData.knightInfo.para_2)
			{
				case "event_fallen_knight_troop":
					slot = Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_CITY_ATTACK].gameObject) as GameObject;
					break;
				case "event_fallen_knight_lord":
				case "event_fallen_knight_army":
                    slot = Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_RALLY_ATTACK].gameObject) as GameObject;
					break;
				default:
					slot = Instantiate(panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_CITY_ATTACK].gameObject) as GameObject;
					break;
			}

			slot.name = "Slot_" + (1000 + index);
			slot.transform.parent = panel.list.transform;
			slot.transform.localScale = Vector3.one;
			slot.SetActive(true);
			AllianceWar_MainDlg_Slot com = slot.GetComponent<AllianceWar_MainDlg_Slot>();

			com.Setup(knightData.marchId);

			panel.slots.Add (com);
		}
    }

    /// <summary>
    /// Skips magic in the releasing state. Magic cast by the player's non-zero alliance uses the
    /// benefit template when that alliance is among its targets, and the attack template otherwise.
    /// Magic from any other alliance uses the defense template.
    /// </summary>
    void AddSlot(AllianceMagicData magic, int index)
    {
		if(magic.CurrentState == "releasing") 
			return;

		GameObject slot = null;
		if (magic.AllianceId != 0 && magic.AllianceId == PlayerData.inst.allianceId) // you
        {
            //boost
            if(magic.allTargetAlliance != null && magic.allTargetAlliance.Contains(PlayerData.inst.allianceId))
            {
                slot = Instantiate(panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_BENEFIT].gameObject) as GameObject;
            }
            else
            {
                //attack
                slot = Instantiate(panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_ATTACK].gameObject) as GameObject;
            }
        }
        else
        {
            slot = Instantiate(panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_DEFENSE].gameObject) as GameObject;
        }
		if(slot == null)
			return;
        slot.name = "Slot_" + (1000 + index);
        slot.transform.parent = panel.list.transform;
        slot.transform.localScale = Vector3.one;
        slot.SetActive(true);
        // The skill slot component is fetched by its own type. Assigning it to the base slot type
        // works because it derives from AllianceWar_MainDlg_Slot.
        AllianceWar_MainDlg_Slot com = slot.GetComponent<AllianceWar_MainDlg_Skill_Slot>();

        com.Setup(magic.MagicId);

        panel.slots.Add(com);
    }


	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. It binds every panel
	/// reference by a fixed child path; if a path is missing, Find returns null and the following
	/// .gameObject throws.
	/// </summary>
	public void Reset()
    {
		GameObject obj = base.transform.Find("Background/Full_Screen_Title/Btn_Full_Screen_Back").gameObject ;
		uiManagerPanel.BT_Back = obj.GetComponent<UIButton> ();
		
		obj = base.transform.Find("Background/Full_Screen_Title/Btn_Full_Screen_Close").gameObject ;
		uiManagerPanel.BT_Close = obj.GetComponent<UIButton> ();
		
		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_0/1_Sub_Tab_Pressed").gameObject ;
		panel.Tag_Combat = obj.transform;
		
		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_1/3_Sub_Tab_Pressed").gameObject ;
		panel.Tag_Event = obj.transform;

		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_2/3_Sub_Tab_Pressed").gameObject ;
		panel.Tag_Skill = obj.transform;

		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_2/MagicNotify").gameObject ;
		panel.magicNotifyContainer = obj.transform;

		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_2/MagicNotify/Count").gameObject ;
		panel.magicNotifyCount = obj.GetComponent<UILabel> ();

		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_0/WarNotify/Count").gameObject;
		panel.warNotifyCount = obj.GetComponent<UILabel>();

		obj = base.transform.Find("MainPanel/Full_Screen_Title_Sub_Tabs_2/Sub_Tabs_2/Tab_1/EventNotify/Count").gameObject;
		panel.eventNotifyCount = obj.GetComponent<UILabel>();

		obj = base.transform.Find("MainPanel").gameObject ;
		panel.mainPanel = obj.transform;
		
		obj = base.transform.Find("MainPanel/NoWarContainer").gameObject ;
		panel.NoWarContainer = obj;
		
		obj = base.transform.Find("MainPanel/NoEventContainer").gameObject ;
		panel.NoEventConatiner = obj;

		obj = base.transform.Find("MainPanel/NoMagicWarContainer").gameObject ;
		panel.NoSkillContainer = obj;

		obj = base.transform.Find("MainPanel/ListPanel").gameObject ;
		panel.scrollView = obj.GetComponent<UIScrollView> ();

		obj = base.transform.Find("MainPanel/svCamera").gameObject ;
		panel.viewPort = obj.GetComponent<UIViewport> ();
		
		obj = base.transform.Find("MainPanel/ListPanel/ListTable").gameObject ;
		panel.list = obj.GetComponent<UITable> ();

		obj = base.transform.Find("MainPanel/BT_WarLog").gameObject ;
		panel.BT_WarLog = obj.GetComponent<UIButton> ();

		obj = base.transform.Find("MainPanel/BT_MagicLog").gameObject;
		panel.BT_MagicLog = obj.GetComponent<UIButton> ();

		// The array is sized by SLOT_ORG_COUNT and every index below it is filled, so the hide
		// loop can touch every element.
		panel.orgSlots = new AllianceWar_MainDlg_Slot[Panel.SLOT_ORG_COUNT];


		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_City_March_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_CITY_MARCH_ATTACK_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_City_March_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_CITY_MARCH_DEFENSE_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_City_Rally_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_CITY_RALLY_ATTACK_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_City_Rally_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_CITY_RALLY_DEFENSE_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_ATTACK_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_DEFENSE_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();

		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_March_Reinforce").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_MARCH_REINFORCE_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Rally_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_RALLY_ATTACK_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Rally_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_RALLY_DEFENSE_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Fortress_Depolishing").gameObject ;
		panel.orgSlots[Panel.SLOT_FORTRESS_DEPOLISHING_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Boss_Rally_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_BOSS_RALLY_ATTACK_INDEX] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/FallenKnight_MainSlot_City_March_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_CITY_ATTACK] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
		
		obj = base.transform.Find("MainPanel/ListPanel/FallenKnight_MainSlot_City_Rally_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_RALLY_ATTACK] = obj.GetComponent<AllianceWar_MainDlg_Slot>();

		obj = base.transform.Find("MainPanel/ListPanel/FallenKnight_MainSlot_Fortress_Depolishing").gameObject ;
		panel.orgSlots[Panel.SLOT_FALLEN_KNIGHT_FORTRESS_ATTACK] = obj.GetComponent<AllianceWar_MainDlg_Slot>();
        
        obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_AlliancePortal_Rally_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_ALLIANCE_BOSS_RALLY_ATTACK] = obj.GetComponent<AllianceWar_MainDlg_Slot>();


		obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Magic_Benefit").gameObject ;
		panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_BENEFIT] = obj.GetComponent<AllianceWar_MainDlg_Slot>();

        obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Magic_Defense").gameObject ;
		panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_DEFENSE] = obj.GetComponent<AllianceWar_MainDlg_Slot>();

        obj = base.transform.Find("MainPanel/ListPanel/AllianceWar_MainSlot_Magic_Attack").gameObject ;
		panel.orgSlots[Panel.SLOT_ALLIANCE_SKILL_ATTACK] = obj.GetComponent<AllianceWar_MainDlg_Slot>();

        //hide org slots
		for (int i = 0; i < Panel.SLOT_ORG_COUNT; i++)
		{
			panel.orgSlots[i].gameObject.SetActive(false);
		}

        obj = base.transform.Find("Background/JoinAllianceContainer").gameObject ;
		panel.JoinAllianceContainer = obj.transform;

		// The join prompt starts hidden; SelectWar shows it when the player has no alliance.
		panel.JoinAllianceContainer.gameObject.SetActive(false);
	}

    public void OnWarLogButtonClick()
    {
        UIManager.inst.OpenPopup("AllianceWar/AllianceWarLogPop", null);
    }

    //魔法日志
    public void OnMagicButtonClick()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceMagicWarLogPop");
    }

    public void OnHelpClick()
    {
		UI.UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter()
		{
			id = "help_dragon_skill"
		});
    }

    /// <summary>
    /// Switches to the war tab and rebuilds at once.
    /// </summary>
    public void OnTagCombatSelect()
    {
        _data.selectType = Parameter.SelectType.war;
        FreshPanel();
    }

    public void OnTagEventSelect()
    {
        _data.selectType = Parameter.SelectType.knight;
        FreshPanel();
    }

    /// <summary>
    /// Requests fresh magic data for the player's alliance and meanwhile rebuilds from the cached
    /// data. A successful reply refreshes again, using whatever tab is selected when it arrives.
    /// </summary>
    public void OnSkillEventSelect()
    {
        RequestManager.inst.SendRequest("AllianceTemple:loadMagic",
          Utils.Hash("alliance_id", PlayerData.inst.allianceId),
          (bool result, object orgSrc) =>
          {
              if (result)
              {
                  FreshPanel();
              }
          }, true);

        _data.selectType = Parameter.SelectType.magic;
        FreshPanel();
    }

    public void ClickJoinAlliance()
    {
        // Opens the join dialog, then rebuilds the current tab right away.
        UIManager.inst.OpenDlg("Alliance/AllianceJoinDlg", null, true, true, true);
        FreshPanel();
    }

    //========================================每秒刷新===========================
    public void OnSecond(int time)
    {
        // The war and event tabs add up the war marches and the alliance's rallies, compare the
        // sum with the number of slots, and rebuild on any difference. The magic tab relies on
        // OnMagicChanged instead.
        if(_data.selectType == Parameter.SelectType.magic)
        {
            return;
        }

        List<long> warMarchs = PlayerData.inst.allianceWarManager.warMarchs;
        List<RallyData> ralllyDatas = DBManager.inst.DB_Rally.GetRallyesByAllianceId(PlayerData.inst.allianceId);

        int count = 0;
        if (warMarchs != null)
        {
            count += warMarchs.Count;
        }
        if (ralllyDatas != null)
        {
            count += ralllyDatas.Count;
        }

        if (count != panel.slots.Count)
        {
            FreshPanel();
        }
    }

    /// <summary>
    /// Rebuilds only when the magic tab is shown. The magic badge container is hidden through the
    /// setter in every case, and stays hidden until the next FreshPanel recounts it.
    /// </summary>
    public void OnMagicChanged(DB.AllianceMagicData magic)
    {
        if (_data.selectType == Parameter.SelectType.magic)
        {
            FreshPanel();
        }
        magicCount = DBManager.inst.DB_AllianceMagic.GetAllianceWarMagicList().Count;
    }
}
