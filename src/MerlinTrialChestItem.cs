/*
 * Shows one trial chest in one of three looks: claimable with an effect, claimed, or not ready.
 * Init reads the status for its battle id, and a click either shows a toast (claimed) or opens the
 * chest popup. That popup's callback switches this item to claimed when collection succeeds.
 */
using UnityEngine;
using UI;

public class MerlinTrialChestItem : ComponentRenderBase
{
    public GameObject _chestCanClaim;
    public GameObject _chestClaimed;
    public GameObject _chestNotReady;
    public GameObject _effectGo;
    private int _battleId;
    private MerlinChestStatus _chestStatus;
    public MerlinChestStatus ChestStatus
    {
        // Stores the status and shows exactly one of the three chest objects; the effect shows
        // only for can_claim.
        set
        {
            _chestStatus = value;
            switch (_chestStatus)
            {
                case MerlinChestStatus.can_claim:
                    _chestCanClaim.SetActive(true);
                    _chestClaimed.SetActive(false);
                    _chestNotReady.SetActive(false);
                    _effectGo.SetActive(true);
                    break;
                case MerlinChestStatus.claimed:
                    _chestCanClaim.SetActive(false);
                    _chestClaimed.SetActive(true);
                    _chestNotReady.SetActive(false);
                    _effectGo.SetActive(false);
                    break;
                case MerlinChestStatus.not_ready:
                    _chestCanClaim.SetActive(false);
                    _chestClaimed.SetActive(false);
                    _chestNotReady.SetActive(true);
                    _effectGo.SetActive(false);
                    break;
                // Any other value is still stored but leaves the objects as they were.
                default:
                    break;
            }
        }
    }
    public override void Init()
    {
        base.Init();
        MerlinTrialChestItemData itemData = data as MerlinTrialChestItemData;
        if (itemData == null)
        {
            return;
        }
        _battleId = itemData.battleId;
        ChestStatus = MerlinTrialsHelper.inst.GetChestStatus(_battleId);
    }


    public void OnChestClick()
    {
        // A claimed chest only repeats the success toast; can_claim and not_ready both open the
        // popup.
        if (_chestStatus == MerlinChestStatus.claimed)
        {
            UIManager.inst.toast.Show(Utils.XLAT("toast_trial_rewards_collect_success"), null, 4f, true);
        }
        else
        {
            // The battle id is the key into the trials main table; with no entry the click does
            // nothing.
            MerlinTrialsMainInfo merlinMainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_battleId);
            if (merlinMainInfo != null)
            {
                UIManager.inst.OpenPopup("MerlinTrials/MerlinTrialsChestPopup", new MerlinTrialsChestPopup.Parameter()
                {
                    merlinMainInfo = merlinMainInfo,
                    chestStatus = _chestStatus,
                    onChestCollected = (bool ret) =>
                    {
                        // Only a successful collection goes through the setter, which switches the
                        // look to claimed and hides the effect.
                        if (ret)
                        {
                            ChestStatus = MerlinChestStatus.claimed;
                        }
                    }
                });
            }
        }
    }
}

public class MerlinTrialChestItemData : IComponentData
{
    public int battleId;
}
