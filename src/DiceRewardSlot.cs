/*
 * Shows one reward on the dice board along with its tooltip. A score reward puts its amount on the
 * score label and hides the count label's parent, while an item reward shows its count. Press
 * shows a delayed tip that release stops, and a click shows the tip at once. Score tips use the
 * score frame texture and a localized points line from GetScore.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class DiceRewardSlot : MonoBehaviour
{
    [SerializeField]
    private ItemIconRenderer _itemIconRenderer;
    
    [SerializeField]
    private UILabel _labelRewardCount;
    
    [SerializeField]
    private UILabel _labelRewardScore;

    private DiceData.RewardData _diceRewardData;
    
    public void SetData(DiceData.RewardData diceRewardData)
    {
        _diceRewardData = diceRewardData;
        UpdateUI();
    }

    public void OnItemPress()
    {
        // A press before SetData does nothing.
        if (_diceRewardData == null)
        {
            return;
        }
        if (_diceRewardData.IsRewardScore)
        {
            Utils.DelayShowCustomTip(
                new ItemTipCustomInfo.ItemTipData(
                    _diceRewardData.Amount.ToString(), 
                    GetScore(), 
                    string.Empty, 
                    string.Empty, 
                    "Texture/ItemIcons/dice_score_frame"
                ), transform);
        }
        else
        {
            // Item rewards use the standard item tip for their id.
            Utils.DelayShowTip(_diceRewardData.ItemId, transform, 0L, 0L, 0);
        }
    }
    
    public void OnItemRelease()
    {
        Utils.StopShowItemTip();
    }

    public void OnItemClick()
    {
        if (_diceRewardData == null)
        {
            return;
        }
        if (_diceRewardData.IsRewardScore)
        {
            Utils.ShowCustomItemTip(
                new ItemTipCustomInfo.ItemTipData(
                    _diceRewardData.Amount.ToString(), 
                    GetScore(), 
                    string.Empty, 
                    string.Empty, 
                    "Texture/ItemIcons/dice_score_frame"
                ), transform);
        }
        else
        {
            Utils.ShowItemTip(_diceRewardData.ItemId, transform, 0L, 0L, 0);
        }
    }

    /// <summary>
    /// Returns the localized points text for a score reward, or an empty string for anything else.
    /// </summary>
    private string GetScore()
    {
        if (_diceRewardData != null && _diceRewardData.IsRewardScore)
        {
            Dictionary<string, string> param = new Dictionary<string, string>();
            param.Add("0", _diceRewardData.Amount.ToString());
            return ScriptLocalization.GetWithPara("id_points_num", param, true);
        }
        return string.Empty;
    }
    
    private void UpdateUI()
    {
        if (_diceRewardData == null)
        {
            return;
        }

        if (_diceRewardData.IsRewardScore)
        {
            // For score rewards the count label is left unchanged, because its parent is hidden
            // below.
            _labelRewardScore.text = _diceRewardData.Amount.ToString();
        }
        else
        {
            _labelRewardScore.text = string.Empty;
            _labelRewardCount.text = _diceRewardData.Amount.ToString();
        }
        NGUITools.SetActive(_labelRewardCount.transform.parent.gameObject, !_diceRewardData.IsRewardScore);

        // The icon is set only for a positive item id; otherwise it keeps what it showed before.
        if (_diceRewardData.ItemId > 0)
        {
            _itemIconRenderer.SetData(_diceRewardData.ItemId, string.Empty, true);
        }
    }
}
