/*
 * Shows one row of battle history and opens that battle's full war report. SetData stores the
 * entry and fills both the win label and the loss label, but only the one matching the result is
 * shown. Pressing detail fetches the full log by its id and opens the report popup with that log's
 * "detail" table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MerlinTrialsHistorySlot : MonoBehaviour {
    [SerializeField]
    private UILabel _labelWin;

    [SerializeField]
    private UILabel _labelLost;

    /// <summary>
    /// Null until SetData is called. Both UpdateUI and OnDetailPress do nothing while it is null.
    /// </summary>
    private MerlinTrialsPayload.HistoryData _historyData;

    public void SetData(MerlinTrialsPayload.HistoryData historyData)
    {
        _historyData = historyData;
        UpdateUI();
    }

    public void OnDetailPress()
    {
        if (_historyData == null)
        {
            return;
        }

        // The report opens only when the reply succeeds and carries a "detail" table. The popup is
        // told the win or loss result from the stored entry.
        MerlinTrialsPayload.Instance.GetWarLog(_historyData.logId, (ret, data) => 
        {
            if (ret)
            {
                Hashtable hashData = data as Hashtable;
                if (hashData != null && hashData.ContainsKey("detail"))
                {
                    UIManager.inst.OpenPopup("MerlinTrials/MerlinTrialsWarReportPopup", new MerlinTrialsWarReportPopup.Parameter() { winWar = this._historyData.WinOrLost, mailData = hashData["detail"] as Hashtable });
                }
            }

        });
    }

    private void UpdateUI()
    {
        if(_historyData == null)
        {
            return;
        }

        // Exactly one of the two labels is active at a time, chosen by WinOrLost.
        NGUITools.SetActive(_labelWin.gameObject, _historyData.WinOrLost);
        NGUITools.SetActive(_labelLost.gameObject, !_historyData.WinOrLost);

        MerlinTrialsMainInfo mainInfo = ConfigManager.inst.DB_MerlinTrialsMain.Get(_historyData.mainId);
        // Without a main config neither label's text is set, so the row keeps whatever text it had
        // before.
        if(mainInfo != null)
        {
            // Keys "0", "1" and "2" fill the localized text's placeholders with the group name,
            // the layer level and the trial index. A missing group or layer config simply leaves
            // its key out.
            Dictionary<string, string> pDict = new Dictionary<string, string>();
            MerlinTrialsGroupInfo groupInfo = ConfigManager.inst.DB_MerlinTrialsGroup.Get(mainInfo.trialId);
            if (groupInfo != null)
            {
                pDict.Add("0", groupInfo.LocName);
            }
            MerlinTrialsLayerInfo layerInfo = ConfigManager.inst.DB_MerlinTrialsLayer.Get(mainInfo.layerId);
            if (layerInfo != null)
            {
                pDict.Add("1", layerInfo.level.ToString());
            }
            pDict.Add("2", mainInfo.TrialIndex.ToString());

            // Both labels get text even though only one is visible. Each text is prefixed with the
            // log time.
            string time = Utils.FormatTimeMMDDHHMMSS(_historyData.time, "-");
            _labelWin.text = string.Format("{0} {1}", time, I2.Loc.ScriptLocalization.GetWithPara("trial_log_success_description", pDict));
            _labelLost.text = string.Format("{0} {1}", time, I2.Loc.ScriptLocalization.GetWithPara("trial_log_fail_description", pDict));
        }
    }
}
