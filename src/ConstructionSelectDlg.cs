/*
 * Dialog for choosing what to build on an empty city plot. OnOpen takes the zone, target plot and
 * an optional preselected building type; OnShow lists the zone's buildings that may still be
 * placed as a row of pooled ConstructionBuildingRender entries, selects one and asks CitadelSystem
 * to focus on the plot. The selection changes by tapping an entry, tapping the row's sides or
 * dragging, and each change refreshes the detail labels and the building preview. Choosing opens
 * BuildingConstruction for level 1 of the selected type.
 */
using System.Collections.Generic;
using UnityEngine;
using UI;
using System;

public class ConstructionSelectDlg : Dialog
{
    /// <summary>
    /// zone picks the building list, targetPlot must carry a CityPlotController for the preview,
    /// and a non-empty buildingType preselects that entry when it is listed.
    /// </summary>
    public class Parameter : Dialog.DialogParameter
    {
        public int zone;
        public GameObject targetPlot;
        public string buildingType;
    }

    #region Render
    [Tooltip("The build zoom distance")]
    public float zoomFocusDis = 650;
    private const string RENDER_PATH = "Prefab/UI/Dialogs/Construction/BuildingRender";
    public UIWidget mBuildingIcon;
    public GameObject buildingRenderParent;
    public UILabel mBuildLabel;

    public UIScrollView bottomScrollView;
    public UICenterOnChild uiCenterOnChild;

    /// <summary>
    /// Pool of list entries that grows on demand and never shrinks; entries past the current list
    /// stay inactive until a later InitUI reuses them.
    /// </summary>
    private List<ConstructionBuildingRender> renders = new List<ConstructionBuildingRender>();
    private ConstructionBuildingRender currentRender;

    public UIGrid grid;
    #endregion

    #region Detail Info
    public UITexture buildingImage;

    public UILabel buildingName;
    public UILabel buidingDescription;

    public UILabel limitLable;
    public UILabel limitLableName;
    #endregion

    public UITexture dynaBG;
    private int zone;
    private GameObject targetPlot;
    private string buildingType = string.Empty;
    public override void OnCreate(UIControler.UIParameter orgParam = null)
    {
        base.OnCreate(orgParam);
    }

    public override void OnOpen(UIControler.UIParameter orgParam = null)
    {
        base.OnOpen(orgParam);
        Parameter param = orgParam as Parameter;
        zone = param.zone;
        targetPlot = param.targetPlot;
        buildingType = param.buildingType;
    }

    public override void OnShow(UIControler.UIParameter orgParam = null)
    {
        base.OnShow(orgParam);
        InitUI();
        PositionScrollView();
        // Handlers are added on every show and removed in OnHide, so each show-hide pair leaves
        // none registered twice.
        bottomScrollView.onDragStarted += onDragStarted;
        uiCenterOnChild.onFinished += OnCenterOnFinish;
        bottomScrollView.onMomentumMove += OnScrollMoving;
        bottomScrollView.onStoppedMoving += OnScrollMoving;
        CitadelSystem.inst.FocusConstructionBuilding(targetPlot, mBuildingIcon, zoomFocusDis);
    }

    public override void OnHide(UIControler.UIParameter orgParam = null)
    {
        base.OnHide(orgParam);
        CitadelSystem.inst.DeleteBuildingPreview();
        bottomScrollView.onDragStarted -= onDragStarted;
        uiCenterOnChild.onFinished -= OnCenterOnFinish;
        bottomScrollView.onMomentumMove -= OnScrollMoving;
        bottomScrollView.onStoppedMoving -= OnScrollMoving;
    }

    public void OnBackBtnClick()
    {
        UIManager.inst.BackToPreDlg();
    }

    public void OnChooseClick()
    {
        if (currentRender != null)
        {
            BuildingInfo buildingInfo = ConfigManager.inst.DB_Building.GetData(currentRender.InternalID);
            // The new dialog builds the selected type at level 1 on this dialog's target plot.
            UIManager.inst.OpenDlg("BuildingConstruction", new BuildingConstruction.Parameter() {buildingid=buildingInfo.Type,tarLevel=1,targetPlot=targetPlot},true, true, true);
        }
    }

