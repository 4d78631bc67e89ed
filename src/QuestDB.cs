/*
 * Stores the player's quests, keyed by quest id, as decoded from server hashtables, and offers
 * filtered views of them. UpdateDatas passes each entry to Update. Update accepts only entries for
 * the current player: it decodes an entry into the quest already stored under that id, or falls
 * back to Add for a new one. RemoveDatas deletes quests by quest id. Each change is announced
 * through the event fields, and every publish method except the one for onDataRemoved also raises
 * onDataChanged. The list views refill shared lists on each read, so the next read of the same
 * property overwrites a list returned earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ProtoBuf;
using System.Collections;
using DB;

public class QuestDB
{

    public Action<long> onDataChanged;
    public Action<long> onDataCreated;
    public Action<long> onDataUpdated;
    public Action<long> onDataRemove;
    public Action<long> onDataRemoved;

    /// <summary>
    /// Add rejects INVALID_ID and any id already present, so each quest id maps to one object.
    /// </summary>
    private Dictionary<long, QuestData2> _datas = new Dictionary<long, QuestData2>();
    private List<QuestData2> _commonQuests = new List<QuestData2>();
    private List<QuestData2> _groupQuests = new List<QuestData2>();

    public long GetMemorySize()
    {
        return DatabaseUtils.GetMemorySize(typeof(QuestData2), _datas.Count);
    }

    public QuestDB()
    {

    }

    private QuestData2 _recommendQuest;
    public QuestData2 RecommendQuest
    {
        get
        { 
            // If more than one quest has the recommend type, the one the enumerator reaches last
            // is returned; if none has it, null is returned.
            Dictionary<long, QuestData2>.Enumerator questIte = _datas.GetEnumerator();
            _recommendQuest = null;
            while (questIte.MoveNext())
            {
                if (questIte.Current.Value.Type == QuestData2.QUEST_TYPE_RECOMMEND)
                {
                    _recommendQuest = questIte.Current.Value;
                }
            }
            return _recommendQuest;
        }
    }

    public int CompletedCount
    {
        get
        {
            // Counts completed quests whose type is below GROUP_QUEST_BEGIN_TYPE, then adds the
            // completed timer quests from the local timer-quest database.
            int count = 0;
            Dictionary<long, QuestData2>.Enumerator questIte = _datas.GetEnumerator();
            while (questIte.MoveNext())
            {
                if (questIte.Current.Value.Status == QuestData2.QUEST_COMPLETE)
                {
                    if (questIte.Current.Value.Type < QuestData2.GROUP_QUEST_BEGIN_TYPE)
                        count++;
                }
            }
            count += DBManager.inst.DB_Local_TimerQuest.GetCompleteCount();
            return count;
        }
    }

    public List<QuestData2> CommonQuests
    {
        get
        {
            Dictionary<long, QuestData2>.Enumerator questIte = _datas.GetEnumerator();
            _commonQuests.Clear();
            while (questIte.MoveNext())
            {
                if (questIte.Current.Value.Type == QuestData2.QUEST_TYPE_BRANCH)
                {
                    _commonQuests.Add(questIte.Current.Value);
                }
            }
            return _commonQuests;
        }
    }

    public List<QuestData2> GroupQuests
    {
        get
        {
            Dictionary<long, QuestData2>.Enumerator questIte = _datas.GetEnumerator();
            _groupQuests.Clear();
            while (questIte.MoveNext())
            {
                // Group quests are those with a type above GROUP_QUEST_BEGIN_TYPE. Claimed ones
                // are left out, so completed but unclaimed quests stay in the list.
                if (questIte.Current.Value.Type > QuestData2.GROUP_QUEST_BEGIN_TYPE)
                {
                    if (questIte.Current.Value.Status != QuestData2.QUEST_CLAIM)
                        _groupQuests.Add(questIte.Current.Value);
                }
            }
            // Sorts by the numeric config ID, so IDs "12", "9" and "100" come out as 9, 12, 100
            // rather than in string order; every ID must parse as Int32.
            _groupQuests.Sort((QuestData2 x, QuestData2 y) =>
            {
                return Int32.Parse(x.Info.ID).CompareTo(Int32.Parse(y.Info.ID));
            });
            return _groupQuests;
        }  
    }

    public QuestData2 FirstUnCompleteGroupQuest
    {
        get
        {
            List<QuestData2> groupQuests = GroupQuests;
            // Returns the first quest in ID order that is not complete. It returns null when every
            // listed group quest is complete or when there are none.
            for (int i = 0; i < groupQuests.Count; ++i)
            {
                if (groupQuests[i].Status != QuestData2.QUEST_COMPLETE)
                {
                    return groupQuests[i];
                }
            }
            return null;
        }
    }

    public int CurrentGroupQuestID
    {
        get
        {
            // Returns the type of the unclaimed group quest with the lowest ID, or INVALID_ID when
            // none remain.
            if (GroupQuests.Count > 0)
            {
                return GroupQuests[0].Type;
            }
            return QuestData2.INVALID_ID;
        }
    }

    public bool IsGroupQuestsComplete()
    {
        // Starts as true, so an empty group list counts as complete.
        bool allComplete = true;
        GroupQuests.ForEach(
            delegate(QuestData2 obj)
            {
                allComplete &= obj.Status == QuestData2.QUEST_COMPLETE;
            }
        );
        return allComplete;
    }

    public int GroupQuestCompleteCount()
    {
        int completeCount = 0;
        GroupQuests.ForEach(
            delegate(QuestData2 obj)
            {
                if (obj.Status == QuestData2.QUEST_COMPLETE)
                    completeCount++;
            }
        );
        return completeCount;
    }

#region Events
    public void Publish_onDataChanged(long internalId)
    {
        if (onDataChanged != null)
        {
            onDataChanged(internalId);
        }
    }

    public void Publish_onDataCreated(long internalId)
    {
        if (onDataCreated != null)
        {
            onDataCreated(internalId);
        }
        // The created, updated and remove publishers each end by raising onDataChanged, so a
        // listener on that event sees every change together with the quest id.
        Publish_onDataChanged(internalId);
    }

    public void Publish_OnDataUpdated(long internalId)
    {
        if (onDataUpdated != null)
        {
            onDataUpdated(internalId);
        }
        Publish_onDataChanged(internalId);
    }

    public void Publish_onDataRemove(long internalId)
    {
        if (onDataRemove != null)
        {
            onDataRemove(internalId);
        }
        Publish_onDataChanged(internalId);
    }

    /// <summary>
    /// onDataChanged is not raised here, because Publish_onDataRemove already raised it before the
    /// entry was deleted.
    /// </summary>
    public void Publish_onDataRemoved(long internalId)
    {
        if (onDataRemoved != null)
        {
            onDataRemoved(internalId);
        }
    }

#endregion

    public bool Add(object orgData, long updateTime)
    {
        if (orgData == null)
        {
            return false;
        }
        Hashtable hashOrgData = orgData as Hashtable;
        if (hashOrgData == null)
        {
            return false;
        }
        QuestData2 itemData = new QuestData2();
        // Decode on a fresh QuestData2 returns false for a failed update-time check or for
        // non-hashtable data. Only a decoded quest with a valid, unused id is inserted and
        // announced; an existing id is left unchanged and false is returned.
        if (itemData.Decode(hashOrgData, updateTime))
        {
            if (itemData.QuestID != QuestData2.INVALID_ID &&
                !_datas.ContainsKey(itemData.QuestID))
            {
                _datas.Add(itemData.QuestID, itemData);
                Publish_onDataCreated(itemData.QuestID);
                return true;
            }
        }
        return false;
    }

    public bool Update(object orgData, long updateTime)
    {
        if (orgData == null)
        {
            return false;
        }
        Hashtable hashOrgData = orgData as Hashtable;
        if (hashOrgData == null)
        {
            return false;
        }
        if (!hashOrgData.ContainsKey(QuestData2.Params.UID))
        {
            return false;
        }
        // long.Parse needs a numeric uid, and entries for other players are rejected.
        long uid = long.Parse(hashOrgData[QuestData2.Params.UID].ToString());
        if (uid != PlayerData.inst.uid)
        {
            return false;
        }
        long internalId = QuestData2.GetInternalId(hashOrgData);
        // GetInternalId gives 0 for an unparsable quest_id, and that value is rejected here.
        if (internalId == QuestData2.INVALID_ID)
        {
            return false;
        }
        // A known id is decoded in place and announced only when Decode returns true; an unknown
        // id is passed to Add with the same raw data.
        if (_datas.ContainsKey(internalId))
        {
            if (_datas[internalId].Decode(hashOrgData, updateTime))
            {
                Publish_OnDataUpdated(internalId);
                return true;
            }
        }
        else
        {
            return Add(orgData, updateTime);
        }
        return false;
    }

    public void UpdateDatas(object orgDatas, long updateTime)
    {
        // Only an ArrayList is accepted. Each element is applied on its own, and a rejected
        // element does not stop the rest.
        ArrayList arrOrgData = orgDatas as ArrayList;
        if (arrOrgData == null)
        {
            return;
        }
        for (int i = 0, imax = arrOrgData.Count; i < imax; ++i)
        {
            Update(arrOrgData[i], updateTime);
        }
    }

    public QuestData2 Get(long key)
    {
        if (_datas.ContainsKey(key))
        {
            return _datas[key];
        }
        return null;
    }

    public void RemoveDatas(object orgDatas, long updateTime)
    {
        ArrayList arrOrgData = orgDatas as ArrayList;
        if (arrOrgData == null)
        {
            return;
        }
        for (int i = 0, imax = arrOrgData.Count; i < imax; ++i)
        {
            // Each element must be a hashtable that holds quest_id; the value is parsed as Int32
            // and passed to Remove.
            Hashtable hashData = arrOrgData[i] as Hashtable;
            Remove(Int32.Parse(hashData[QuestData2.Params.QUEST_ID].ToString()), updateTime);
        }
    }

    public bool Remove(int internalId, long updateTime)
    {
        // Removal needs the quest to exist and its CheckUpdateTime to pass for this updateTime.
        // onDataRemove is raised while the entry is still stored, so handlers can still read it;
        // onDataRemoved is raised after the entry is gone.
        if (_datas.ContainsKey(internalId) && _datas[internalId].CheckUpdateTime(updateTime))
        {
            Publish_onDataRemove(internalId);
            _datas.Remove(internalId);
            Publish_onDataRemoved(internalId);
            return true;
        }
        return false;
    }

    //获取任务图标路径
    public string GetQuestImage(long questID)
    {
        // The indexer throws KeyNotFoundException for an unknown id; a category not listed below
        // gives an empty string.
        QuestData2 quest = _datas[questID];
        string questIcon = string.Empty;
        switch (quest.Category)
        {
            case QuestData2.CATEGORY_BUILD: questIcon = "icon_my_city"; break;
            case QuestData2.CATEGORY_TAIN: questIcon = "icon_troop"; break;
            case QuestData2.CATEGORY_PVE: questIcon = "icon_event"; break;
            case QuestData2.CATEGORY_PVP: questIcon = "icon_troop"; break;
            case QuestData2.CATEGORY_RESEARCH: questIcon = "icon_research"; break;
            case QuestData2.CATEGORY_ALLAINCE_JOIN:
            case QuestData2.CATEGORY_ALLAINCE_HELP: questIcon = "icon_alliance"; break;
            case QuestData2.CATEGORY_RESOURCE_COLLECT:
            case QuestData2.CATEGORY_RESOURCE_RATE: questIcon = "icon_my_city"; break;
            case QuestData2.CATEGORY_LEGEND_RECRUITE:
            case QuestData2.CATEGORY_LEGEND_SKILL_UPGRADE:
            case QuestData2.CATEGORY_LEGEND_XP_ITEM_USE: questIcon = "icon_my_city"; break;
        }
        return questIcon;
    }

    public Dictionary<long, QuestData2> Datas
    {
        // Returns the live dictionary, so changes made through it raise none of the events.
        get { return _datas; }
    }

    public void ShowInfo()
    {
        
    }
}
