/*
 * A popup for the dragon knight's active skills: a top row of slots and a scrolling list of every
 * active-skill talent. OnShow sets up the pool, subscribes to dungeon data updates and builds both
 * parts. OnHide unsubscribes and returns every list row to the pool. Slots past the unlocked slot
 * count are greyed and show a lock sprite. Each slot's icon comes from the talent assigned to it
 * in the dungeon data. A dungeon update refreshes only the slots, while each list row keeps its
 * own subscription for its assigned hint.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UI;
using DB;

public class DragonKnightSkillSettingPopup : Popup
{
    [Serializable]
    public class SkillSlotInfo
    {
        public GameObject slotInfoNode;
        public UISprite lockedSprite;
        public UITexture skillTexture;
    }

    /// <summary>
    /// The icon step indexes skillTopSlots for every index below this count, so the inspector array
    /// needs at least this many entries.
    /// </summary>
    private const int SKILL_SLOTS_COUNT = 3;

    public GameObject noActiveSkillHintNode;
    public SkillSlotInfo[] skillTopSlots;
    
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    private Dictionary<int, DragonKnightSkillSettingItemRenderer> _itemDict = new Dictionary<int, DragonKnightSkillSettingItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        
        _itemPool.Initialize(itemPrefab, itemRoot);
        AddEventHandler();
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        
        RemoveEventHandler();
        ClearData();
    }

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void UpdateUI()
    {
        ShowSkillSlotContent();
        ShowSkillSettingContent();
    }

    //active skill contents
    private void ShowSkillSlotContent()
    {
        //for different skill , we need to check the different slots count first.
        var typeSlotCount = DragonKnightUtils.GetActiveSkillSlotCount();
        var dungeonData = DBManager.inst.DB_DragonKnightDungeon.GetDragonKnightDungeonData();
        // Example: with two unlocked slots, indexes 0 and 1 are normal, and index 2 is greyed with
        // its lock sprite shown.
        for (int i = 0; i < SKILL_SLOTS_COUNT; ++i)
        {
            if(i < skillTopSlots.Length)
            { 
                //lock 
                if (i < typeSlotCount)
                {
                    GreyUtility.Normal(skillTopSlots[i].slotInfoNode);
                }
                else
                {
                    GreyUtility.Grey(skillTopSlots[i].slotInfoNode);
                }
                NGUITools.SetActive(skillTopSlots[i].lockedSprite.gameObject, i >= typeSlotCount);
            }

            //icons
            if (dungeonData != null && dungeonData.AssignedSkill != null)
            {
                int talentId = 0;
                // Assigned slots are numbered from 1, so index i reads key i + 1. A missing key
                // leaves talentId at 0, and when that id finds no talent the slot texture is
                // cleared.
                dungeonData.AssignedSkill.talentSkills.TryGetValue(i + 1, out talentId);

                var talentInfo = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightTalentInfo(talentId);
                if (talentInfo != null)
                {
                    // The texture is reloaded only when it is absent or named differently, the
                    // same rule the list rows use.
                    if (skillTopSlots[i].skillTexture.mainTexture == null || skillTopSlots[i].skillTexture.mainTexture.name != talentInfo.image)
                    {
                        BuilderFactory.Instance.HandyBuild(skillTopSlots[i].skillTexture, talentInfo.imagePath);
                    }
                }
                else
                {
                    skillTopSlots[i].skillTexture.mainTexture = null;
                }
            }
            else
            {
                skillTopSlots[i].skillTexture.mainTexture = null;
            }
        }
    }

    //active skill content
    private void ShowSkillSettingContent()
    {
        // Rows are rebuilt from scratch on each call and keyed by their list index.
        ClearData();

        //get active skills
        List<DragonKnightTalentInfo> talentInfos = ConfigManager.inst.DB_DragonKnightTalent.GetDragonKnightActiveSkillsByType((int)SkillType.ACTIVE_SKILL);
        
        if (talentInfos != null)
        {
            for (int i = 0; i < talentInfos.Count; ++i)
            {
                var item = CreateItemRenderer(talentInfos[i]);
                _itemDict.Add(i, item);
            }
        }

        //no active skill hints ui
        NGUITools.SetActive(noActiveSkillHintNode, talentInfos == null || talentInfos.Count <= 0);
        
        Reposition();
    }
    
    private void ClearData()
    {
        foreach (var widget in _itemDict)
        {
            // Unsubscribes each row from dungeon updates before it goes back to the pool.
            widget.Value.ClearData();

            var itemNode = widget.Value.gameObject;
            itemNode.SetActive(false);
            _itemPool.Release(itemNode);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private void Reposition()
    {
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private DragonKnightSkillSettingItemRenderer CreateItemRenderer(DragonKnightTalentInfo talentInfo)
    {
        var node = _itemPool.AddChild(grid.gameObject);
        node.SetActive(true);

        var item = node.GetComponent<DragonKnightSkillSettingItemRenderer>();
        item.SetData(talentInfo);

        return item;
    }

    //this event will modified active skill info
    private void OnDragonKnightDataUpdated(DB.DragonKnightDungeonData dungeonData)
    {
        ShowSkillSlotContent();
    }

    private void AddEventHandler()
    {
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate += OnDragonKnightDataUpdated;
    }

    private void RemoveEventHandler()
    {
        DBManager.inst.DB_DragonKnightDungeon.onDataUpdate -= OnDragonKnightDataUpdated;
    }
}
