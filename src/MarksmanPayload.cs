/*
 * Holds the client-side state of a reward game in one lazily created shared instance and routes
 * its server calls. Each request sends the player uid to a casino port. A successful reply is
 * decoded into the cached MarksmanData, which raises onMarksmanDataUpdated before the caller's
 * callback runs. Derived properties combine game config with that cached data to give the refresh
 * price, whether a refresh is free, the current shot step and its prop cost. Initialize subscribes
 * the payment push that marks the game openable, and Dispose drops the cache and removes that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class MarksmanPayload
{
    /// <summary>
    /// Created on the first read of Instance and kept for the rest of the run.
    /// </summary>
    private static MarksmanPayload _instance;
    /// <summary>
    /// Null until the first read of TempMarksmanData or the first Decode. Dispose resets it to
    /// null, and the next read then creates an empty MarksmanData.
    /// </summary>
    private MarksmanData _tempMarksmanData;

    public static MarksmanPayload Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MarksmanPayload();
            }
            return _instance;
        }
    }

    public MarksmanData TempMarksmanData
    {
        get
        {
            if (_tempMarksmanData == null)
            {
                _tempMarksmanData = new MarksmanData();
            }
            return _tempMarksmanData;
        }
    }

    /// <summary>
    /// Free when the configured price is zero or missing, or when the configured free-refresh count
    /// exceeds the refreshes already used. Example: with a free count of 1, RewardRefreshTimes 0
    /// gives free and 1 gives paid.
    /// </summary>
    public bool IsRefreshFree
    {
        get
        {
            if (RefreshNeedGold <= 0) return true;

            var data = ConfigManager.inst.DB_GameConfig.GetData("lucky_archer_free_refresh");
            if (data != null && data.ValueInt > TempMarksmanData.RewardRefreshTimes)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A missing config entry yields 0, which IsRefreshFree treats as a free refresh.
    /// </summary>
    public int RefreshNeedGold
    {
        get
        {
            var data = ConfigManager.inst.DB_GameConfig.GetData("lucky_archer_refresh_gold");
            if (data != null) return data.ValueInt;
            return 0;
        }
    }

    /// <summary>
    /// Counts the rewards already opened (RewardOpenedStep above zero) and adds one. With two
    /// opened rewards the next shot is step 3. FindAll returns an empty list when nothing matches,
    /// giving step 1.
    /// </summary>
    public int CurrentShotStep
    {
        get
        {
            var shootingList = TempMarksmanData.RewardDataList.FindAll(x => x.RewardOpenedStep > 0);
            if (shootingList != null)
            {
                return shootingList.Count + 1;
            }
            return 1;
        }
    }

    /// <summary>
    /// Looks up the cost row keyed by the step number as a string. A missing row gives a cost of 0,
    /// which makes IsPropsEnough true.
    /// </summary>
    public int NeedPropsCount2Shot
    {
        get
        {
            LuckyArcherStepCostInfo data = ConfigManager.inst.DB_LuckyArcherStepCost.Get(CurrentShotStep.ToString());
            if (data != null) return data.cost;
            return 0;
        }
    }

    public bool IsPropsEnough
    {
        get { return TempMarksmanData.PropsCount >= NeedPropsCount2Shot; }
    }

    /// <summary>
    /// No callback is passed, so state is fetched through the loader path. Dispose must remove the
    /// same handler that is added here.
    /// </summary>
    public void Initialize()
    {
        RequestServerData();
        MessageHub.inst.GetPortByAction("payment_success").AddEvent(OnPushPaymentSuccess);
    }

    public void Dispose()
    {
        _tempMarksmanData = null;
        MessageHub.inst.GetPortByAction("payment_success").RemoveEvent(OnPushPaymentSuccess);
    }

    public void ShowUnlockMarksmanScene()
    {
        CommonConfirmPopup.Parameter param = new CommonConfirmPopup.Parameter();
        param.title = Utils.XLAT("id_uppercase_confirmation");
        param.content = Utils.XLAT("tavern_lucky_archer_unlock_description");
        param.confirmButtonText = Utils.XLAT("tavern_lucky_archer_unlock_button");
        param.onOkayCallback += UnlockMarksmanCallback;
        UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", param);
    }

    public void ShowMarksmanHelp()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("0", Instance.TempMarksmanData.PropsName);
        UIManager.inst.OpenPopup("HelpPopup", new HelpPopup.Parameter { id = "help_tavern_lucky_archer", descParam = param });
    }

    public void ShowRecordScene()
    {
        UIManager.inst.OpenPopup("Marksman/MarksmanHistoryPopup", null);
    }

    public void ShowPropsNotEnoughConfirm()
    {
        UIManager.inst.OpenPopup("Marksman/GetMorePropsPopup", new GetMorePropsPopup.Parameter { itemId = TempMarksmanData.PropsId });
    }

    public void ShowMarksmanPickScene()
    {
        UIManager.inst.OpenDlg("Marksman/MarksmanPickDlg");
    }

    /// <summary>
    /// Refetches state and chooses the dialog from the fresh data: a finished round opens the pick
    /// dialog, otherwise the play dialog opens. If the request fails, no dialog opens.
    /// </summary>
    public void ShowFirstMarksmanScene()
    {
        RequestServerData((ret, data) =>
        {
            if (ret)
            {
                if (TempMarksmanData.OncePlayFinished)
                {
                    UIManager.inst.OpenDlg("Marksman/MarksmanPickDlg");
                }
                else
                {
                    UIManager.inst.OpenDlg("Marksman/MarksmanPlayDlg");
                }
            }
        });
    }

    /// <summary>
    /// The reply is decoded only on success, but the callback receives every result, so callers
    /// must check ret themselves. OpenMarksmanByIndex and RefreshMarksmanRewards follow the same
    /// shape.
    /// </summary>
    public void StartMarksman(Action<bool, object> callback)
    {
        var hash = new Hashtable();
        hash.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("casino:luckyStart").SendRequest(hash, (ret, data) =>
        {
            if (ret)
            {
                this.Decode(data as Hashtable);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    public void OpenMarksmanByIndex(int index, Action<bool, object> callback = null)
    {
        var hash = new Hashtable();
        hash.Add("uid", PlayerData.inst.uid);
        hash.Add("index", index);
        MessageHub.inst.GetPortByAction("casino:luckyOpen").SendRequest(hash, (ret, data) =>
        {
            if (ret)
            {
                this.Decode(data as Hashtable);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    public void RefreshMarksmanRewards(Action<bool, object> callback = null)
    {
        var hash = new Hashtable();
        hash.Add("uid", PlayerData.inst.uid);
        MessageHub.inst.GetPortByAction("casino:luckyRefresh").SendRequest(hash, (ret, data) =>
        {
            if (ret)
            {
                this.Decode(data as Hashtable);
            }
            if (callback != null)
            {
                callback(ret, data);
            }
        });
    }

    /// <summary>
    /// With a callback the request goes through SendRequest and then calls it back. Without one it
    /// uses SendLoader and only decodes. Both paths decode only on success.
    /// </summary>
    public void RequestServerData(Action<bool, object> callback = null)
    {
        var hash = new Hashtable();
        hash.Add("uid", PlayerData.inst.uid);

        if (callback != null)
        {
            MessageHub.inst.GetPortByAction("casino:getLuckyInfo").SendRequest(hash, (ret, data) =>
            {
                if (ret)
                {
                    this.Decode(data as Hashtable);
                }
                if (callback != null)
                {
                    callback(ret, data);
                }
            });
        }
        else
        {
            MessageHub.inst.GetPortByAction("casino:getLuckyInfo").SendLoader(hash,(ret, data) =>
            {
                if (ret)
                {
                    this.Decode(data as Hashtable);
                }
            });
        }
    }

    /// <summary>
    /// Rebuilds the texture only when its current name differs from the last path segment. A
    /// repeated call with an image that is already shown does no load.
    /// </summary>
    public void FeedMarksmanTexture(UITexture texture, string textureImagePath)
    {
        var filenames = textureImagePath.Split('/');
        if (texture == null || filenames == null) return;

        if (texture.mainTexture == null || texture.mainTexture.name != filenames[filenames.Length - 1])
        {
            BuilderFactory.Instance.HandyBuild(texture, textureImagePath, null, true);
        }
    }

    private void UnlockMarksmanCallback()
    {
        Utils.ShowIAPStore();
    }

    /// <summary>
    /// Raised after every successful decode, whichever request or dialog started it.
    /// </summary>
    public System.Action onMarksmanDataUpdated;
    public void Decode(Hashtable data)
    {
        // Recreates the cache if Dispose cleared it, so a reply that arrives after Dispose still
        // repopulates state.
        if (_tempMarksmanData == null) _tempMarksmanData = new MarksmanData();
        _tempMarksmanData.Decode(data);
        if (onMarksmanDataUpdated != null)
        {
            onMarksmanDataUpdated();
        }
    }

    /// <summary>
    /// Sets only the local open flag. No server fetch follows, so every other field stays as last
    /// decoded.
    /// </summary>
    private void OnPushPaymentSuccess(object result)
    {
        TempMarksmanData.CanMarksmanOpen = true;
    }
}
