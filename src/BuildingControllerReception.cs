/*
 * Shows a big timer chest bubble above the reception building and opens the sign-in popup when the
 * building is selected. InitBuilding listens for pushed chest messages and also requests the
 * current chest; both paths reach OpenCollectionUI, which stores the chest's end time and config,
 * opens the bubble and starts a per-second check. The bubble closes when that check finds the time
 * has run out, or when the collect popup reports that the chest was opened. Dispose removes the
 * subscriptions made by InitBuilding and OpenCollectionUI and destroys the bubble.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;

public class BuildingControllerReception : BuildingControllerNew
{
    public Transform bigtimerchestroot = null;

    /// <summary>
    /// Set in OnDestroy, so a request reply that arrives after the object is destroyed is dropped.
    /// </summary>
    private bool _dispose = false;
    private CollectionUI cui = null;
    private BigTimerChestInfo cbtc = null;
    private int remiantime = 0;
    private int endtime = 0;

    public override void InitBuilding()
    {
        base.InitBuilding();
        onBuildingSelected += OnBuildingSelected;

        //login or reconnect
        MessageHub.inst.GetPortByAction("big_timer_chest").AddEvent(OnBigTimerChestArrive);

        HubPort port = MessageHub.inst.GetPortByAction("gift:getBigTimeChest");
        port.SendLoader(null, (bool success, object obj) =>
        {
            if (_dispose)
                return;
            // A reply that carries a "ret" key is not treated as chest data, and no bubble opens.
            if (success && obj != null && !(obj as Hashtable).Contains("ret"))
            {
                OpenCollectionUI(obj as Hashtable);
            }
        }, true, false);
    }

    public override void Dispose()
    {
        base.Dispose();
        onBuildingSelected -= OnBuildingSelected;
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
        MessageHub.inst.GetPortByAction("big_timer_chest").RemoveEvent(OnBigTimerChestArrive);

        if (null != cui)
        {
            GameObject.Destroy(cui.gameObject);
            cui = null;
        }
    }

    void OnDestroy()
    {
        _dispose = true;
    }

    void OnBigTimerChestArrive(object obj)
    {
        Hashtable msgData = obj as Hashtable;
        if (msgData != null)
        {
            OpenCollectionUI(msgData);
        }
    }

    void OpenCollectionUI(Hashtable ht)
    {
        GameObject attachment = AssetManager.Instance.HandyLoad("Prefab/City/TimeRemainAttachment") as GameObject;
        TimeRemainAttachment.TRAData attachData = new TimeRemainAttachment.TRAData();
        // Example: expiration "3600" at server time 1000 gives an end time of 4600.
        attachData.remainTime = int.Parse(ht["expiration"].ToString());
        this.remiantime = attachData.remainTime;
        attachData.endTime = NetServerTime.inst.ServerTimestamp + attachData.remainTime;
        this.endtime = attachData.endTime;

        this.cbtc = ConfigManager.inst.DB_BigTimerChest.GetData(ht["drop_id"].ToString());

        // closeAfterClick is false, so the bubble stays while the popup is open; it closes only
        // through CloseCollectionUI.
        CityCircleBtnPara pCCBpara = new CityCircleBtnPara(AtlasType.Gui_2, "big_timer_icon", "id_gold_speedup", new EventDelegate(OpenCollectionPopup), true, null, attachment, attachData);
        pCCBpara.closeAfterClick = false;

        // The field is replaced only when a bubble was actually opened.
        CollectionUI cui = CollectionUIManager.Instance.OpenCollectionUI(this.bigtimerchestroot, pCCBpara, CollectionUI.CollectionType.TrainSoldier);
        if (null != cui)
        {
            this.cui = cui;
            this.cui.SetSmallCollider();
        }

        AddEventHandler();
    }

    void OpenCollectionPopup()
    {
        if (this.cbtc == null)
            return;

        int itemid = this.cbtc.reward_id;
        int itemcount = this.cbtc.reward_value;

        // The time left is recomputed from the stored end time: with end time 4600 at server time
        // 4000, the popup gets 600.
        UI.Popup popup = UI.UIManager.inst.OpenPopup("BigTimerChestCollectPopup", new BigTimerChestCollectPopup.Parameter()
        {
            itemId = itemid,
            itemCount = itemcount,
            time = endtime - NetServerTime.inst.ServerTimestamp,
            endTime = endtime
        });
        BigTimerChestCollectPopup colpopup = popup as BigTimerChestCollectPopup;
        if (null != colpopup)
        {
            // The popup calls back when the chest is opened, which closes the bubble and stops the
            // per-second check.
            colpopup.onChestOpen = CloseCollectionUI;
        }
    }

    void CloseCollectionUI()
    {
        if (null != cui)
        {
            cui.Close();
        }

        RemoveEventHandler();
    }

    void AddEventHandler()
    {
        Oscillator.Instance.secondEvent += OnSecond;
    }

    void OnSecond(int time)
    {
        // Zero or less closes the bubble; for example, end time 4600 at server time 4600 leaves 0.
        this.remiantime = endtime - NetServerTime.inst.ServerTimestamp;
        if (this.remiantime <= 0)
            CloseCollectionUI();
    }

    void RemoveEventHandler()
    {
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }

    public override void AddActionButton(ref List<CityCircleBtnPara> ftl)
    {
        base.AddActionButton(ref ftl);
        // The sign button is appended after the base class's buttons.
        ftl.Add(this.CCBPair["sign"]);
    }

    private void OnBuildingSelected()
    {
        //点击signin时候BI的统计
        if (!Application.isEditor)
        {
            // Outside the editor only, this sends {"d_c1":{"key":"Reception","value":"click"}} as
            // a "clickbuilding" event.
            BIClick click = new BIClick();
            click.key = "Reception";
            click.value = "click";
            BIFormat q = new BIFormat();
            q.d_c1 = click;

            string s_Json = JsonWriter.Serialize(q);
            Funplus.FunplusBi.Instance.TraceEvent("clickbuilding", s_Json);
        }

        AudioManager.Instance.StopAndPlaySound("sfx_city_click_signin_rewards");
        UI.UIManager.inst.OpenPopup("Sign/SignPopup", null);
    }
}