    public void OnScrollViewClick()
    {
        // Touches with screen x below 100 step to the previous entry, all others to the next; the
        // index is clamped, so stepping back from index 0 stays at 0.
        if (UICamera.currentTouch.pos.x < 100)
        {
            OnScrollViewRightClick();
        }
        else
        {
            OnScrollViewLeftClick();
        }
    }

    private void OnScrollViewRightClick()
    {
        if (uiCenterOnChild.centeredObject != null)
        {
            ConstructionBuildingRender centered = uiCenterOnChild.centeredObject.GetComponent<ConstructionBuildingRender>();
            int leftcount = Mathf.Max(0, renders.IndexOf(centered) - 1);
            if (renders[leftcount].gameObject.activeInHierarchy == true)
            {
                onDragStarted();
                currentRender = renders[leftcount];
                UpdateUI();
                currentRender.HighLight();
                uiCenterOnChild.CenterOn(renders[leftcount].transform);
            }
        }
    }
    private void OnScrollViewLeftClick()
    {
        if (uiCenterOnChild.centeredObject != null)
        {
            ConstructionBuildingRender centered = uiCenterOnChild.centeredObject.GetComponent<ConstructionBuildingRender>();
            int rightcount = Mathf.Min(renders.Count - 1, renders.IndexOf(centered) + 1);
            // Hidden pooled entries still count in renders, so a step onto one is ignored: with
            // five pooled entries, three shown and index 2 centred, the next index 3 is inactive
            // and nothing changes.
            if (renders[rightcount].gameObject.activeInHierarchy == true)
            {
                onDragStarted();
                currentRender = renders[rightcount];
                UpdateUI();
                currentRender.HighLight();
                uiCenterOnChild.CenterOn(renders[rightcount].transform);
            }
        }
    }

    /// <summary>
    /// Ensure the scroll view is at the start of its content.
    /// </summary>
    private void PositionScrollView()
    {
        bottomScrollView.ResetPosition();
        // The scrollview's bottom edge has not updated after ResetPosition,so delay CenterOn current object.
        Invoke("LateCenterOn", 0.05f);
    }

    /// <summary>
    /// Reached only through the string-based Invoke in PositionScrollView, so the method name must
    /// stay as it is.
    /// </summary>
    private void LateCenterOn()
    {
        if (currentRender != null)
        {
            uiCenterOnChild.CenterOn(currentRender.transform);
        }
    }

    void Update()
    {
        // While the user drags, the selection is re-checked every frame; the momentum and stop
        // events cover the time after release.
        if (bottomScrollView.isDragging)
        {
            Focus();
        }
    }

    void OnScrollMoving()
    {
        Focus();
    }

    private void Focus()
    {
        foreach (var render in renders)
        {
            UnityEngine.Transform paneltrans = bottomScrollView.panel.cachedTransform;
            UnityEngine.Vector3[] corners = bottomScrollView.panel.worldCorners;
            // corners[0] and corners[2] are opposite corners of the panel, so their midpoint is
            // its centre.
            UnityEngine.Vector3 contentcenterpos = (corners[2] + corners[0]) * 0.5f;
            UnityEngine.Vector3 renderlocalpos = paneltrans.InverseTransformPoint(render.transform.position);
            UnityEngine.Vector3 contentcenterlocalpos = paneltrans.InverseTransformPoint(contentcenterpos);
            // Both points are compared in the panel's local space and only the x offset counts: an
            // active entry 120 units from the centre becomes current, one 180 units away does not.
            // The InternalID check skips refreshing when the current entry is still the one
            // centred.
            if (render.gameObject.activeInHierarchy && Mathf.Abs((renderlocalpos - contentcenterlocalpos).x) < 150 && currentRender.InternalID != render.InternalID)
            {
                currentRender = render;
                UpdateUI();
                onDragStarted();
                currentRender.HighLight();
            }
        }
    }

    private void OnCenterOnFinish()
    {
        if (uiCenterOnChild.centeredObject != null)
        {
            // Ends the lock set by OnRenderClick, so taps and drags work again once centring
            // finishes.
            isScrollMoving = false;
            bottomScrollView.enabled = true;
        }
    }

