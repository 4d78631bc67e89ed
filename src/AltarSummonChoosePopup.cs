/*
 * Lets the player pick exactly the required number of rewards from the altar reward group tied to
 * an item. OnOpen stores the parameters, copies any preselected ids and prepares the object pool.
 * Each OnShow rebuilds one pooled entry per reward, restoring earlier choices. Entries ask
 * HandleCheckReachedMax before accepting a new selection and report changes so the counter label
 * updates. Confirm returns a copy of the chosen ids through the callback only when the count
 * matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class AltarSummonChoosePopup : Popup
{
    public class Parameter : Popup.PopupParameter
    {
        public int itemId;
        public List<int> selectedIds;
        public Action<List<int>> onRewardsChosen;
    }

    [SerializeField]
    private AltarSummonChooseItemComponent _template;
    [SerializeField]
    private UIGrid _grid;
    [SerializeField]
    private UILabel _chooseInfo;

    private int itemId;
    private List<ConfigAltarSummonRewardInfo> rewardPool;
    private int poolSize;
    private int requiredSize;
    private Action<List<int>> onRewardsChosen;

    /// <summary>
    /// Entries built by the latest SetupUI, indexed in the same order as rewardPool.
    /// </summary>
    private List<AltarSummonChooseItemComponent> items = new List<AltarSummonChooseItemComponent>();
    private GameObjectPool objectPool = new GameObjectPool();

    /// <summary>
    /// Separate list handed to the callback, so later reads of ChosenRewardIds, which clear
    /// tmpSelectedList, do not change what the caller received.
    /// </summary>
    private List<int> finalSelectedList = new List<int>();
    /// <summary>
    /// Holds the preselected ids between OnOpen and SetupUI, and afterwards serves as the reusable
    /// result buffer of ChosenRewardIds.
    /// </summary>
    private List<int> tmpSelectedList = new List<int>();

    public List<int> ChosenRewardIds
    {
        get
        {
            // The same list instance is cleared and refilled on every read. A caller that keeps
            // the result sees it change on the next read.
            tmpSelectedList.Clear();
            for(var i = 0; i < poolSize; i++)
            {
                if(items[i].Selected == true)
                {
                    tmpSelectedList.Add(items[i].RewardItemId);
                }
            }
            return tmpSelectedList;
        }
    }

    /// <summary>
    /// The cap check given to every entry. With requiredSize 3 and 3 entries selected it returns
    /// true, so a fourth selection is refused.
    /// </summary>
    public bool HandleCheckReachedMax()
    {
        if (ChosenRewardIds.Count == requiredSize)
        {
            return true;
        }
        return false;
    }

    private void Init()
    {
        var groupId = AltarSummonHelper.GetGroupId(itemId);
        rewardPool = ConfigManager.inst.DB_ConfigAltarSummonRewardMain.GetRewardPoolByGroupId(groupId);
        poolSize = rewardPool.Count;
        // Both the pool and requiredSize come from AltarSummonHelper for this itemId.
        requiredSize = AltarSummonHelper.GetRequiredSize(itemId);

        objectPool.Initialize(_template.gameObject, _grid.gameObject);
    }

    private void SetupUI()
    {
        //first reset items for rebuild
        ResetItems();
        for (var i = 0; i < poolSize; i++)
        {
            var go = objectPool.AddChild(_grid.gameObject);
            go.SetActive(true);

            var item = go.GetComponent<AltarSummonChooseItemComponent>();
            // Restores a preselected state from tmpSelectedList before this pass assigns the cap
            // check and change callback to the entry.
            item.Selected = IsItemSelected(rewardPool[i].internalId);
            item.OnItemCheckChanged = OnItemCheckChanged;
            item.CheckReachedMaxFunc = HandleCheckReachedMax;
            item.FeedData(new AltarSummonChooseItemComponentData()
            {
                altarSummonRewardId = rewardPool[i].internalId
            });

            items.Add(item);
        }
        _grid.Reposition();
        UpdateSelectedLabel();
    }

    private void UpdateSelectedLabel()
    {
        var chosenCount = ChosenRewardIds.Count;
        // The count is red, using NGUI colour markup, until enough are chosen: for example "1/3"
        // in red, then "3/3" without colour.
        if(chosenCount < requiredSize)
        {
            _chooseInfo.text = string.Format("{0}: [ff0000]{1}/{2}[-]",
                Utils.XLAT("summon_rewards_altar_selected_num"), chosenCount, requiredSize);
        }
        else
        {
            _chooseInfo.text = string.Format("{0}: {1}/{2}",
                Utils.XLAT("summon_rewards_altar_selected_num"), chosenCount, requiredSize);
        }
        
    }

    /// <summary>
    /// Linear search of tmpSelectedList. It returns false when the list is empty.
    /// </summary>
    private bool IsItemSelected(int rewardId)
    {
        if (tmpSelectedList == null || tmpSelectedList.Count == 0)
        {
            return false;
        }

        var count = tmpSelectedList.Count;
        for (var i = 0; i < count; i++)
        {
            if (tmpSelectedList[i] == rewardId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns every entry to the pool so that a repeated OnShow does not duplicate them.
    /// </summary>
    private void ResetItems()
    {
        var count = items.Count;
        for (var i = 0; i < count; i++)
        {
            objectPool.Release(items[i].gameObject);
        }
        items.Clear();
    }

    public void OnConfirmClicked()
    {
        var chosenlist = ChosenRewardIds;
        // Any count other than requiredSize shows a toast and keeps the popup open.
        if (chosenlist.Count != requiredSize)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_summon_rewards_altar_rewards_select_tip"), null);
            return;
        }

        // The popup closes here only when a callback was supplied.
        if (onRewardsChosen != null)
        {
            finalSelectedList.Clear();
            var count = chosenlist.Count;
            for (var i = 0; i < count; i++)
            {
                finalSelectedList.Add(chosenlist[i]);
            }
            onRewardsChosen(finalSelectedList);
            UIManager.inst.ClosePopup(ID);
        }
    }

    public void OnCloseButtonClicked()
    {
        UIManager.inst.ClosePopup(ID);
    }

    private void OnItemCheckChanged()
    {
        UpdateSelectedLabel();
    }

    #region override
    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);
        itemId = (orgParam as Parameter).itemId;

        onRewardsChosen = (orgParam as Parameter).onRewardsChosen;

        var selectedIds = (orgParam as Parameter).selectedIds;
        // When selectedIds is null, tmpSelectedList is left unchanged.
        if (selectedIds != null)
        {
            tmpSelectedList.Clear();
            var count = selectedIds.Count;
            for(var i = 0; i < count; i++)
            {
                tmpSelectedList.Add(selectedIds[i]);
            }
        }

        Init();
    }

    public override void OnClose(UIControler.UIParameter orgParam)
    {
        base.OnClose(orgParam);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The entries are rebuilt on each show, after OnOpen has set itemId and the pool.
        SetupUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
    }
    #endregion
}
