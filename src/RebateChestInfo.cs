/*
 * Draws one progress-bar chest for a tier: open or closed by its claimed flag, and glowing and in
 * colour only while it is reached but unclaimed.
 */
using UnityEngine;

public class RebateChestInfo : MonoBehaviour
{
    public GameObject openedBox;
    public GameObject closedBox;
    public GameObject canCollectEffect;
    public UISprite borderPrefab;
    public UILabel boxTargetCount;

    public void SetData(RebateByRechargeRewards rebateRewards)
    {
        if (null != rebateRewards)
        {
            if (rebateRewards.Rebated)
            {
                NGUITools.SetActive(this.openedBox, true);
                NGUITools.SetActive(this.closedBox, false);
            }
            else
            {
                NGUITools.SetActive(this.openedBox, false);
                NGUITools.SetActive(this.closedBox, true);
            }

            // Claimable means unclaimed with the total at or above the target. In every other case
            // the closed box is greyed and the effect stops, even when the closed box is hidden. A
            // null tier leaves the chest as it was.
            if (!rebateRewards.Rebated && RebateByRechargePayload.Instance.RechargedAmount >= rebateRewards.TargetRechargeAmount)
            {
                
                Utils.PlayParticles(canCollectEffect);
                GreyUtility.Normal(closedBox);
            }
            else
            {
                Utils.StopParticles(canCollectEffect);
                GreyUtility.Grey(closedBox);
            }

            this.boxTargetCount.text = Utils.FormatThousands(rebateRewards.TargetRechargeAmount.ToString());
        }
    }
}
