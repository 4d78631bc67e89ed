/*
 * Shows the ten results of a ten-roll dice draw. OnShow takes the reward list and the finish
 * callback from Parameter. UpdateUI, which needs exactly ten rewards, records each node's resting
 * x, puts a pooled DiceRewardWinSlot under each node keyed by its index, and plays the
 * "dice_ten_win" animator state. After 0.5 s, and only if the popup is still open,
 * CheckSingleRewardStatus starts polling every frame. It starts a slot's multiplier animation once
 * that slot's node is back at its recorded x. OnRewardAnimSlammed jumps to the reset state and
 * stops every slot's animation. OnHide returns the slots to the pool and invokes the finish
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class DiceTenWinPopup : Popup
{
    public class Parameter : PopupParameter
    {
        public List<DiceData.RewardData> rewardDataList;
        /// <summary>
        /// Invoked from OnHide, so it runs every time the popup hides, whichever button closed it.
        /// </summary>
        public Action onTenWinFinished;
    }

    private const int TOTAL_REWARD_COUNT = 10;

    [SerializeField]
    private GameObject _itemPrefab;
    [SerializeField]
    private Transform[] _iconRewardWinNodes;

    [SerializeField]
    private Animator _diceWinAnimator;

    private List<DiceData.RewardData> _rewardDataList;
    private GameObjectPool _itemPool = new GameObjectPool();

    private Dictionary<int, DiceRewardWinSlot> _itemDict = new Dictionary<int, DiceRewardWinSlot>();
    /// <summary>
    /// Resting local x of each node, captured in UpdateUI before the win animation starts playing.
    /// </summary>
    private List<float> _rewardNodeTransformsX = new List<float>(); 

    private Action _onTenWinFinished;

    /// <summary>
    /// Checked by the delayed callback in UpdateUI so the poll coroutine is not started after the
    /// popup has hidden.
    /// </summary>
    private bool _isPopupHide;

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        _isPopupHide = false;
        Parameter param = orgParam as Parameter;
        if (param != null)
        {
            _rewardDataList = param.rewardDataList;
            _onTenWinFinished = param.onTenWinFinished;
        }

        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);

        _isPopupHide = true;
        ClearData();
        ExecuteTenWinFinished();
    }

	public override string Type {
		get {
			return "Dice/DiceTenWinPopup";
		}
	}

    public void OnCloseBtnPressed()
    {
        UIManager.inst.ClosePopup(ID);
    }

    public void OnOkayBtnPressed()
    {
        OnCloseBtnPressed();
    }

    public void OnRewardAnimSlammed()
    {
        // Playing the reset state moves the nodes at once, so the slots' spins are stopped right
        // after.
        _diceWinAnimator.Play("dice_ten_win_reset");
        StopMultiWinAnim();
    }

    private void ExecuteTenWinFinished()
    {
        if (_onTenWinFinished != null)
        {
            _onTenWinFinished();
        }
    }

    private void StopMultiWinAnim()
    {
        foreach (var kvp in _itemDict)
        {
            kvp.Value.StopMultiWinAnim();
        }
    }

    private IEnumerator CheckSingleRewardStatus()
    {
        yield return null;

        if (_rewardNodeTransformsX != null)
        {
            int i = 0;
            // i counts slots started, not passes. Slots that have already played are skipped, so
            // the loop ends once ten have started.
            while (i < TOTAL_REWARD_COUNT)
            {
                yield return null;

                foreach (var keyValue in _itemDict)
                {
                    if (!keyValue.Value.WinMultiAnimPlayed)
                    {
                        // This is an exact float equality check between the parent's current x and
                        // the x recorded when the popup was shown.
                        if (keyValue.Value.transform.parent.localPosition.x == _rewardNodeTransformsX[keyValue.Key])
                        {
                            keyValue.Value.StartMultiWinAnim();
                            ++i;
                        }
                    }
                }
            }
        }
    }

    private void UpdateUI()
    {
        // Any count other than ten shows nothing: no slots are created and no animation plays.
        if (_rewardDataList == null || _rewardDataList.Count != TOTAL_REWARD_COUNT)
            return;

        //Get DefaultValue
        if (_rewardNodeTransformsX != null)
        {
            _rewardNodeTransformsX.Clear();
            for (int i = 0; i < _iconRewardWinNodes.Length; ++i)
            {
                _rewardNodeTransformsX.Add(_iconRewardWinNodes[i].localPosition.x);
            }
        }

        for (int i = 0; i < _iconRewardWinNodes.Length; ++i)
        {
            if (i < _rewardDataList.Count)
            {
                DiceRewardWinSlot diceRewardWinSlot = CreateItemRenderer(_rewardDataList[i], _iconRewardWinNodes[i]);
                // Dictionary.Add throws if the key already exists. ClearData empties the
                // dictionary on each hide, so showing the popup again starts from an empty set.
                _itemDict.Add(i, diceRewardWinSlot);
            }
        }

        ShowRewardAnimation();
        Utils.ExecuteInSecs(0.5f, () =>
        {
            if (!_isPopupHide)
            {
                StartCoroutine(CheckSingleRewardStatus());
            }
        });
    }

    private void ShowRewardAnimation()
    {
        _diceWinAnimator.Play("dice_ten_win");
    }

    private void ClearData()
    {
        foreach (var kvp in _itemDict)
        {
            GameObject go = kvp.Value.gameObject;
            go.SetActive(false);
            // Each slot is deactivated before it goes back to the pool. The pool itself is cleared
            // once the loop ends.
            _itemPool.Release(go);
        }

        _itemDict.Clear();
        _itemPool.Clear();
    }

    private DiceRewardWinSlot CreateItemRenderer(DiceData.RewardData rewardData, Transform parent)
    {
        // The pool is initialised again for every slot, each time with that slot's node as the
        // parent.
        _itemPool.Initialize(_itemPrefab, parent.gameObject);
        GameObject go = _itemPool.AddChild(parent.gameObject);
        go.SetActive(true);
        DiceRewardWinSlot itemRenderer = go.GetComponent<DiceRewardWinSlot>();
        itemRenderer.SetData(rewardData);
        return itemRenderer;
    }
}
//end of class
