/*
 * Displays one reward cell of the ten-roll result. SetData stores the reward and fills the labels:
 * a score reward shows only its amount, and an item reward shows its icon and count.
 * StartMultiWinAnim sets WinMultiAnimPlayed, shows the win effect and runs a coroutine that spins
 * the multiplier label before it settles on the real multiple. StopMultiWinAnim cuts the spin
 * short and shows the real multiple at once. DiceTenWinPopup polls WinMultiAnimPlayed so that it
 * starts each slot only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiceRewardWinSlot : MonoBehaviour
{
    private const string MULTI_PREFIX = "x";
    [SerializeField]
    private ItemIconRenderer _itemIconRenderer;
    [SerializeField]
    private UILabel _labelRewardCount;
    [SerializeField]
    private UILabel _labelRewardScore;
    [SerializeField]
    private UILabel _labelRewardMultiplier;

    [SerializeField]
    private GameObject _diceWinEffect;

    private DiceData.RewardData _rewardData;

    /// <summary>
    /// Set on the first StartMultiWinAnim and never cleared, so the popup's polling loop counts
    /// this slot only once.
    /// </summary>
    private bool _winMultiAnimPlayed;
    /// <summary>
    /// Once set, this stays true for this instance, so any later run of PlayMultiWinAnim skips the
    /// spin loop and shows the final multiple straight away.
    /// </summary>
    private bool _winMultiAnimForceStopped;

    public bool WinMultiAnimPlayed
    {
        get{ return _winMultiAnimPlayed; }
    }

    public void SetData(DiceData.RewardData rewardData)
    {
        _rewardData = rewardData;

        UpdateUI();
    }

    public void StartMultiWinAnim()
    {
        _winMultiAnimPlayed = true;
        // The coroutine is started by name so that StopCoroutine with the same string can stop it.
        StartCoroutine("PlayMultiWinAnim");
        NGUITools.SetActive(_diceWinEffect, true);
    }

    public void StopMultiWinAnim()
    {
        _winMultiAnimForceStopped = true;
        StopCoroutine("PlayMultiWinAnim");

        if (_rewardData != null)
        {
            _labelRewardMultiplier.text = MULTI_PREFIX + _rewardData.Multiple.ToString();
        }
    }

    private IEnumerator PlayMultiWinAnim()
    {
        // Waits one frame before the label starts changing.
        yield return null;

        float delay = 0;
        int increaseValue = 0;
        // delay goes 0, 0.1, 0.2 and so on, so the loop runs about eleven times over roughly one
        // second. Float rounding can change the exact count by one.
        while (delay <= 1f && !_winMultiAnimForceStopped)
        {
            // Shows x1 through x6 in turn. When it reaches 6 the counter resets to 0, so the next
            // tick shows x1 again.
            _labelRewardMultiplier.text = MULTI_PREFIX + (++increaseValue);
            if (increaseValue == 6)
            {
                increaseValue = 0;
            }

            yield return new WaitForSeconds(0.1f);
            delay += 0.1f;
        }

        if (_rewardData != null)
        {
            _labelRewardMultiplier.text = MULTI_PREFIX + _rewardData.Multiple.ToString();
        }
    }

    private void UpdateUI()
    {
        if (_rewardData == null)
            return;

        if (_rewardData.IsRewardScore)
        {
            _labelRewardScore.text = _rewardData.Amount.ToString();
        }
        else
        {
            // An ItemId of 0 or below leaves the icon renderer untouched. The count is still
            // written.
            if (_rewardData.ItemId > 0)
            {
                _itemIconRenderer.SetData(_rewardData.ItemId, string.Empty, true);
            }
            _labelRewardCount.text = _rewardData.Amount.ToString();
            _labelRewardScore.text = string.Empty;
        }

        // The multiplier stays blank until a win animation fills it.
        _labelRewardMultiplier.text = string.Empty;

        // The count label's parent is toggled as a group, so whatever shares that parent is shown
        // only for item rewards.
        NGUITools.SetActive(_labelRewardCount.transform.parent.gameObject, !_rewardData.IsRewardScore);
        NGUITools.SetActive(_labelRewardScore.gameObject, _rewardData.IsRewardScore);
    }
}
