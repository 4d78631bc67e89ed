/*
 * Shows an activity's advert icon with an optional countdown that refreshes once per second.
 * SetData feeds the icon and subscribes to the Oscillator tick, unless it receives the same data
 * object again; in that case it only refreshes the time. RefreshTime picks the text by activity
 * type and drops the subscription once the time has run out. Clear disposes the icon and
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActivityADItem : MonoBehaviour {
    public UILabel timeLabel;
    public Icon icon;
    private string pre;
    private ActivityBaseUIData _basedata;
    public GameObject timeContent;

    public void SetData(ActivityBaseUIData basedata) {
        // The same data object skips the icon reload and resubscription, so repeated calls do not
        // stack tick handlers.
        if(basedata==_basedata){
            _basedata = basedata;
            RefreshTime();
            return;
        }
        _basedata = basedata;
        icon.FeedData(_basedata.GetADIconData());
        RemoveEventHandler();
        AddEventHandler();
        RefreshTime();
    }

    private int GetRemainTime() {
        return _basedata.GetRemainTime();
    }

    private void RefreshTime() {
        if (!_basedata.ShowADTime) {
            NGUITools.SetActive(timeContent, false);
            timeLabel.text = string.Empty;
            return;
        }
        NGUITools.SetActive(timeContent, true);

        int remain = GetRemainTime();
        if (_basedata.Type == ActivityBaseUIData.ActivityType.AllianceBoss) {
            timeLabel.text = ActivityManager.Intance.GetPortalTimeStr();
        }else if (remain > 0) {
            if (_basedata is RoundActivityUIData) {
                RoundActivityUIData roundActivityUIData = _basedata as RoundActivityUIData;
                remain = roundActivityUIData.GetTotalRemainTime();
            }
            var args = new Dictionary<string, string>();
            args.Add("1", Utils.FormatTime(remain, true, true));
            timeLabel.text = I2.Loc.ScriptLocalization.GetWithPara(_basedata.TimePre, args, true);
        }
        else {
            // An expired activity stops ticking, and the last text stays on the label.
            RemoveEventHandler();
        }
    }

    public void OnClickHandler() {
        _basedata.DisplayActivityDetail();
    }

    private void AddEventHandler() {
        Oscillator.Instance.secondEvent += Process;
    }


    private void Process(int time) {
        RefreshTime();
    }

    private void RemoveEventHandler() {
        if (Oscillator.IsAvailable) {
            Oscillator.Instance.secondEvent -= Process;
        }
    }


    public void Clear() {
        icon.Dispose();
        RemoveEventHandler();
    }
}
