/*
 * One stage row in the skill dialog. It shows a title with the stage number and the stage's max
 * level, mastered and locked markers, and a grid of items for the stage's skills. SetData sets up
 * its own item pool and fills both parts. The stage number and max level come from the first skill
 * in the list, so the title and markers reflect that skill's stage. ClearData returns the items to
 * the pool, and the dialog calls it before releasing the row itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class DragonKnightSkillStageRenderer : MonoBehaviour
{
    public GameObject masteredNode;
    public GameObject lockedNode;

    public UILabel skillStageTitle;

    public GameObject itemPrefab;
    public GameObject itemRoot;
    public UIGrid grid;

    private List<DragonKnightSkillInfo> _stageInfo;

    private Dictionary<int, DragonKnightSkillItemRenderer> _itemDict = new Dictionary<int, DragonKnightSkillItemRenderer>();
    private GameObjectPool _itemPool = new GameObjectPool();

    public void SetData(List<DragonKnightSkillInfo> stageInfo)
    {
        _stageInfo = stageInfo;
        _itemPool.Initialize(itemPrefab, itemRoot);

        ShowStageContent();
        ShowSkillContent();
    }

    public void ClearData()
    {
        foreach (var widget in _itemDict)
        {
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
    }

    private DragonKnightSkillItemRenderer CreateItemRenderer(DragonKnightSkillInfo skillInfo)
    {
        var node = _itemPool.AddChild(grid.gameObject);
        node.SetActive(true);

        var item = node.GetComponent<DragonKnightSkillItemRenderer>();
        item.SetData(skillInfo);

        return item;
    }

    private void ShowSkillContent()
    {
        // Clears the items from any earlier SetData first, so a reused row doesn't keep old
        // skills. Items are keyed by their index in the stage list.
        ClearData();

        if (_stageInfo != null)
        {
            for (int i = 0; i < _stageInfo.Count; ++i)
            {
                //create item renderer
                var item = CreateItemRenderer(_stageInfo[i]);
                _itemDict.Add(i, item);
            }
        }

        Reposition();
    }

    private void ShowStageContent()
    {
        // A null or empty stage list leaves the title and markers as they were.
        if (_stageInfo == null || _stageInfo.Count <= 0)
        {
            return;
        }

        Dictionary<string, string> para = new Dictionary<string, string>();
        // Placeholders "1" and "2" of the localized title take the stage number and its max level.
        para.Add("1", _stageInfo[0].CurrentStage.ToString());
        para.Add("2", _stageInfo[0].CurrentStageMaxLevel.ToString());
        skillStageTitle.text = ScriptLocalization.GetWithPara("dragon_knight_skill_slot_title", para);
        
        //mastered 
        NGUITools.SetActive(masteredNode, ConfigManager.inst.DB_DragonKnightSkill.IsStageSkillsMastered(_stageInfo[0].CurrentStage));

        //lock
        NGUITools.SetActive(lockedNode, ConfigManager.inst.DB_DragonKnightSkill.IsStageSkillsLocked(_stageInfo[0].CurrentStage));

    }
}
