/*
 * Turns the reward slot into a face-down card that is opened by spending a cost item. In play mode
 * an unopened card shows the cost icon, frame and required count. In history mode it shows the
 * step number and a collected marker for opened cards. A frame click checks the cost locally and
 * sends casino:open, then decodes the reply into the shared payload data. It then reloads this
 * card by its index, plays the flip animation and hit effect, and reports the reward through
 * onLotteryCardPicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

/// <summary>
/// 带动作效果的翻牌器
/// </summary>
public class LotteryDiyItemRendererEx : LotteryDiyItemRenderer {
    public UISprite itemFrame;//钥匙
    public UITexture itemPropsTexture;//消耗物图片
    public UILabel itemNeedPropsText; //消耗物品数量
    public GameObject collectedNode; //完成标识
    public UILabel stepText;

    public Animation lotteryRotationAnim;
    public GameObject lotteryHitEffect;

    public Action onLotteryCardTouched;
    public Action<int, int, int> onLotteryCardPicked;

    /// <summary>
    /// Kept apart from the base class's private copy; SetData keeps both in step.
    /// </summary>
    private LotteryDiyBaseData.RewardData _rewardData=null;//抽奖数据
    private bool _isHistoryMode = false;//记录展示模式
    /// <summary>
    /// Key of this card in LotteryPrevItemDict and the index sent with casino:open.
    /// </summary>
    private int _index = 0;

    /// <summary>
    /// While false, frame clicks send no request; it is set from outside through
    /// SpecialShowFinished.
    /// </summary>
    private bool _specialShowFinished = true;//特殊演出状态
    public bool SpecialShowFinished {
        get {
            return _specialShowFinished;
        }

        set {
            _specialShowFinished = value;
        }
    }
    /// <summary>
    /// The base call redraws the icon and count and rewires input. This class's own UpdateUI then
    /// applies the card-state visibility. Index and history mode are stored here because the base
    /// ignores them.
    /// </summary>
    public override void SetData(LotteryDiyBaseData.RewardData rewardData, LotteryDiyPayload.LotteryArea lotteryArea, int index = -1, bool isHistoryMode = false) {
        base.SetData(rewardData, lotteryArea);
        _rewardData = rewardData;
        _index = index;
        _isHistoryMode = isHistoryMode;
        UpdateUI();
    }

    /// <summary>
    /// onLotteryCardTouched fires on every click, even when the cost check or a pending show stops
    /// the request. The cost check runs first, so a player short of items always gets the store
    /// prompt.
    /// </summary>
    public void OnItemFrameClicked() {
        Hashtable postData = new Hashtable();
        postData.Add("uid", PlayerData.inst.uid);
        postData.Add("index", _index);
        if (onLotteryCardTouched != null) {
            onLotteryCardTouched();
        }
        //特殊道具检测
        if(!CheckSpecialProps())
        {
            return;
        }
        if(SpecialShowFinished == false)
        {
            return;
        }

        RequestManager.inst.SendRequest("casino:open", postData, (bool ret, object data) => {
            if (ret) {
                Hashtable resultData = data as Hashtable;
                // The reply is decoded into the shared data before RefreshUI, so the lookup by
                // _index finds the newly opened reward.
                LotteryDiyPayload.Instance.LotteryData.Decode(resultData);
                if(resultData != null)
                {
                    int itemid = 0, itemNum = 0, spendItemNum = 0;
                    DB.DatabaseTools.UpdateData(resultData, "reward_item_id", ref itemid); //奖励物品ID
                    DB.DatabaseTools.UpdateData(resultData, "reward_number", ref itemNum); //奖励数量
                    DB.DatabaseTools.UpdateData(resultData, "spend_item_number", ref spendItemNum); //剩余消费物品数量
                    RefreshUI();

                    if(onLotteryCardPicked!=null)
                    {
                        onLotteryCardPicked(itemid, itemNum, spendItemNum);
                    }
                }
            }
        },true);
    }

    /// <summary>
    /// A negative argument means the cost of the next step is used. Example: a cost of 3 with 2
    /// items held shows 3 in red, and a cost of 0 shows the localized free text.
    /// </summary>
    public void UpdatePropsTips(int propsCount=-1)
    {
        if (propsCount < 0) propsCount = LotteryDiyPayload.Instance.NeedPropsCount2Play;
        if (propsCount <= 0) {
            itemNeedPropsText.text = Utils.XLAT("id_uppercase_free");
        } else {
            itemNeedPropsText.text = propsCount.ToString();
        }
        if (propsCount > LotteryDiyPayload.Instance.LotteryData.SpendItemCount) {
            itemNeedPropsText.color = Color.red;
        } else {
            itemNeedPropsText.color = Color.white;
        }
    }
    #region Private Functions

    //特殊道具检测，如果不满足就给出界面 return false
    private bool CheckSpecialProps()
    {
        // The next step's cost is compared with the items held. When the player is short, a prompt
        // appears whose OK button opens the store, and the method returns false.
        var needPropCount = LotteryDiyPayload.Instance.NeedPropsCount2Play;
        if (needPropCount > LotteryDiyPayload.Instance.LotteryData.SpendItemCount)
        {
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("0", LotteryDiyPayload.Instance.LotteryData.SpendItemName);
            string title = ScriptLocalization.GetWithPara("event_lucky_draw_items_not_enough_title", paramsDic);
            // The title is formatted before parameters 1 and 2 are added, so it receives only the
            // item name.
            paramsDic.Add("1", LotteryDiyPayload.Instance.LotteryData.GetItemGold.ToString());
            paramsDic.Add("2", LotteryDiyPayload.Instance.LotteryData.GetItemGoldNumber.ToString());
            string content = ScriptLocalization.GetWithPara("event_lucky_draw_items_not_enough_description", paramsDic);
            string yes_str = ScriptLocalization.Get("event_lucky_draw_get_more_button", true);//前往商店
            UIManager.inst.ShowConfirmationBox(title, content, yes_str, null, ChooseConfirmationBox.ButtonState.OK_CENTER, () => {
                Utils.ShowIAPStore(null);
            }, null, null);
            return false;
        }
        return true;
    }

    /// <summary>
    /// SetData passes through the base SetData, which clears the trigger handlers before re-adding
    /// them. The animation and particles play even when the dictionary has no entry for this index.
    /// </summary>
    void RefreshUI() {
        //更新数据
        var itemDict = LotteryDiyPayload.Instance.LotteryData.LotteryPrevItemDict;
        if (itemDict != null && itemDict.ContainsKey(_index)) {
            _rewardData = itemDict[_index];
            SetData(_rewardData, this.CurrentLotteryArea, _index, _isHistoryMode);
        }
        if (lotteryRotationAnim != null) lotteryRotationAnim.Play();
        if (lotteryHitEffect != null)  CasinoFunHelper.Instance.PlayParticles(lotteryHitEffect);
    }

    /// <summary>
    /// The count is shown once a card is opened and always in history mode. Unopened play-mode
    /// cards show the cost instead.
    /// </summary>
    void UpdateUI() {
        if (_rewardData == null) return;
        if (_isHistoryMode) {
            Dictionary<string, string> paramsDic = new Dictionary<string, string>();
            paramsDic.Add("0", _rewardData.step.ToString());
            stepText.text = ScriptLocalization.GetWithPara("tavern_rewards_step_num", paramsDic);

            NGUITools.SetActive(stepText.transform.parent.gameObject, _rewardData.isOpen);
            NGUITools.SetActive(collectedNode, _rewardData.isOpen);
        }
        else
        {
            UpdatePropsTips(); 
            UpdatePropsUI();
            NGUITools.SetActive(itemPropsTexture.gameObject, (!_rewardData.isOpen));
            NGUITools.SetActive(itemFrame.gameObject, (!_rewardData.isOpen));
            NGUITools.SetActive(itemNeedPropsText.gameObject, (!_rewardData.isOpen));
        }
        NGUITools.SetActive(itemCount.gameObject, (_rewardData.isOpen || _isHistoryMode));
    }

    /// <summary>
    /// Nothing is built when the cost item is missing from the item table.
    /// </summary>
    void UpdatePropsUI() {
        ItemStaticInfo info = ConfigManager.inst.DB_Items.GetItem(LotteryDiyPayload.Instance.LotteryData.SpendItem);
        if (info != null && itemPropsTexture != null) {
            BuilderFactory.Instance.HandyBuild(itemPropsTexture, info.ImagePath, null, true);
        }
    }
    #endregion
}