    void InitUI()
    {
        SuperPlotController spc = targetPlot.GetComponentInParent<SuperPlotController>();
        if (null != spc)
        {
            dynaBG.width = 1712;
            dynaBG.alpha = 1f;
        }
        else
        {
            dynaBG.width = 3136;
            dynaBG.alpha = 0.57254905f;
        }
        CityManager cm = CityManager.inst;
        mBuildLabel.text = Utils.XLAT("id_uppercase_build");

        List<BuildingInfo> buildingInfos = ConfigManager.inst.DB_Building.GetBuildingInfosOfZone(zone);

        foreach (var render in renders)
        {
            // All pooled entries are hidden first; only those refilled below are shown again.
            render.gameObject.SetActive(false);
        }

        List<ConstructionBuildingRender.RenderData> renderDatas = new List<ConstructionBuildingRender.RenderData>();
        for (int i = 0; i < buildingInfos.Count; i++)
        {
            BuildingInfo b = buildingInfos[i];

            //Dont show if it is unique and leveled at least once
            if (b.Unique && cm.GetHighestBuildingLevelFor(b.Type) > -1)
                continue;

            // Requirements are checked for level 1, the level OnChooseClick builds.
            bool bReqOk = IsRequirementsOk(b.Type, 1);

            // Types already at their limit are left out, while types with unmet requirements stay
            // listed with the lock shown; with a limit of 2 and two built, the type is not shown.
            if (cm.GetBuildingCount(b.Type) < ConfigManager.inst.DB_ConfigRuralBuildingLimit.GetBuildingLimit(b.Type))
            {
                renderDatas.Add(new ConstructionBuildingRender.RenderData(bReqOk, b));
            }
        }

        // Entries with met requirements come first, then ascending Priority: A (met, 5), B (unmet,
        // 1) and C (met, 2) sort as C, A, B.
        renderDatas.Sort(delegate (ConstructionBuildingRender.RenderData a, ConstructionBuildingRender.RenderData b)
        {
            if (a.bRequirementsOk != b.bRequirementsOk)
            {
                return a.bRequirementsOk ? -1 : 1;
            }
            else
            {
                return a.buildingInfo.Priority - b.buildingInfo.Priority;
            }
        });

        for (int i = 0; i < renderDatas.Count; i++)
        {
            // Pooled entries are reused by index and re-shown; only when the list outgrows the
            // pool is a new entry loaded from RENDER_PATH and added under the grid.
            if (i < renders.Count)
            {
                renders[i].gameObject.SetActive(true);
                renders[i].SetDetails(renderDatas[i], OnRenderClick, bottomScrollView);
            }
            else
            {
                GameObject render = NGUITools.AddChild(grid.gameObject, AssetManager.Instance.HandyLoad(RENDER_PATH, null) as GameObject);
                ConstructionBuildingRender buildingRender = render.GetComponent<ConstructionBuildingRender>();
                buildingRender.SetDetails(renderDatas[i], OnRenderClick, bottomScrollView);
                renders.Add(buildingRender);
            }
        }

        if (renderDatas.Count > 0)
        {
            // Defaults to the first render, or to the one matching the requested buildingType if
            // present among the shown entries. renders also holds hidden pooled entries, which
            // are not picked.
            Transform center = renders[0].transform;
            // renders[0] is active here because the first sorted entry was just written into it.
            currentRender = renders[0];

            if (!string.IsNullOrEmpty(buildingType))
            {
                foreach (ConstructionBuildingRender render in renders)
                {
                    if (render.BuildingType == buildingType && render.gameObject.activeSelf)
                    {
                        currentRender = render;
                        break;
                    }
                }
            }

            // Every highlight is cleared before the chosen entry is marked, so only one entry is
            // highlighted.
            onDragStarted();
            currentRender.HighLight();
            UpdateUI();
            grid.repositionNow = true;
        }
        else
        {
            // With nothing listed there is no selection, and LateCenterOn and OnChooseClick then
            // do nothing.
            currentRender = null;
        }
    }

