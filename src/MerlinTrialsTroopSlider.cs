/*
 * Trials troop slider whose area click only shows a toast that the troop count cannot change.
 */
using UI;

public class MerlinTrialsTroopSlider : TroopSlider
{
    public void OnAreaClick()
    {
        UIManager.inst.toast.Show(Utils.XLAT("toast_trial_num_troops_no_change"), null, 4f);
    }
}
