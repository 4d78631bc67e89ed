/*
 * Lets the player pick items to smelt, shows the reward each pick yields, and submits the picks to
 * the server. Add records a count per source item and recomputes the total on the matching reward
 * widget, creating that widget the first time it is needed. CheckButton enables submitting while
 * any count is positive. Submitting runs a chain: OnSelter's confirmation, then StartPlayEffectB's
 * tween, whose completion calls OnCompleteHandler and OnCommmit. The server reply in OnCallBack
 * plays the reward collection and calls Clear, and item2count and totals are the state shared
 * across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class FurnaceRewards : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scroll;
    public FurnaceReward itemPrefab;
    /// <summary>
    /// Invoked with no arguments once the smelting request succeeds, before the reward animation is
    /// built.
    /// </summary>
    public Action OnSelterDelegate;
    /// <summary>
    /// Handed to every reward widget in Add, so each widget reports deselection through this one
    /// callback.
    /// </summary>
    public Action<int> OnItemUnSelected;
    public UIButton selterBt;
    public GameObject effectA;
    public GameObject effectB;
    /// <summary>
    /// Set in OnDestroy; the confirmation and tween callbacks check it and return, since they can
    /// fire after the object is gone.
    /// </summary>
    private bool _isDestroy = false;

    /// <summary>
    /// Reward widgets keyed by reward item id; GetItem adds entries and only Dispose removes them.
    /// </summary>
    Dictionary<int, FurnaceReward> totals = new Dictionary<int, FurnaceReward>();
    /// <summary>
    /// Selected count per source item id; entries set to zero stay in the map but are ignored by
    /// CheckButton and OnCommmit.
    /// </summary>
    Dictionary<int, int> item2count = new Dictionary<int, int>();

    void Start()
    {
        CheckButton();
    }

    public void Dispose()
    {
        // Skips entries whose object was already destroyed, then empties the map so GetItem will
        // create new widgets.
        foreach (var fr in totals.Values)
        {
            if (fr != null)
                fr.Dispose();
        }
        totals.Clear();
    }

    public void OnSelter()
    {
        string description = ScriptLocalization.Get("exchange_magic_store_cauldron_process_confirm_description", true);
        string title = ScriptLocalization.Get("exchange_magic_store_cauldron_process_confirm_title", true);
        Utils.ShowWarning(description, ChooseConfirmationBox.ButtonState.YES_LEFT | ChooseConfirmationBox.ButtonState.NO_RIGHT, StartPlayEffectB, title);
    }

    public void CheckButton()
    {
        var enable = false;
        // One positive count is enough; an empty map or all-zero counts leave the button disabled.
        foreach (var itemId in item2count.Keys)
        {
            if (item2count[itemId] > 0)
            {
                enable = true;
            }
        }

        selterBt.isEnabled = enable;
    }

    void OnCommmit()
    {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        Hashtable goods = new Hashtable();
        // Only positive counts are sent; if none remain, no request goes out and OnCallBack never
        // runs.
        foreach (var itemId in item2count.Keys)
        {
            if (item2count[itemId] > 0)
            {
                goods.Add(itemId, item2count[itemId]);
            }
        }
        if (goods.Count > 0)
        {
            postData.Add("goods", goods);
            RequestManager.inst.SendRequest("magicStore:smeltingGoods", postData, OnCallBack, true);
        }
    }

    void OnDestroy()
    {
        _isDestroy = true;
    }

    void StartPlayEffectB()
    {
        if (_isDestroy)
        {
            return;
        }
        // Disabled for the effect and the request; only a later Add, through CheckButton, turns it
        // back on.
        selterBt.isEnabled = false;
        NGUITools.SetActive(effectA,true);
                    
        // Moves effectB to the local x/z target over 0.5 s after a 0.2 s delay, then sends
        // OnCompleteHandler to this object.
        Hashtable ht = new Hashtable();
        ht.Add("x", -1.549f);
        ht.Add("z", 0.437f);
        ht.Add("time", 0.5f);
        ht.Add("easetype", "Linear");
        ht.Add("isLocal", true);
        ht.Add("delay",0.2f);
        ht.Add("oncompletetarget", gameObject);
        ht.Add("oncomplete", "OnCompleteHandler");

        NGUITools.SetActive(effectB,true);
        iTween.MoveTo(effectB, ht);
    }

    public void OnCompleteHandler()
    {
        if (_isDestroy)
        {
            return;
        }
        // Resets effectB to its start position so the next run tweens from the same place, hides
        // both effects, then submits.
        effectB.transform.localPosition = Vector3.zero;
        NGUITools.SetActive(effectB, false);
        NGUITools.SetActive(effectA, false);
        OnCommmit();
    }

    void OnCallBack(bool success, object result)
    {
        if (success)
        {
            if (OnSelterDelegate != null)
            {
                OnSelterDelegate();
            }
            RewardsCollectionAnimator.Instance.Clear();
            // Reads the totals before Clear runs, because Clear zeroes every widget's count; each
            // reward with a positive count becomes one collection entry.
            foreach (var item in totals.Values)
            {
                if (item.rewardCount > 0)
                {
                    var rewardData = new ItemRewardInfo.Data();
                    var info = ConfigManager.inst.DB_Items.GetItem(item.rewardItemId);
                    rewardData.count = item.rewardCount;
                    rewardData.icon = info.ImagePath;
                    RewardsCollectionAnimator.Instance.items.Add(rewardData);
                }
            }
            RewardsCollectionAnimator.Instance.CollectItems(true);
            AudioManager.Instance.PlaySound("sfx_alliance_altar_cast_spell", false);
            Clear();
        }
    }

    void Clear()
    {
        // Drops all selections and zeroes every widget; the widgets stay in the grid for reuse.
        item2count.Clear();
        foreach (var item in totals.Values)
        {
            item.Refresh(0);
        }
    }

    /// <summary>
    /// Overwrites the count for itemId, then rebuilds the total for rewardItemId from every
    /// recorded source item yielding that reward. With sources A and B both yielding R and B
    /// already set to 2, Add(R, A, 3) sets the total to GetRewardCount(A, 3) + GetRewardCount(B,
    /// 2).
    /// </summary>
    public void Add(int rewardItemId, int itemId, int count)
    {
        var item = GetItem(rewardItemId);
        item2count[itemId] = count;

        int total = 0;

        foreach (var item2Id in item2count.Keys)
        {
            var info = ConfigManager.inst.DB_MagicSelter.GetDataByDisbandItemId(item2Id);
            if (info.RewardItemId == rewardItemId)
            {                
                total += ConfigManager.inst.DB_MagicSelter.GetRewardCount(item2Id, item2count[item2Id]);
            }         
        }
        item.SetData(rewardItemId, total);
        item.OnItemUnSelected = OnItemUnSelected;
        // Repositions because GetItem may have just added a child, then resets the scroll view to
        // the new layout.
        grid.Reposition();
        scroll.ResetPosition();
        CheckButton();
    }

    /// <summary>
    /// Returns the widget for a reward item id, cloning the prefab under the grid and caching it
    /// the first time that id is seen.
    /// </summary>
    FurnaceReward GetItem(int itemId)
    {
        FurnaceReward furnaceReward = null;
        if (!totals.ContainsKey(itemId))
        {
            var go = NGUITools.AddChild(grid.gameObject, itemPrefab.gameObject);
            furnaceReward = go.GetComponent<FurnaceReward>();
            totals.Add(itemId, furnaceReward);
        }
        else
        {
            furnaceReward = totals[itemId];
        }
        return furnaceReward;
    }
}
