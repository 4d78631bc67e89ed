/*
 * Fills one row from a SuperLoginMainInfo and reports a claim tap back as that row's day number.
 * SetData must run before a claim tap can be handled, because OnClaimClick reads the info it
 * stores. The owner sets OnClaimDelegate to learn which day was claimed.
 */
using UnityEngine;

/// <summary>
/// One day's row of a special login event: the day, its reward, and the reward's state; the claim
/// shows only while the reward can be got.
/// </summary>
public class SuperLoginDayItem : MonoBehaviour
{
    public UILabel day;
    public UILabel description;
    public Item2RewardInfo reward;
    public UILabel state;
    public UIButton claim;
    public System.Action<int> OnClaimDelegate;

    private SuperLoginMainInfo _info;

    public void SetData(SuperLoginMainInfo info)
    {
        _info = info;
        day.text = info.day.ToString();
        description.text = info.Description;
        reward.SeedData(info.FirstRewardData);
        SuperLoginPayload.DailyRewardState rewardState = info.RewardState;
        // The button and the state label come from the same state. A claimable row shows the
        // button and an empty label through the default case, and each other listed state hides
        // the button.
        NGUITools.SetActive(claim.gameObject, rewardState == SuperLoginPayload.DailyRewardState.CAN_GET);
        switch (rewardState)
        {
            case SuperLoginPayload.DailyRewardState.HAS_GOT:
                state.text = Utils.XLAT("id_uppercase_collected");
                break;
            case SuperLoginPayload.DailyRewardState.EXPIRED:
                state.text = Utils.XLAT("id_expired");
                break;
            case SuperLoginPayload.DailyRewardState.CANT_GET:
                state.text = Utils.XLAT("id_locked");
                break;
            default:
                state.text = string.Empty;
                break;
        }
    }

    public void OnClaimClick()
    {
        // With no handler set, a tap does nothing.
        if (OnClaimDelegate != null)
        {
            OnClaimDelegate(_info.day);
        }
    }
}
