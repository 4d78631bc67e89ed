/*
 * Holds the lazily created lottery state that the dialogs and card renderers share, and keeps it
 * in sync with the server. Initialize fetches the data and subscribes one handler to the open and
 * close pushes. Dispose drops the data and unsubscribes, so the two calls must be paired. Every
 * reply and push goes through Decode, and the next card's cost is derived from how many cards are
 * already open.
 */
using System;
using System.Collections;
using UI;

public class LotteryDiyPayload
{
    private static LotteryDiyPayload _instance = null;

    public static LotteryDiyPayload Instance {
        get {
            if (_instance == null)
                _instance = new LotteryDiyPayload();
            return _instance;
        }
    }

    #region Public Functions

    /// <summary>
    /// 活动数据
    /// </summary>
    private LotteryDiyBaseData _lotteryData = null;
    /// <summary>
    /// Never returns null, because it creates empty data on first access. Code that must know
    /// whether data has arrived reads _lotteryData instead.
    /// </summary>
    public LotteryDiyBaseData LotteryData {
        get {
            if (_lotteryData == null) {
                _lotteryData = new LotteryDiyBaseData();
            }
            return _lotteryData;
        }
    }

    /// <summary>
    /// False until data has been decoded. After that it is true only from StartTime up to, but not
    /// including, EndTime.
    /// </summary>
    public bool CanLotteryShow() {
        if(_lotteryData != null)
        {
            return NetServerTime.inst.ServerTimestamp >= _lotteryData.StartTime && NetServerTime.inst.ServerTimestamp < _lotteryData.EndTime;
        }
        return false;
    }
    /// <summary>
    /// 当前步数消费物的数量
    /// </summary>
    public int NeedPropsCount2Play
    {
        get{
            return GetPropsCountByStep(GetNextStepNumber());
        }
    }
    /// <summary>
    /// 获取当前开启步骤
    /// </summary>
    public int GetNextStepNumber(){
        // Steps start at 1 and grow by one per opened card; with two opened cards the next step is
        // 3.
        int nextStepNum = 1;
        //统计已开启翻牌数量
        if (LotteryData.LotteryPrevItemDict != null) {
            foreach (var item in LotteryData.LotteryPrevItemDict.Values) {
                if(item.isOpen)
                {
                    nextStepNum++;
                }
            }
        }
        return nextStepNum;
    }

    /// <summary>
    /// 获取对应消费物道具数量
    /// </summary>
    /// <param name="step"></param>
    /// <returns></returns>
    public int GetPropsCountByStep(int step)
    {
        // A step with no configured cost returns 0, which the card shows as free.
        if (LotteryData !=null && LotteryData.LotterySpendNumber !=null && LotteryData.LotterySpendNumber.ContainsKey(step)) {
            return LotteryData.LotterySpendNumber[step];
        }
        return 0;
    }

    /// <summary>
    /// Opens the pick dialog when the previous round is finished, otherwise the play dialog;
    /// nothing opens if the request fails.
    /// </summary>
    public void ShowFirstLotteryScene() {
        this.RequestServerData((bool ret, object data) => {
            if (ret) {
                if (LotteryData.IsPrevLotteryFinished) {
                    //播放动作动画
                    UIManager.inst.OpenDlg("LotteryDiy/LotteryDiyPickDlg",(UI.Dialog.DialogParameter) null, true, true, true);
                } else {
                    //显示抽奖
				    UIManager.inst.OpenDlg("LotteryDiy/LotteryDiyPlayDlg",(UI.Dialog.DialogParameter) null, true, true, true);
                }
            }
            
        });
    }

    /// <summary>
    /// With a callback, data that exists but has no rewards yet uses casino:getOptionalList, and
    /// any other state uses casino:getDiyInfo. The callback runs on failure too. Without a
    /// callback, a loader request only decodes the reply.
    /// </summary>
    public void RequestServerData(Action<bool, object> callback=null) {
        if (callback != null) {
            string action=string.Empty;
            //针对配置变化不需要重复拉取配置
            if (_lotteryData != null && _lotteryData.LotteryRewards.Count <= 0) {
                action = "casino:getOptionalList";
            } else {
                action = "casino:getDiyInfo";
            }
            MessageHub.inst.GetPortByAction(action).SendRequest(null, (bool ret, object data) => {
                if (ret) {
                    this.Decode(data as Hashtable);
                }
                if (callback != null) {
                    callback(ret, data);
                }
            }, true);
        } else {
            MessageHub.inst.GetPortByAction("casino:getDiyInfo").SendLoader(null, (bool ret, object data) => {
                if (ret) {
                    this.Decode(data as Hashtable);
                }
            }, false, false);
        }
    }

    public void Initialize() {
        this.RequestServerData();
        MessageHub.inst.GetPortByAction("open_diy_casino").AddEvent(LotteryDiyPush);
        MessageHub.inst.GetPortByAction("close_diy_casino").AddEvent(LotteryDiyPush);
    }

    public void Dispose() {
        _lotteryData = null;
        MessageHub.inst.GetPortByAction("open_diy_casino").RemoveEvent(LotteryDiyPush);
        MessageHub.inst.GetPortByAction("close_diy_casino").RemoveEvent(LotteryDiyPush);
    }

    private void LotteryDiyPush(object data) {
        this.Decode(data as Hashtable);
    }

    /// <summary>
    /// A null payload, including one that is not a Hashtable, clears the data, so CanLotteryShow
    /// returns false.
    /// </summary>
    private void Decode(Hashtable data) {
        if (_lotteryData == null) {
            _lotteryData = new LotteryDiyBaseData();
        }
        if (data != null) {
            _lotteryData.Decode(data);
        } else {
            _lotteryData = null;
        }
    }
    #endregion

    #region Public Class
    public enum LotteryArea {
        LEFT,
        RIGHT
    }

    public class LotteryDiyItemInfo {
        public int id = 0;
        public int itemId = 0;
        public long itemCount = 0;
    }
    #endregion
}
