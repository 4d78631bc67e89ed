/*
 * Shows the dragon knight skill stages as a scrolling list. On show it sets up a pool of stage
 * rows and fills the grid, and on hide it returns every row to the pool. Stages are read from the
 * skill config in the order the dictionary yields them, with one stage renderer per stage. The
 * list stops right after the first locked stage, so that stage gets a row but none after it does.
 * Each rebuild first clears the old rows, then lays out the grid and resets the scroll view.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

public class DragonKnightSkillDlg : UI.Dialog
{
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject itemPrefab;
    public GameObject itemRoot;

    /// <summary>
    /// Keyed by stage id from the config. Add throws on a duplicate key, so ClearData must run
    /// before each rebuild.
    /// </summary>
    private Dictionary<int, DragonKnightSkillStageRenderer> itemDict = new Dictionary<int, DragonKnightSkillStageRenderer>();
    private GameObjectPool itemPool = new GameObjectPool();

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        itemPool.Initialize(itemPrefab, itemRoot);
        ShowDragonKnightSkill();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        ClearData();
    }

    private void ShowDragonKnightSkill()
    {
        ClearData();

        // fetch all stage skills
        Dictionary<int, List<DragonKnightSkillInfo>> skillGroup = ConfigManager.inst.DB_DragonKnightSkill.GetDragonKnightAllStageInfo();

        if (skillGroup != null && skillGroup.Count > 0)
        {
            bool preLocked = false;     // previous stage is locked or not

            foreach (var group in skillGroup)
            {
                // preLocked is checked before the row is created, so a locked stage still gets its
                // own row. Example: stages 1, 2, 3 with stage 2 locked show rows 1 and 2 only.
                if (preLocked)
                {
                    break;  
                }
                DragonKnightSkillStageRenderer item = CreateItemRenderer(group.Value);
                itemDict.Add(group.Key, item);
                preLocked = ConfigManager.inst.DB_DragonKnightSkill.IsStageSkillsLocked(group.Key);
            }
        }

        Reposition();
    }

    private void ClearData()
    {
        foreach(var widget in itemDict)
        {
            // Lets the stage row return its own skill items to its pool before the row itself is
            // released.
            widget.Value.ClearData();

            var itemNode = widget.Value.gameObject;
            itemNode.SetActive(false);
            itemPool.Release(itemNode);
        }
        
        itemDict.Clear();
        itemPool.Clear();
    }

    private void Reposition()
    {
        grid.repositionNow = true;
        grid.Reposition();
        scrollView.ResetPosition();
        scrollView.gameObject.SetActive(false);
        scrollView.gameObject.SetActive(true);
    }

    private DragonKnightSkillStageRenderer CreateItemRenderer(List<DragonKnightSkillInfo> stageInfo)
    {
        var node = itemPool.AddChild(grid.gameObject);
        node.SetActive(true);

        var item = node.GetComponent<DragonKnightSkillStageRenderer>();
        item.SetData(stageInfo);

        return item;
    }
}
