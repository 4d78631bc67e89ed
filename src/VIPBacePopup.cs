/*
 * Popup that compares the VIP bonuses of two adjacent levels side by side. It also shows the
 * player's points progress toward the next level and the time left on active VIP. OnShow picks the
 * level pair, subscribes listeners, then draws the top bar, the comparison grid and the arrow
 * buttons; OnHide unsubscribes and releases the portrait. Arrow clicks shift the pair and rebuild
 * the grid while keeping the scroll position, and a per-second event keeps the timer current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class VIPBacePopup : Dialog
{
    public UILabel topVipLevel;
    //Top
    public UILabel sliderTopLabel;
    public UILabel sliderBottomLabel;
    public UILabel sliderLabel;
    public UISlider slider;
    public UITexture playerIconTexture;
    public UIButton helpBtn;
    //Middle
    public UILabel vipLeftLevelLabel;
    public UILabel vipRightLevelLabel;
    public UIGrid entriesGrid;
    public VIPEntryRender templateDark;
    public VIPEntryRender templateBright;
    //Bottom
    public UIButton leftBtn;
    public UIButton rightBtn;
    public UILabel vipRemainingLabel;
    public UIScrollView scrollView;

    public UIButton activeBtn;
    public UIButton activingBtn;
    public GameObject actvtingGameobject;
    public GameObject vipOnGameobject;
    public UIButton addVIPPointBtn;

    private List<GameObject> renders = new List<GameObject>();

    /// <summary>
    /// Left and right levels of the comparison; OnShow and the arrow handlers set them from
    /// levelDatas entries one key apart.
    /// </summary>
    private VIP_Level_Info levelInfo;
    private VIP_Level_Info nextLevelInfo;

    /// <summary>
    /// Stays -1 until a Parameter supplies a level, and keeps its last value when a later OnShow
    /// gets no Parameter.
    /// </summary>
    private int _nextVipLevel = -1;
    private  Vector3 lastScrollPosition = Vector3.zero;

    public class Parameter : UI.Dialog.DialogParameter
    {
        public int nextVipLevel = -1;
    }

    public override void OnShow(UIParameter orgParam)
    {
        base.OnShow(orgParam);

        Parameter parameter = orgParam as Parameter;
        if (parameter != null)
        {
            _nextVipLevel = parameter.nextVipLevel;
        }
        UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        levelInfo = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)user.vipPoint);
        // When the points give the top level (Level equals datas.Count), the pair steps back one
        // level so a next level can still be shown.
        if (levelInfo.Level == ConfigManager.inst.DB_VIP_Level.datas.Count)
        {
            levelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[levelInfo.Level - 1];
        }
        nextLevelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[levelInfo.Level + 1];

        // A requested level from 2 to datas.Count goes on the right, with the level below it on
        // the left; for example, 5 shows 4 and 5. Other values keep the points-based pair.
        if (_nextVipLevel > 1 && _nextVipLevel <= ConfigManager.inst.DB_VIP_Level.datas.Count)
        {
            levelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[_nextVipLevel - 1];
            nextLevelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[_nextVipLevel];
        }

        CustomIconLoader.Instance.requestCustomIcon(playerIconTexture, PlayerData.inst.userData.PortraitIconPath, PlayerData.inst.userData.Icon);

        AddEvtListener();
        DrawTop();
        UpdateUI();
        ConfigBtns();
    }
    public override void OnHide(UIParameter orgParam)
    {   
        RemoveEvtListener();

        BuilderFactory.Instance.Release(playerIconTexture);
        base.OnHide(orgParam);
    }
    public void OnCloseBtnClose()
    {
        UIManager.inst.CloseDlg();
    }
    private void AddEvtListener()
    {
        leftBtn.onClick.Add(new EventDelegate(OnLeftBtnClick));
        rightBtn.onClick.Add(new EventDelegate(OnRightBtnClick));
        DBManager.inst.DB_User.onDataUpdate += OnPlayerStatChanged;
        Oscillator.Instance.secondEvent += UpdateTimer;
        activeBtn.onClick.Add(new EventDelegate(OnActiveBtnClick));
        activingBtn.onClick.Add(new EventDelegate(OnActiveBtnClick));
        addVIPPointBtn.onClick.Add(new EventDelegate(OnAddPointBtnClick));
        helpBtn.onClick.Add(new EventDelegate(OnHelpBtnClick));
    }
    private void RemoveEvtListener()
    {
        // The timer is unsubscribed only when the Oscillator reports it is available. Clear
        // removes every delegate on these buttons, not just those added in AddEvtListener.
        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= UpdateTimer;
        }
        activeBtn.onClick.Clear();
        leftBtn.onClick.Clear();
        rightBtn.onClick.Clear();
        helpBtn.onClick.Clear();
        addVIPPointBtn.onClick.Clear();
        activingBtn.onClick.Clear();
        DBManager.inst.DB_User.onDataUpdate -= OnPlayerStatChanged;
    }

    private void OnActiveBtnClick()
    {
        UIManager.inst.OpenDlg("VIP/VIPItemsDlg", (UIControler.UIParameter)null);
    }

    private void OnAddPointBtnClick()
    {
        UIManager.inst.OpenDlg("VIP/VIPPointItemsDlg", (UIControler.UIParameter)null);
    }

      private void OnHelpBtnClick()
      {
          MessageBox.Parameter data = new MessageBox.Parameter();
          data.Title = "VIP HELP";
          data.Content = Utils.XLAT("vip_mail_vip_info_content");
          UIManager.inst.OpenPopup("MessageBox", (Popup.PopupParameter)data);
      }

    private void UpdateUI()
    {
        ClearGrid();
        vipLeftLevelLabel.text = levelInfo.Level.ToString();
        vipRightLevelLabel.text = nextLevelInfo.Level.ToString();
        // Names drive the custom sort. Effects new at the next level get names counting up from
        // int.MinValue, and effects present at both levels get names counting from 0. New effects
        // therefore sort first, and each left/right pair stays adjacent. Example: a new effect
        // gets -2147483648 and -2147483647, an existing one 0 and 1.
        int nonincreateNum = int.MinValue;
        int increaseNum = 0;
        for (int i = 0; i < nextLevelInfo.Effects.Count; i++)
        {
            Effect item = nextLevelInfo.Effects[i];
            // Next-level effects within 0.001 of zero get no row at all.
            if (Mathf.Abs(item.Modifier) > 0.001f)
            {
                Effect sameEffect = levelInfo.GetSameEffect(item);
                // An effect missing at the current level becomes a zero-modifier Effect with the
                // same ids, so the left cell still renders and takes the dark template.
                sameEffect = sameEffect == null ? new Effect(item.PropertyInternalID, item.PrivilegeInternalID, 0, item.Source, item.SourceID) : sameEffect;
                GameObject obj;
                GameObject objb;
                if (Mathf.Abs(sameEffect.Modifier) > 0.001f)
                {
                    obj = NGUITools.AddChild(entriesGrid.gameObject, templateBright.gameObject);
                    string objName = increaseNum++.ToString();
                    obj.name = objName;
                    obj.GetComponent<VIPEntryRender>().Init(sameEffect, false);
                    objb = NGUITools.AddChild(entriesGrid.gameObject, templateBright.gameObject);
                    // The increase marker shows only when the magnitude grows by more than 0.0001.
                    objb.GetComponent<VIPEntryRender>().Init(item, (Mathf.Abs(item.Modifier) - Mathf.Abs(sameEffect.Modifier)) > 0.0001f);
                    string objcName = increaseNum++.ToString();
                    objb.name = objcName;
                }
                else
                {
                    obj = NGUITools.AddChild(entriesGrid.gameObject, templateDark.gameObject);
                    string objName = nonincreateNum++.ToString();
                    obj.name = objName;
                    obj.GetComponent<VIPEntryRender>().Init(sameEffect, false);
                    objb = NGUITools.AddChild(entriesGrid.gameObject, templateBright.gameObject);
                    objb.GetComponent<VIPEntryRender>().Init(item, (Mathf.Abs(item.Modifier) - Mathf.Abs(sameEffect.Modifier)) > 0.0001f);
                    string objcName = nonincreateNum++.ToString();
                    objb.name = objcName;
                }
                renders.Add(obj);
                renders.Add(objb);
            }
        }
        entriesGrid.repositionNow = true;
        entriesGrid.sorting = UIGrid.Sorting.Custom;
        entriesGrid.onCustomSort += (a, b) =>
        {
            int a1 = Int32.Parse(a.gameObject.name);
            int b2 = Int32.Parse(b.gameObject.name);
            return a1.CompareTo(b2);
        };
            
        foreach (var Item in renders)
        {
            Item.SetActive(true);
        }
        // Restores the scroll offset saved by an arrow click (zero at first), then clamps it in
        // case the new grid is shorter.
        scrollView.MoveAbsolute(lastScrollPosition);
        scrollView.RestrictWithinBounds(true);
        // Refreshes the VIP state now instead of waiting for the next second tick.
        UpdateTimer(0);
    }

    private void DrawTop()
    {
        UserData user = DBManager.inst.DB_User.Get(PlayerData.inst.uid);
        VIP_Level_Info info = ConfigManager.inst.DB_VIP_Level.VIPInfoForPoints((int)user.vipPoint);
        // Takes the higher of the points level and the level below the requested one, then targets
        // the following level, capped at datas.Count; maxPoints is that target's requirement.
        info = ConfigManager.inst.DB_VIP_Level.levelDatas[Mathf.Max(info.Level, (_nextVipLevel - 1))];
        VIP_Level_Info infoUp = ConfigManager.inst.DB_VIP_Level.levelDatas[Mathf.Min(info.Level + 1, ConfigManager.inst.DB_VIP_Level.datas.Count)];
        topVipLevel.text = PlayerData.inst.hostPlayer.VIPLevel.ToString();
		
        int currentPoints = (int)PlayerData.inst.hostPlayer.VIPPoints;
        int maxPoints = infoUp.req_value_1;
        // At or past maxPoints, the label shows the max-level text and the slider is full.
        // Example: 300 of 1000 shows "300 / 1000", a slider at 0.3 and 700 still needed.
        sliderLabel.text = currentPoints < maxPoints ? string.Format("{0} / {1}", currentPoints, maxPoints) : ScriptLocalization.Get("dragon_max_level", true);
        float progress = currentPoints < maxPoints ? (float)currentPoints / (float)maxPoints : 1;
        slider.value = progress;
        // The leading {0} gets an empty string, so the localized text's own placeholders read {1}
        // and {2}.
        sliderTopLabel.text = currentPoints < maxPoints ? string.Format("{0}" + Utils.XLAT("vip_points_needed_to_upgrade_description"), string.Empty, Utils.FormatThousands((maxPoints - currentPoints).ToString()), infoUp.Level) : string.Empty;
        sliderBottomLabel.text = string.Format("{0}" + Utils.XLAT("vip_points_today_description"), string.Empty, PlayerData.inst.hostPlayer.LoginBonus.ToString());

    }

    private void UpdateTimer(int timeStamp)
    {
        // When active, the remaining seconds are the VIP job's end time minus server time, the
        // activating object replaces the activate button, and the level label turns yellow. When
        // inactive, this is reversed and the VIP badge is greyed.
        if (PlayerData.inst.hostPlayer.VIPActive)
        {
            long jobId = PlayerData.inst.hostPlayer.VipJobId;
            JobHandle job = JobManager.Instance.GetJob(jobId);
            int endTime = job.EndTime();
            vipRemainingLabel.text = Utils.ConvertSecsToString(endTime - NetServerTime.inst.ServerTimestamp);
            activeBtn.gameObject.SetActive(false);
            actvtingGameobject.SetActive(true);
            GreyUtility.Normal(vipOnGameobject);
            topVipLevel.color = Color.yellow;
        }
        else
        {
            activeBtn.gameObject.SetActive(true);
            actvtingGameobject.SetActive(false);
            GreyUtility.Grey(vipOnGameobject);
            topVipLevel.color = Color.grey;
        }
    }

    private void ConfigBtns()
    {
        // The left arrow hides at a left level of 1, and the right arrow hides once the right side
        // reaches datas.Count.
        leftBtn.gameObject.SetActive((levelInfo.Level > 1 ? true : false));
        rightBtn.gameObject.SetActive((nextLevelInfo.Level < ConfigManager.inst.DB_VIP_Level.datas.Count ? true : false));
    }
    private void OnLeftBtnClick()
    {
        lastScrollPosition = scrollView.transform.localPosition;
        // The next line reads the already-lowered levelInfo, so the pair moves down one: 3/4
        // becomes 2/3.
        levelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[levelInfo.Level - 1];
        nextLevelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[levelInfo.Level + 1];
        UpdateUI();
        ConfigBtns();
    }
    private void OnRightBtnClick()
    {
        lastScrollPosition = scrollView.transform.localPosition;
        // The level is saved first because levelInfo is replaced before nextLevelInfo is read: 3/4
        // becomes 4/5.
        int currentLevel = levelInfo.Level;
        levelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[currentLevel + 1];
        nextLevelInfo = ConfigManager.inst.DB_VIP_Level.levelDatas[currentLevel + 2];
        UpdateUI();
        ConfigBtns();
    }
    private void ClearGrid()
    {
        UIUtils.CleanGrid(entriesGrid);
        renders.Clear();
    }

    private void OnPlayerStatChanged(long uid)
    {
        // Updates for other uids are ignored; only the grid is rebuilt here, not the top bar.
        if(uid == PlayerData.inst.uid)
            UpdateUI();
    }
}
