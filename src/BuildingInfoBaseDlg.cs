/*
 * Shows a city building's details and the construction actions it allows. OnOpen takes the
 * building item from the parameter and loads its config record, keyed by type and level. OnShow
 * focuses the city camera on the selected building, subscribes to job_complete and draws the
 * labels and buttons; OnHide drops that subscription. The left button depends on the building's
 * running job: cancel deconstruction, cancel upgrade, or destroy, which passes through two
 * confirmation popups before a normal or instant deconstruction request. Job-complete events for
 * this building reload the config record and redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class BuildingInfoBaseDlg : Dialog {
    /// <summary>
    /// OnOpen casts the dialog parameter to this type, so callers must pass it with buildingItem
    /// set.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public CityManager.BuildingItem     buildingItem;
    }

    private const string CANCEL_BUILD_POPUP_ICON = "Texture/PopupIcon/Cancel_Build_Icon";

    public UIWidget                         pivotWidget;
    public UILabel                          titleLabel;
    public UILabel                          levelLabel;
    public UILabel                          descriptionLabel;
    public UILabel                          subTitleLabel;

    public UIGrid                           bottomBtnGrid;
    public UIButton                         leftBtn;
    public UILabel                          leftBtnLabel;
    public UIButton                         rightBtn;
    public UILabel                          rightBtnLabel;

    /// <summary>
    /// Config record for the building's current type and level; set in OnOpen and replaced when a
    /// job for this building completes.
    /// </summary>
    protected BuildingInfo                  buildingInfo = null;
    protected CityManager.BuildingItem      buildingItem = null;

    public override void OnOpen(UIControler.UIParameter orgParam)
    {
        base.OnOpen(orgParam);

        buildingItem = (orgParam as BuildingInfoBaseDlg.Parameter).buildingItem;

        // The config key is the type and level joined by an underscore, so type X at level 3 looks
        // up X_3.
        string index = buildingItem.mType + "_" + buildingItem.mLevel;

        buildingInfo = ConfigManager.inst.DB_Building.GetData(index);
    }

    public override void OnShow(UIControler.UIParameter orgParam)
    {
        base.OnShow(orgParam);

        // Focuses on the globally selected building controller rather than on buildingItem, so a
        // building must be selected when the dialog is shown.
        CitadelSystem.inst.FocusConstructionBuilding(BuildingController.mSelectedBuildingController.gameObject, this.pivotWidget);

        // Added here and removed in OnHide, so each show adds one handler and a hidden dialog gets
        // no job events.
        MessageHub.inst.GetPortByAction("job_complete").AddEvent(OnJobCompleted);
        UpdateUI();
    }

    public override void OnHide(UIControler.UIParameter orgParam)
    {
        base.OnHide(orgParam);
        MessageHub.inst.GetPortByAction("job_complete").RemoveEvent(OnJobCompleted);
    }

    public virtual void OnMoreInfoBtnClick()
    {
        BuildingInfoMoreInfoBasePopup.Parameter param = new BuildingInfoMoreInfoBasePopup.Parameter();
        param.info = this.buildingInfo;

        UIManager.inst.OpenPopup("BuildingInfo/BuildingInfoMoreInfoBasePopup", param);
    }
    
    /// <summary>
    /// Subclasses override this to add their own sections; it also reruns after a matching job
    /// completes.
    /// </summary>
    protected virtual void UpdateUI()
    {
        UpdateBasic();
        UpdateBtnState();
    }

    /// <summary>
    /// 只绘制加成 10%
    /// </summary>
    /// <param name="benifitValue"></param>
    /// <param name="nameLabel"></param>
    /// <param name="valueLabel"></param>
    /// <param name="benefitInternalID"></param>
    /// <param name="baseBenefitID"></param>
    /// <param name="caclID"></param>
    /// <param name="texture"></param>
    protected virtual void DrawBenefit(double benifitValue, UILabel nameLabel, UILabel valueLabel, int benefitInternalID, string baseBenefitID, string caclID, UITexture texture = null)
    {
        // Looks up the property by its internal ID for the display name and, when a texture is
        // given, for its icon.
        PropertyDefinition property = ConfigManager.inst.DB_Properties[benefitInternalID];
        nameLabel.text = property.Name;

        if (texture != null)
        {
            BuilderFactory.Instance.HandyBuild(texture, property.ImagePath);
        }

        float value = (float)benifitValue;

        float totalValue = 0;

        // The total for baseBenefitID from local benefit data is passed through the calc rule
        // caclID to get the final value.
        totalValue = DBManager.inst.DB_Local_Benefit.Get(baseBenefitID).total;

        float final = ConfigManager.inst.DB_BenefitCalc.GetFinalData(totalValue, caclID);
        // The label shows the base value followed by the absolute gap to the final value; for
        // example, base 0.10 and final 0.25 give a gap of 0.15. A minus sign is placed between
        // them only when final is zero or below.
        string valueSymbol = final > 0 ? string.Empty : "-";

        if (property.Format == PropertyDefinition.FormatType.Percent)
        {
            valueLabel.text = property.ConvertToDisplayString(value, false, true) + valueSymbol + property.ConvertToDisplayString(Math.Abs(final - value), true, true);
        }
        else
        {
            valueLabel.text = property.ConvertToDisplayString(value, false, true) + valueSymbol + property.ConvertToDisplayString(Math.Abs(final - value), true, true);
        }
    }


    protected virtual void UpdateBasic()
    {
        titleLabel.text = Utils.XLAT(buildingInfo.Building_LOC_ID);

        // Max level is the highest level configured for this building type.
        int maxLevel = ConfigManager.inst._DB_Building.GetMaxLevelByType(buildingInfo.Type);

        // For example, level 5 of 30 reads LV 5[aaaaaa]/30, where the NGUI color tag grays the max
        // part.
        levelLabel.text = string.Format("LV {0}[aaaaaa]/{1}", buildingInfo.Building_Lvl, maxLevel);

        // Description and subtitle keys are built from the type plus a suffix, not from a
        // per-level ID.
        descriptionLabel.text = Utils.XLAT(buildingInfo.Type + "_description");

        subTitleLabel.text = Utils.XLAT(buildingInfo.Type + "_name");

    }

    protected virtual void UpdateBtnState()
    {
        // Cleared first because this runs on every refresh; without it, handlers would pile up and
        // one click would fire several actions.
        leftBtn.onClick.Clear();
        // A job ID only counts if JobManager still has that job; a stale ID falls through to the
        // destroy check.
        if (buildingItem.mBuildingJobID > 0 && JobManager.Instance.GetJob(buildingItem.mBuildingJobID) != null)
        {
            leftBtn.gameObject.SetActive(true);
            //正在拆除
            if (JobManager.Instance.GetJob(buildingItem.mBuildingJobID).GetJobEvent() == JobEvent.JOB_BUILDING_DECONSTRUCTION)
            {
                leftBtnLabel.text = Utils.XLAT("construction_uppercase_cancel_deconstruction");
                leftBtn.onClick.Add(new EventDelegate(OnCancelDeConstructionClick));
            }
            else if (JobManager.Instance.GetJob(buildingItem.mBuildingJobID).GetJobEvent() == JobEvent.JOB_BUILDING_CONSTRUCTION)
            {
                leftBtnLabel.text = Utils.XLAT("construction_uppercase_cancel_upgrade");
                leftBtn.onClick.Add(new EventDelegate(OnCancelConstructionClick));
            }
        }
        else
        {
            // With no live job, only a Destrotyed value of 1 offers the destroy action; any other
            // value hides the left button.
            if (buildingInfo.Destrotyed == 1)
            {
                leftBtn.gameObject.SetActive(true);
                leftBtnLabel.text = Utils.XLAT("id_uppercase_destroy");
                leftBtn.onClick.Add(new EventDelegate(OnDeconstructionClick));
            }
            else
            {
                leftBtn.gameObject.SetActive(false);
            }
        }

        // The right button is always enabled with the more-info label. The grid is repositioned
        // because the left button may have just been shown or hidden.
        rightBtn.isEnabled = true;
        rightBtnLabel.text = Utils.XLAT("id_uppercase_more_info");
        bottomBtnGrid.repositionNow = true;
    }

    #region 销毁
    /// <summary>
    /// In the destroy flow, this popup offers normal or instant destruction. Each choice opens the
    /// final confirmation with bInstant set, and its confirm callback reaches OnDestoryConfirmed.
    /// </summary>
    private void OnDeconstructionClick()
    {
        DestroyConfirmPopup.Parameter param = new DestroyConfirmPopup.Parameter();
        param.info = buildingInfo;
        param.normalConfirm = OnFinalDestroyCheckNormal;
        param.instanceConfirm = OnFinalDestroyCheckInstance;

        UIManager.inst.OpenPopup("BuildingInfo/DestroyConfirmPopup", param);
    }

    private void OnCancelConstructionClick()
    {
        Dictionary<string, string> para = new Dictionary<string, string>();
        // The localized description substitutes building_name with the building's translated name.
        para.Add("building_name", Utils.XLAT(buildingInfo.Building_LOC_ID));

        MessageBoxWithIconAnd2Buttons mb = PopupManager.Instance.Open<MessageBoxWithIconAnd2Buttons>("MessageBoxWithIconAnd2Buttons");
        mb.Initialize
        (
            Utils.XLAT("construction_uppercase_cancel_upgrade"),
            ScriptLocalization.GetWithPara("construction_cancel_upgrade_description", para, true),
            Utils.XLAT("construction_cancel_upgrade_warning"),
            Utils.XLAT("id_uppercase_yes"),
            Utils.XLAT("id_uppercase_no"),
            OnCancelConstructionYes,
            null,
            CANCEL_BUILD_POPUP_ICON
        );
    }

    private void OnCancelConstructionYes()
    {
        // The dialog closes only from the completion callback, after CityManager reports the
        // cancel done.
        CityManager.inst.CancelBuild(buildingItem.mID, () =>
        {
            CancelFinished();
        });
    }

    private void OnCancelDeConstructionClick()
    {
        // As with cancelling an upgrade, the dialog closes only when the cancel callback runs.
        CityManager.inst.CancelDeconstruct(buildingItem.mID, () =>
        {
            CancelFinished();
        });
    }

    private void CancelFinished()
    {
        UIManager.inst.CloseDlg();
    }


    private void OnFinalDestroyCheckNormal()
    {
        FinalDeconstructConfirmPopup.Parameter param = new FinalDeconstructConfirmPopup.Parameter();
        param.pinfo = buildingInfo;
        param.bInstant = false;
        param.instanceConfirm = OnDestoryConfirmed;

        UIManager.inst.OpenPopup("BuildingInfo/DestroyFinalConfirmPopup", param);
    }

    private void OnFinalDestroyCheckInstance()
    {
        FinalDeconstructConfirmPopup.Parameter param = new FinalDeconstructConfirmPopup.Parameter();
        param.pinfo = buildingInfo;
        param.bInstant = true;
        param.instanceConfirm = OnDestoryConfirmed;

        UIManager.inst.OpenPopup("BuildingInfo/DestroyFinalConfirmPopup", param);
    }

    /// <summary>
    /// True leads to an instant deconstruction with duration 0; false leads to a timed one at half
    /// the build time.
    /// </summary>
    private void OnDestoryConfirmed(bool inst)
    {
        if (inst)
            OnInstDestroyBtnPressed();
        else
            OnDestroyBtnPressed();
    }

    private void OnInstDestroyBtnPressed()
    {
        CityManager.inst.DeconstructBuilding(buildingItem.mID, 0, () =>
        {
            // Both the popups and the dialog are closed once the request completes, since the
            // building is being removed.
            UIManager.inst.CloseAllPopup();
            UIManager.inst.CloseDlg();
        });
    }

    private void OnDestroyBtnPressed()
    {
        // Deconstruction takes half the build time. For example, Build_Time 601 gives 300.5 here
        // for the queue check, and 300 in the request below, which casts before dividing.
        double time = ((double)buildingInfo.Build_Time) / 2;

        // When the build queue cannot take the time, the queue purchase popup opens and no
        // deconstruction is sent.
        if (BuildQueueManager.Instance.IsBuildQueueFull(time))
        {
            ShopStaticInfo staticInfo = ConfigManager.inst.DB_Shop.GetShopData("shopitem_build_queue_middle");
            ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(staticInfo.Item_InternalId);
            // buyCount is the number of middle queue items whose value covers the shortfall
            // between the needed and remaining queue time, rounded up and at least 1.
            BuildQueueManager.Instance.GetMoreQueueTime(new BuildQueuePopup.Parameter()
            {
                showLimit = true,
                needTimeString = Utils.FormatTime((int)time, false, false),
                remainTimeString = Utils.FormatTime(BuildQueueManager.Instance.GetRemainQueueTime(), false, false),
                buyCount = Mathf.Max(1, Mathf.CeilToInt(((int)time - BuildQueueManager.Instance.GetRemainQueueTime()) / itemInfo.Value))
            });
            return;
        }

        CityManager.inst.DeconstructBuilding(buildingItem.mID, (int)buildingInfo.Build_Time / 2, () =>
        {
            UIManager.inst.CloseAllPopup();
            UIManager.inst.CloseDlg();
        });
    }

    private void OnSpeedupConfirmYes()
    {
        CityManager.BuildingItem buildingItem = CityManager.inst.FindFluxBuilding();

        if (buildingItem != null)
        {
            UIManager.inst.OpenPopup("SpeedUpPopup", new SpeedUpPopUp.Parameter()
            {
                jobId = buildingItem.mBuildingJobID,
                speedupType = ItemBag.ItemType.speedup,
                timerType = TimerType.TIMER_UPGRADE
            });
        }
    }

    private void OnCancelBuildConfirmed()
    {
        CityManager.inst.CancelBuild(buildingItem.mID, () =>
        {
            CancelFinished();
        });
    }

    private void OnJobCompleted(object result)
    {
        Hashtable ht = result as Hashtable;
        int code;
        // Payloads that are not Hashtables, that lack event_type, or whose event_type is not
        // numeric are ignored.
        if (ht == null || !ht.ContainsKey("event_type") || !int.TryParse(ht["event_type"].ToString(), out code))
            return;

        // Only construction and deconstruction events cause a refresh, and only for this
        // dialog's building.
        if (code != (int)JobEvent.JOB_BUILDING_CONSTRUCTION && code != (int)JobEvent.JOB_BUILDING_DECONSTRUCTION)
        {
            return;
        }

        // building_id must be present and numeric here, since long.Parse throws otherwise.
        long id = long.Parse(ht["building_id"].ToString());
        if (id == buildingItem.mID)
        {
            // Reads the item's type and level again, so a new level after an upgrade finishes
            // loads that level's record; if none is found, the old record stays.
            BuildingInfo latestInfo = ConfigManager.inst.DB_Building.GetData(buildingItem.mType, buildingItem.mLevel);
            if (latestInfo != null)
                buildingInfo = latestInfo;
            UpdateUI();
        }
    }
    #endregion
}
