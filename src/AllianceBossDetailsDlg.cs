/*
 * Shows the alliance boss portal state with one right-hand button whose action changes. SetData
 * reads the portal data, the configured maximum energy and the summon state. It then sets the
 * button text, the action the button runs (rally popup, boss list or donate popup), the donate
 * progress and the end time. OnShow loads the banner, calls SetData and subscribes OnSecond so
 * SetData runs again every second; _Hide releases the banner and unsubscribes.
 */
using UnityEngine;
using DB;
using UI;

public class AllianceBossDetailsDlg : Dialog
{
    [SerializeField]
    Panel panel;

    /// <summary>
    /// SetData reassigns this on every refresh; until the first SetData it is null and
    /// OnRightButtonClick does nothing.
    /// </summary>
    System.Action onRightButtonClick;
    public void OnSecond(int serverTime)
    {
        SetData();
    }

    public void OnRankingClick()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceBossRankingPopup", null);
    }

    void OnBossListClick()
    {
        UIManager.inst.OpenDlg("Alliance/AllianceBossTrialListDlg",
        null,
        true,
        true,
        true);
    }

    void OnDonateClick()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceBossDonatePopup", null);
    }

    void OnRallyClick()
    {
        UIManager.inst.OpenPopup("Alliance/AllianceBossRallyPopup", null);
    }

    public void OnRightButtonClick()
    {
        if (onRightButtonClick != null)
        {
            onRightButtonClick();
        }
    }

    [System.Serializable]
    public class Panel
    {
        public UIButton BT_viewRandking;

        public UITexture TT_Banner;

        public UIButton BT_rightButton;

        public UILabel BT_rightButtonText;

        public GameObject timeContainer;
        public UILabel EndTime;

        public GameObject donateSliderContainer;
        public UISlider donateSlider;
        public UILabel donateSliderText;
    }

    /// <summary>
    /// Unity calls a MonoBehaviour's Reset in the editor when the component is added or reset. Each
    /// path must match the prefab hierarchy, because a failed Find returns null and the .gameObject
    /// access then throws.
    /// </summary>
    public void Reset()
    {
        panel.TT_Banner = transform.Find("Content/Cases/BossBanner").gameObject.GetComponent<UITexture>();
        panel.timeContainer = transform.Find("Content/Cases/LittleTitle").gameObject;
        panel.EndTime = transform.Find("Content/Cases/LittleTitle/TimeLabel").gameObject.GetComponent<UILabel>();

        panel.donateSliderContainer = transform.Find("Content/Cases/AllainceBossTechPoint").gameObject;
        panel.donateSlider = transform.Find("Content/Cases/AllainceBossTechPoint/ProgressBar").gameObject.GetComponent<UISlider>();
        panel.donateSliderText = transform.Find("Content/Cases/AllainceBossTechPoint/Exp").gameObject.GetComponent<UILabel>();

        panel.BT_viewRandking = transform.Find("Content/Cases/Btn_ViewRanking").gameObject.GetComponent<UIButton>();
        panel.BT_rightButton = transform.Find("Content/Cases/Btn_RightButton").gameObject.GetComponent<UIButton>();
        panel.BT_rightButtonText = transform.Find("Content/Cases/Btn_RightButton/Label").gameObject.GetComponent<UILabel>();
    }

    void SetData()
    {
        var allianceBossLocalData = DBManager.inst.DB_AlliancePortal.GetAlliancePortalData();
        var gameBossMaximumValue = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max");
        var bossActiveState = AllianceBuildUtils.GetAlliancePortalBossSummonState();
        // When the boss is active for rally, the button enters the portal through the rally popup
        // and the donate bar is hidden.
        if (bossActiveState == AlliancePortalData.BossSummonState.ACTIVATED_TO_RALLY)
        {
            panel.BT_rightButtonText.text = Utils.XLAT("alliance_portal_uppercase_enter_portal");
            onRightButtonClick = OnRallyClick;

            panel.donateSliderContainer.SetActive(false);

            panel.timeContainer.SetActive(true);
            panel.EndTime.text = ActivityManager.Intance.GetPortalTimeStr();
        }
        else if (bossActiveState == AlliancePortalData.BossSummonState.CAN_ACTIVATE)
        {
            panel.BT_rightButtonText.text = Utils.XLAT("alliance_portal_uppercase_open_portal");
            onRightButtonClick = OnBossListClick;

            panel.donateSliderContainer.SetActive(true);
            panel.donateSlider.value = 1.0f;
            panel.donateSliderText.text = string.Format("{0}/{1}", gameBossMaximumValue.ValueInt, gameBossMaximumValue.ValueInt);

            panel.timeContainer.SetActive(true);
            panel.EndTime.text = ActivityManager.Intance.GetPortalTimeStr();
        }
        else
        {
            // This reads the same config value as gameBossMaximumValue; energy equal to the
            // maximum is handled like CAN_ACTIVATE, even in this other state.
            var currentDonateCount = ConfigManager.inst.DB_GameConfig.GetData("alliance_boss_donate_energy_max").ValueInt;
            if (allianceBossLocalData.CurrentEnergy == currentDonateCount)
            {
                panel.BT_rightButtonText.text = Utils.XLAT("alliance_portal_uppercase_open_portal");
                onRightButtonClick = OnBossListClick;

                panel.donateSliderContainer.SetActive(true);
                panel.donateSlider.value = 1.0f;
                panel.donateSliderText.text = string.Format("{0}/{1}", gameBossMaximumValue.ValueInt, gameBossMaximumValue.ValueInt);
                panel.timeContainer.SetActive(true);
                panel.EndTime.text = ActivityManager.Intance.GetPortalTimeStr();
            }
            else
            {
                panel.BT_rightButtonText.text = Utils.XLAT("id_uppercase_donate");
                onRightButtonClick = OnDonateClick;

                panel.donateSliderContainer.SetActive(true);
                // The float cast avoids integer division, e.g. 30 of 100 gives 0.3 and the text
                // "30/100".
                panel.donateSlider.value = (float)allianceBossLocalData.CurrentEnergy / gameBossMaximumValue.ValueInt;
                panel.donateSliderText.text = string.Format("{0}/{1}", allianceBossLocalData.CurrentEnergy, gameBossMaximumValue.ValueInt);

                panel.timeContainer.SetActive(true);
                panel.EndTime.text = ActivityManager.Intance.GetPortalTimeStr();

            }
        }
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);
        // The banner texture is built on each show and released in _Hide.
        BuilderFactory.Instance.Build(panel.TT_Banner, "Texture/AllianceBoss/alliance_boss");
        SetData();
        Oscillator.Instance.secondEvent += OnSecond;
    }

    protected override void _Hide(UIControler.UIParameter orgParam)
    {
        base._Hide(orgParam);
        BuilderFactory.Instance.Release(panel.TT_Banner);
        if (Oscillator.IsAvailable)
        {
            // Unsubscribes only while Oscillator.IsAvailable reports true, so Instance is not
            // reached otherwise.
            Oscillator.Instance.secondEvent -= OnSecond;
        }
    }
}
