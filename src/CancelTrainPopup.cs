/*
 * Confirmation popup for cancelling a building's troop training, showing the unit's icon, its name
 * and the number in training. Initialize gets the unit from BarracksManager and the count from the
 * training job's data, so the building must have an active training job when it is called. The OK
 * and No handlers each run their callback if one is set, then close the popup and release the
 * icon.
 */
using UnityEngine;
using System.Collections;
public class CancelTrainPopup : PopupBase
{
    public System.Action onOK;
    public System.Action onNO;

    [SerializeField] UILabel m_TitleLabel;
    [SerializeField] UILabel m_ContentLabel;
    [SerializeField] UILabel m_Content2Label;

    [SerializeField] UILabel m_OkayLabel;
    [SerializeField] UIButton m_OkayButton;

    [SerializeField] UILabel m_NoayLabel;
    [SerializeField] UIButton m_NoayButton;

    [SerializeField] UIButton m_CloseButton;

    [SerializeField] UITexture m_IconTexture;

    public void Initialize(string titleKey, string contentKey, string content2Key, string okKey, string noKey, System.Action okCallback, System.Action noCallBack, long buildingID)
    {
        m_TitleLabel.text = I2.Loc.ScriptLocalization.Get(titleKey, true);

        CityManager.BuildingItem building = CityManager.inst.GetBuildingFromID(buildingID);
        Unit_StatisticsInfo unitStatisticsInfo = BarracksManager.Instance.GetCurrentTrainningUnit(buildingID);
        JobHandle job = JobManager.Instance.GetJob(building.mTrainingJobID);
        // troop_count in the job's data Hashtable holds the trained amount as text and is parsed
        // to int.
        var data = job.Data as Hashtable;
        int trainTroopNum = int.Parse(data["troop_count"].ToString());

        System.Collections.Generic.Dictionary<string, string> para = new System.Collections.Generic.Dictionary<string, string>();
        // The name value is followed by a closing NGUI color tag [-], and the count value starts
        // with an opening color tag.
        para.Add("troops_name", I2.Loc.ScriptLocalization.Get(unitStatisticsInfo.Troop_Name_LOC_ID, true) + "[-]");
        para.Add("NO.", string.Format("[{0}]", "ffaa00") + trainTroopNum);
        m_ContentLabel.text = I2.Loc.ScriptLocalization.GetWithPara(contentKey, para, true);


        m_Content2Label.text = I2.Loc.ScriptLocalization.Get(content2Key, true);

        m_OkayLabel.text = I2.Loc.ScriptLocalization.Get(okKey, true);

        m_NoayLabel.text = I2.Loc.ScriptLocalization.Get(noKey, true);

        BuilderFactory.Instance.HandyBuild(m_IconTexture, unitStatisticsInfo.Troop_ICON, null, true, false, string.Empty);

        onOK = okCallback;

        onNO = noCallBack;
    }



    public void OnOK()
    {
        if (onOK != null)
        {
            onOK();
        }
        OnClose();
    }


    public void OnNo()
    {
        if (onNO != null)
        {
            onNO();
        }
        OnClose();
    }

    public void OnClose()
    {
        // Whichever button led here, the icon built in Initialize is released after closing.
        Close();
        BuilderFactory.Instance.Release(m_IconTexture);
    }
}
