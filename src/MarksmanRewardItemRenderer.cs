/*
 * Draws one reward slot of the marksman activity in one of three layouts (pick, play or record),
 * chosen by the reward type given to SetData. SetData stores the reward and type and redraws.
 * RefreshUI redraws without touching the play layout's reward and frame nodes, so a slot already
 * revealed stays revealed. In the play layout a click checks props, asks the payload to open the
 * slot, reloads this slot's data from the payload's reward list on success, then plays the arrow
 * effect. The effect reveals the reward and raises onMarkFrameClicked a second later; _isShotting
 * blocks repeat clicks until then.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

// Marksman Reward Item
public class MarksmanRewardItemRenderer : MonoBehaviour
{
    /// <summary>
    /// Each nested panel class groups the widgets of one layout and is filled through the
    /// serialized fields below. UpdateUI writes only to the panel that matches _rewardType.
    /// </summary>
    [Serializable]
    public class PickPanel
    {
        public ItemIconRenderer itemIconRenderer;
        public UILabel itemCountText;
        public UISprite itemScrollChipTip;
    }

    [Serializable]
    public class PlayPanel
    {
        public ItemIconRenderer itemIconRenderer;
        public UILabel itemCountText;
        public UISprite itemScrollChipTip;
        public UITexture propsTexture;
        public UILabel propsNeedCountText;
        public UISprite arrowSprite;
        public GameObject rewardRootNode;
        public GameObject rewardFrameRootNode;
        public GameObject shotSpecialEffect;
    }

    [Serializable]
    public class RecordPanel
    {
        public ItemIconRenderer itemIconRenderer;
        public UILabel itemCountText;
        public UISprite itemScrollChipTip;
        public GameObject itemCollectedNode;
        public UILabel itemCollectedStepText;
    }


    /// <summary>
    /// Passed to ItemIconRenderer.SetData in the play and record layouts only; the pick layout
    /// draws the icon without it.
    /// </summary>
    private const string FRAME_PREFIX = "round_";

    [SerializeField]
    private PickPanel pickPanel;

    [SerializeField]
    private PlayPanel playPanel;

    [SerializeField]
    private RecordPanel recordPanel;

    /// <summary>
    /// Raised with the slot's RewardStayIndex when the delayed reveal in ShowShotEffect finishes,
    /// not at click time.
    /// </summary>
    public Action<int> onMarkFrameClicked;

    /// <summary>
    /// Set on click; cleared when the open request fails or when the delayed reveal runs.
    /// </summary>
    private bool _isShotting;
    private MarksmanData.RewardData _rewardData;
    private MarksmanData.RewardType _rewardType;


    public void SetData(MarksmanData.RewardData rewardData, MarksmanData.RewardType rewardType)
    {
        _rewardData = rewardData;
        _rewardType = rewardType;
        UpdateUI();
    }

    public void RefreshUI()
    {
        UpdateUI(true);
    }

    /// <summary>
    /// refresh is true only when called from RefreshUI. In that case the play layout keeps its
    /// reward and frame nodes as they are; SetData passes false, so those nodes are set again from
    /// RewardOpenedStep.
    /// </summary>
    private void UpdateUI(bool refresh = false)
    {
        if (_rewardData == null) return;

        switch (_rewardType)
        {
            case MarksmanData.RewardType.PICK:
                {
                    pickPanel.itemIconRenderer.SetData(_rewardData.RewardId);

					pickPanel.itemCountText.text = "x" + _rewardData.RewardCount;

				}
                break;
            case MarksmanData.RewardType.PLAY:
                {
                    playPanel.itemIconRenderer.SetData(_rewardData.RewardId, FRAME_PREFIX);
					playPanel.itemCountText.text = "x" + _rewardData.RewardCount;

					// A cost of zero or less shows the localized "free" text instead of a number.
					// The label turns red whenever IsPropsEnough is false, including when the cost
					// is zero.
					if (MarksmanPayload.Instance.NeedPropsCount2Shot <= 0)
                    {
                        playPanel.propsNeedCountText.text = Utils.XLAT("id_uppercase_free");
                    }
                    else
                    {
                        playPanel.propsNeedCountText.text = MarksmanPayload.Instance.NeedPropsCount2Shot.ToString();
                    }
                    playPanel.propsNeedCountText.color = MarksmanPayload.Instance.IsPropsEnough ? Color.white : Color.red;

                    if (!refresh)
                    {
                        // A RewardOpenedStep above 0 counts as opened, so the reward is shown and
                        // the clickable frame is hidden. At 0 the frame is shown and the reward is
                        // hidden; exactly one of the two nodes is active.
                        NGUITools.SetActive(playPanel.rewardRootNode, _rewardData.RewardOpenedStep > 0);
                        NGUITools.SetActive(playPanel.rewardFrameRootNode, _rewardData.RewardOpenedStep <= 0);
                    }


					MarksmanPayload.Instance.FeedMarksmanTexture(playPanel.propsTexture, MarksmanPayload.Instance.TempMarksmanData.PropsImagePath); 
				}
				break;
            case MarksmanData.RewardType.RECORD:
                {
                    recordPanel.itemIconRenderer.SetData(_rewardData.RewardId, FRAME_PREFIX);
					recordPanel.itemCountText.text = "x" + _rewardData.RewardCount;

                    // The localized step text gets RewardOpenedStep as placeholder "0". The
                    // collected mark and the parent of the step text are visible only once the
                    // step is above 0.
                    recordPanel.itemCollectedStepText.text = ScriptLocalization.GetWithPara("tavern_rewards_step_num", new Dictionary<string, string>() {
                        { "0",  _rewardData.RewardOpenedStep.ToString()}
                    }, true);
                    NGUITools.SetActive(recordPanel.itemCollectedNode, _rewardData.RewardOpenedStep > 0);
					NGUITools.SetActive(recordPanel.itemCollectedStepText.transform.parent.gameObject, _rewardData.RewardOpenedStep > 0);
				}
				break;
            default:
                break;
        }
    }

    /// <summary>
    /// Looks up the reward item and, for hero or dragon-knight scroll chips, reads that bag's
    /// combine and chip config. isLastPiece is true when the chip's combine target list has exactly
    /// one entry, which picks the fragment corner sprite over the question-mark sprite. For items
    /// that are not scroll chips the sprite name is still written, but the tip object is hidden.
    /// </summary>
    private void CheckScrollChip()
    {
        if (_rewardData == null) return;

        // When the item is not found, nothing is written and each tip keeps its previous state.
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_rewardData.RewardId);
        if (info != null)
        {
            ConfigEquipmentScrollCombine scrollCombine = null;
            ConfigEquipmentScrollChipInfo chipData = null;
            bool isLastPiece = false;
            bool isScrollChip = false;
            if (info.Type == ItemBag.ItemType.equipment_scroll_chip)
            {
                scrollCombine = ConfigManager.inst.GetEquipmentScrollChipCombine(BagType.Hero);
                chipData = ConfigManager
                            .inst.GetEquipmentScrollChip(BagType.Hero)
                            .GetDataByItemID(_rewardData.RewardId);
                isScrollChip = true;
            }
            else if (info.Type == ItemBag.ItemType.dk_equipment_scroll_chip)
            {
                scrollCombine = ConfigManager.inst.GetEquipmentScrollChipCombine(BagType.DragonKnight);
                chipData = ConfigManager
                            .inst.GetEquipmentScrollChip(BagType.DragonKnight)
                            .GetDataByItemID(_rewardData.RewardId);
                isScrollChip = true;
            }

            // 整卷装备碎片合并后为材料，只剩一个没有合并
            if (chipData != null && scrollCombine != null && scrollCombine.GetCombineTarget(chipData.internalId) != null)
            {
                isLastPiece = scrollCombine.GetCombineTarget(chipData.internalId).Count == 1;
            }
            // 整卷装备碎片进来需要显示左上角？符号，如果合并后变成材料需要显示左上角雪花符号
            string chipSpriteName = isLastPiece ? "icon_corner_mark_fragment" : "icon_corner_mark_question";
            switch (_rewardType)
            {
                case MarksmanData.RewardType.PICK:
                    {
                        pickPanel.itemScrollChipTip.spriteName = chipSpriteName;
                        NGUITools.SetActive(pickPanel.itemScrollChipTip.gameObject, isScrollChip);
                    }
                    break;
                case MarksmanData.RewardType.PLAY:
                    {
                        playPanel.itemScrollChipTip.spriteName = chipSpriteName;
                        NGUITools.SetActive(playPanel.itemScrollChipTip.gameObject, isScrollChip);
                    }
                    break;
                case MarksmanData.RewardType.RECORD:
                    {
                        recordPanel.itemScrollChipTip.spriteName = chipSpriteName;
                        NGUITools.SetActive(recordPanel.itemScrollChipTip.gameObject, isScrollChip);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The props check runs before the busy check, so a player without enough props gets the
    /// confirm dialog even while a shot is running.
    /// </summary>
    public void OnMarkFrameClicked()
    {
        if (_rewardData == null) return;

        if (!MarksmanPayload.Instance.IsPropsEnough)
        {
            MarksmanPayload.Instance.ShowPropsNotEnoughConfirm();
            return;
        }

        if (_isShotting) return;
        _isShotting = true;
        // If the request fails the callback only clears the busy flag so the slot can be clicked
        // again.
        MarksmanPayload.Instance.OpenMarksmanByIndex(_rewardData.RewardStayIndex, (ret, data) => {
            if (ret)
            {
                // The predicate reads the old _rewardData's index, because the field is only
                // replaced after Find returns.
                _rewardData = MarksmanPayload.Instance.TempMarksmanData.RewardDataList.Find(x => x.RewardStayIndex == _rewardData.RewardStayIndex);   // update region info            
                ShowShotEffect();
            }
            else
            {
                _isShotting = false;
            }
        });
    }

    /// <summary>
    /// Starts the arrow sprite and its optional "Fx_Arrow" animation at once. After 1 second it
    /// swaps the arrow for the hit effect and the frame for the reward. Only then does it clear the
    /// busy flag and notify the listener.
    /// </summary>
    private void ShowShotEffect()
    {
        AudioManager.Instance.StopAndPlaySound("sfx_city_lucky_archer_shot");
        NGUITools.SetActive(playPanel.arrowSprite.gameObject, true);
        var animator = playPanel.arrowSprite.transform.GetComponent<Animator>();
        if (animator != null)
        {
            animator.Play("Fx_Arrow");
        }

        Utils.ExecuteInSecs(1.0f, () => {
            AudioManager.Instance.StopAndPlaySound("sfx_city_daily_activity_reward");
            NGUITools.SetActive(playPanel.shotSpecialEffect, true);
            NGUITools.SetActive(playPanel.arrowSprite.gameObject, false);

            NGUITools.SetActive(playPanel.rewardFrameRootNode, false);
            NGUITools.SetActive(playPanel.rewardRootNode, true);
            _isShotting = false;
            if (onMarkFrameClicked != null)
            {
                onMarkFrameClicked(_rewardData.RewardStayIndex);
            }
        });
    }
}