    /// <summary>
    /// Set while a tap-driven CenterOn runs; OnRenderClick ignores taps until OnCenterOnFinish
    /// clears it.
    /// </summary>
    bool isScrollMoving;
    private void OnRenderClick(ConstructionBuildingRender render)
    {
        if (isScrollMoving == false)
        {
            onDragStarted();
            currentRender = render;
            UpdateUI();
            render.HighLight();
            uiCenterOnChild.CenterOn(render.transform);
            isScrollMoving = true;
            // Drags stay blocked until OnCenterOnFinish re-enables the scroll view.
            bottomScrollView.enabled = false;
        }
    }

    private int Compare(Transform a, Transform b)
    {
        bool isOkA = a.GetComponent<ConstructionBuildingRender>().IsOK;
        bool isOkB = b.GetComponent<ConstructionBuildingRender>().IsOK;
        int istA = a.GetComponent<ConstructionBuildingRender>().InternalID;
        int istB = b.GetComponent<ConstructionBuildingRender>().InternalID;
        if (isOkA == isOkB)
        {
            return (istA - istB);
        }
        else
        {
            return isOkA ? -1 : 1;
        }
    }

    private void UpdateUI()
    {
        #region Detail Info
        buildingName.text = Utils.XLAT(currentRender.BuildingType + "_name");
        buidingDescription.text = Utils.XLAT(currentRender.BuildingType + "_description");
        // Zone 1 also shows the count against the limit, e.g. "2 / 4" with two built and a limit
        // of four; other zones hide both labels.
        if (zone == 1)
        {
            limitLable.gameObject.SetActive(true);
            limitLableName.gameObject.SetActive(true);
            limitLable.text = CityManager.inst.GetBuildingCount(currentRender.BuildingType) + " / " + ConfigManager.inst.DB_ConfigRuralBuildingLimit.GetBuildingLimit(currentRender.BuildingType);
        }
        else
        {
            limitLable.gameObject.SetActive(false);
            limitLableName.gameObject.SetActive(false);
        }
        #endregion
        // Every selection change asks CitadelSystem for a preview on the plot's SlotId; OnHide
        // deletes it.
        CitadelSystem.inst.CreateBuildingPreview(currentRender.BuildingType, targetPlot.GetComponent<CityPlotController>().SlotId);
    }

    private bool CheckRequirement(string idStr, int reqValue)
    {
        // A requirement value below 1 counts as no requirement.
        if (reqValue < 1)
            return true;

        int id = -1;
        int.TryParse(idStr, out id);

        int itemCount = ItemBag.Instance.GetItemCount(id);

        // Holding any item with this id meets the requirement outright; otherwise the id is read
        // as a building id whose highest level must reach reqValue, so a requirement of 3 fails at
        // level 2 and passes at level 3.
        if (itemCount > 0)
        {
            return true;
        }

        var refName = string.Empty;
        if (idStr != string.Empty && ConfigManager.inst.DB_Building.GetData(id) != null)
            refName = ConfigManager.inst.DB_Building.GetData(id).Type;

        int highestLevel = CityManager.inst.GetHighestBuildingLevelFor(refName);

        int requiredLevel = reqValue;

        if (highestLevel < requiredLevel)
        {
            return false;
        }

        return true;
    }

    //see if the requirements for a building at a given level are met
    private bool IsRequirementsOk(string refName, int level)
    {
        // A type with no data at the requested level is reported as not buildable.
        BuildingInfo nextTier = ConfigManager.inst.DB_Building.GetData(refName, level);
        if (nextTier == null)
        {
            return false;
        }

        // All four requirement slots must pass; the first failing slot ends the check.
        if (!CheckRequirement(nextTier.Requirement_ID_1, nextTier.Requirement_Value_1))
        {
            return false;
        }

        if (!CheckRequirement(nextTier.Requirement_ID_2, nextTier.Requirement_Value_2))
        {
            return false;
        }

        if (!CheckRequirement(nextTier.Requirement_ID_3, nextTier.Requirement_Value_3))
        {
            return false;
        }

        if (!CheckRequirement(nextTier.Requirement_ID_4, nextTier.Requirement_Value_4))
        {
            return false;
        }

        return true;
    }

    private void onDragStarted()
    {
        foreach (ConstructionBuildingRender render in renders)
        {
            render.UnHighLight();
        }
    }
}
