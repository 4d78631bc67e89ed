/*
 * Draws one point box: its reward icons, a score description and an exchange button whose look
 * follows the box state. Clicking an icon picks a reward, but only on an active box. The button
 * then sends the box level and the one-based choice to DicePayload, and on success OnExchangReward
 * reports the chosen item and count. SetData must run before Start, because Start reads the box
 * score.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;

public class DicePointsBoxSlot : MonoBehaviour
{
    public UILabel BoxDescribe;
    public DiceRewardRender[] UIRewards;
    public UIButton button;
    public UILabel buttonDesc;

    private DicePointsBox _boxData;
    /// <summary>
    /// Zero-based reward picked in this slot, or -1 while nothing is picked.
    /// </summary>
    private int _selectIndex = -1;

    public delegate void OnExchangRewardHandler(int itemID, int count);

    public event OnExchangRewardHandler OnExchangReward;

    private void Start()
    {
        for (int i = 0; i < UIRewards.Length; i++)
        {
            // Each render reports its own array position when clicked.
            UIRewards[i].Index = i;
            UIRewards[i].OnRewardClickHandler += onRewardClick;
        }
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("0", Utils.FormatThousands(_boxData.Score.ToString()));
        BoxDescribe.text = ScriptLocalization.GetWithPara("tavern_dice_choose_reward_tip", param, true);
        UpdateUI();
    }

    public void UpdateData(DicePointsBox box)
    {
        // Copies only the selected index; State is always read from the box object passed to
        // SetData.
        _boxData.SelectedIndex = box.SelectedIndex;
    }

    public void UpdateUI()
    {
        updateButtonState();
        updateRewardsState();
    }

    public void SetData(DicePointsBox box)
    {
        _boxData = box;
        if (box.Rewards == null)
        {
            // With no rewards, the renders keep whatever they showed before.
            return;
        }
        var rewards = box.Rewards;
        int index = 0;
        // Items missing from config are hidden, so each render index still matches its reward
        // index.
        foreach (var item in rewards)
        {
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(item.internalID);
            if (itemInfo == null)
            {
                // The index still advances for a hidden render, so render positions keep matching
                // reward positions.
                UIRewards[index].gameObject.SetActive(false);
                index++;
                continue;
            }
            UIRewards[index].icon.SetData(item.internalID, string.Empty, true);
            UIRewards[index].desc.text = item.value.ToString();
            UIRewards[index].gameObject.SetActive(true);
            index++;
        }
    }

    public void OnExchangeButtonClick()
    {
        if (_selectIndex == -1)
        {
            // With no reward picked, a toast asks for a choice and nothing is sent.
            string txt = ScriptLocalization.Get("tavern_dice_choose_reward_title", true);
            UIManager.inst.toast.Show(txt, null, 1f, false);
            return;
        }
        // The server takes the choice one-based, so picking the first icon sends 1.
        DicePayload.Instance.ExchangeDiceReward(_boxData.Level, _selectIndex + 1, (succ, ret) =>
        {
            if (succ && OnExchangReward != null)
            {
                // Reads the pick as it stands when the reply arrives and reports that reward's
                // item and amount.
                var item = _boxData.Rewards[_selectIndex];
                OnExchangReward(item.internalID, item.value);
            }
        });
    }

    private void onRewardClick(int index)
    {
        // Picking works only on an active box; clicks on disabled and opened boxes are ignored.
        if (_boxData.State != DicePointsBox.BoxState.active)
        {
            return;
        }
        _selectIndex = index;
        // Clearing first leaves a single highlight, because SetState only turns a marker on.
        clearRewardsState();
        UIRewards[index].SetState(DiceRewardRender.State.selected);
    }

    private void updateButtonState()
    {
        // Disabled shows the button but blocks it; opened swaps the button for the description
        // label; active leaves the button enabled.
        buttonDesc.gameObject.SetActive(false);
        button.gameObject.SetActive(true);
        button.isEnabled = true;
        if (_boxData.State == DicePointsBox.BoxState.disabled)
        {
            button.isEnabled = false;
        }
        else if (_boxData.State == DicePointsBox.BoxState.opened)
        {
            button.gameObject.SetActive(false);
            buttonDesc.gameObject.SetActive(true);
        }
    }

    private void updateRewardsState()
    {
        // This also removes any pick highlight, although _selectIndex keeps its value.
        clearRewardsState();
        //this slot not exchanged
        if (_boxData.SelectedIndex == 0)
        {
            return;
        }
        // SelectedIndex is one-based, so a value of 2 marks UIRewards[1] as gotten.
        UIRewards[_boxData.SelectedIndex - 1].SetState(DiceRewardRender.State.gotten);
    }

    private void clearRewardsState()
    {
        foreach (var item in UIRewards)
        {
            item.ClearState();
        }
    }
}
