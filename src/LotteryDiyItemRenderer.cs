/*
 * Renders one lottery reward slot with its icon and count, and turns touches on it into callbacks.
 * SetData stores the reward and area, redraws the slot and rewires the press and release triggers.
 * The press and release coroutines share _clickTimer, so the release handler can measure how long
 * the item was held. A separate click path tells a single click from a double click with a 0.3
 * second timeout coroutine; a double click shows the item tip at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class LotteryDiyItemRenderer : MonoBehaviour {
    /// <summary>
    /// Hold length in seconds at or above which a release fires no single-press callback.
    /// </summary>
    private const float TIPS_DISPLAY_TRIGGER_TIME = 0.8f;

    #region Inspector
    public UIEventTrigger eventTrigger;
    public UITexture itemTexture;
    public UILabel itemCount;
	public GameObject itemChecked;

    /// <summary>
    /// 碎片标识切换
    /// mark   mark_fragment   mark_question
    /// </summary>
    public UISprite itemScrollChipTip;

    /// <summary>
    /// 物品单次点击事件
    /// </summary>
    public Action<LotteryDiyBaseData.RewardData> onItemSinglePressed;
    /// <summary>
    /// 物品信息显示
    /// </summary>
    public Action<LotteryDiyBaseData.RewardData, LotteryDiyPayload.LotteryArea, Vector3> onItemTipsDisplay;
    #endregion

    #region Variable
    /// <summary>
    /// Handle of the pending single-click timeout; non-null means a first click is waiting for a
    /// possible second one.
    /// </summary>
    private Coroutine _doubleClickRoutine;
    private float _clickTimer = 0f;
    private LotteryDiyPayload.LotteryArea _lotteryArea = LotteryDiyPayload.LotteryArea.LEFT;
    private LotteryDiyBaseData.RewardData _rewardData = null;
    #endregion
    public LotteryDiyPayload.LotteryArea CurrentLotteryArea{
        get{
            return _lotteryArea;
        }
    }

    public LotteryDiyBaseData.RewardData RewardData {
        get {
            return _rewardData;
        }
    }

    /// <summary>
    /// index and isHistoryMode are not used here. Clearing each trigger list before adding keeps
    /// repeated SetData calls from stacking handlers. The coroutines are started by name, so
    /// renaming OnItemPressHandler or OnItemReleaseHandler without changing these strings breaks
    /// them at runtime.
    /// </summary>
    public virtual void SetData(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, int index = -1, bool isHistoryMode = false) {
        _rewardData = rewardData;
        _lotteryArea = lotteryArea;
        UpdateUI();
        if (eventTrigger != null) {
            eventTrigger.onPress.Clear();
            eventTrigger.onPress.Add(new EventDelegate(() => {
                StartCoroutine("OnItemPressHandler");
            }));
            eventTrigger.onRelease.Clear();
            eventTrigger.onRelease.Add(new EventDelegate(() => {
                StartCoroutine("OnItemReleaseHandler");
            }));
        }
    }

    public void UpdateLotteryItemStatus(bool show){
        if (itemChecked != null) {
			NGUITools.SetActive(itemChecked, show);
		}
    }

    /// <summary>
    /// Restarts the 0.3 second window; a second click inside it goes to OnItemDoubleClicked, which
    /// cancels the timeout so the single-click callback never fires.
    /// </summary>
    public void OnItemSingleClicked() {
        if(_doubleClickRoutine != null) {
            StopCoroutine(_doubleClickRoutine);
            _doubleClickRoutine = null;
        }
        _doubleClickRoutine = StartCoroutine(SingleClickTimeout());
    }

    public void OnItemDoubleClicked() {
        if(_doubleClickRoutine != null) {
            StopCoroutine(_doubleClickRoutine);
            _doubleClickRoutine = null;
        }
        if (_rewardData == null) return;
        // This overwrites the press timestamp that the press and release coroutines share.
        _clickTimer = Time.time;
        Utils.ShowItemTip(_rewardData.itemId, transform);
    }
    #region Private Functions
    IEnumerator SingleClickTimeout() {
        yield return new WaitForSeconds(0.3f);
        if(_doubleClickRoutine != null) {
            StopCoroutine(_doubleClickRoutine);
            _doubleClickRoutine = null;
        }
        if(onItemSinglePressed!=null&&_rewardData!=null)
        {
            onItemSinglePressed(_rewardData);
        }
    }

    /// <summary>
    /// Waits one frame before recording the press time, then requests a delayed tip that a release
    /// cancels through StopShowItemTip.
    /// </summary>
    IEnumerator OnItemPressHandler() {
        yield return null;
        _clickTimer = Time.time;
        if (_rewardData != null) {
            Utils.DelayShowTip(_rewardData.itemId, transform);
        }
    }

    /// <summary>
    /// The 0.1 second wait counts toward the hold. Example: press recorded at 5.0 and release
    /// resumes at 5.4, so a hold of 0.4 falls between 0.15 and 0.8 and fires onItemSinglePressed;
    /// holds of 0.1 or 0.9 fire nothing.
    /// </summary>
    IEnumerator OnItemReleaseHandler() {
        yield return new WaitForSeconds(0.1f);
        _clickTimer = Time.time - _clickTimer;
        Utils.StopShowItemTip();
        if (_rewardData != null) {
            if (_clickTimer >= TIPS_DISPLAY_TRIGGER_TIME) {
            }
            else if(_clickTimer>=0.15f&&onItemSinglePressed!=null&&_rewardData!=null)
            {
                onItemSinglePressed(_rewardData);
            }
            _clickTimer = 0;
        }
    }

    /// <summary>
    /// Null data hides the icon and the count's parent container.
    /// </summary>
    void UpdateUI() {
        if(_rewardData==null)
        {
            itemTexture.mainTexture = null;
            NGUITools.SetActive(itemTexture.gameObject, false);
            NGUITools.SetActive(itemCount.transform.parent.gameObject, false);
            return;
        }

        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_rewardData.itemId);
        if(info!=null)
        {
            // The icon is rebuilt only when none is loaded or the loaded texture's name differs
            // from the configured image, so refreshing the same item does not reload it.
            if (itemTexture.mainTexture == null || info.Image != itemTexture.mainTexture.name)
            {
                NGUITools.SetActive(itemTexture.gameObject, true);
                BuilderFactory.Instance.HandyBuild(itemTexture, info.ImagePath, null, true);
            }
        }

        itemCount.text = _rewardData.number.ToString();
        NGUITools.SetActive(itemCount.transform.parent.gameObject, true);
    }

    /// <summary>
    /// Shows the fragment corner sprite when a hero or dragon-knight scroll chip combines into
    /// exactly one target, and the question sprite otherwise. For other item types the marker is
    /// hidden.
    /// </summary>
    private void CheckScrollChip() {
        if (_rewardData == null) return;
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(_rewardData.itemId);
        if (info != null) {
            ConfigEquipmentScrollCombine combine = null;
            ConfigEquipmentScrollChipInfo chipInfo = null;
            bool isOnlyChip = false;
            bool isShowTip = false;
            if (info.Type == ItemBag.ItemType.equipment_scroll_chip) {
                combine = ConfigManager.inst.GetEquipmentScrollChipCombine(BagType.Hero);
                chipInfo = ConfigManager.inst.GetEquipmentScrollChip(BagType.Hero).GetDataByItemID(_rewardData.itemId);
                isShowTip = true;
            } else if (info.Type == ItemBag.ItemType.dk_equipment_scroll_chip) {
                combine = ConfigManager.inst.GetEquipmentScrollChipCombine(BagType.DragonKnight);
                chipInfo = ConfigManager.inst.GetEquipmentScrollChip(BagType.DragonKnight).GetDataByItemID(_rewardData.itemId);
                isShowTip = true;
            }

            if (chipInfo != null && combine != null && combine.GetCombineTarget(chipInfo.internalId) != null) {
                isOnlyChip = combine.GetCombineTarget(chipInfo.internalId).Count == 1;
            }

            if (isOnlyChip) {
                itemScrollChipTip.spriteName = "icon_corner_mark_fragment";
            } else {
                itemScrollChipTip.spriteName = "icon_corner_mark_question";
            }
            NGUITools.SetActive(itemScrollChipTip.gameObject, isShowTip);
        }
    }
    #endregion
}
