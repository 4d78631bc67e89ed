/*
 * Drives the hero screen by switching two panes. The left pane shows the 3D hero model, the hero
 * stats or item info; the right pane shows the main hero panel, the equipment filter or the hero
 * stats. Each Select call shows the views tied to the chosen type and hides the type-specific
 * views of the others. Opening the dialog resets both panes to none, which means the model plus
 * the main panel.
 */
using UnityEngine;
using UI;

public class HeroDlg2 : Dialog
{
	public GameObject leftArea = null;
	public GameObject rightArea = null;
    private const string _leftStatText = "PRODUCTION BOOSTS";
    private const string _leftItemText = "SELECT AN ITEM";
    private const string _rightStatText = "COMBAT BOOSTS";
    public GameObject equipmentGrid = null;
    public GameObject backButton = null;
	public HeroInformationDlg infoDlg;
	public HeroStatDlg leftStatDlg;
	public HeroStatDlg rightStatDlg;
	public HeroModelDlg heroModelDlg;
	public UILabel leftFrameTitle;
	public UILabel rightFrameTitle;
    public GameObject titleBar;
    public HeroMainDlg mainDlg;
    public HeroItemFilter equipmentFilter;
    public PageTabsMonitor tabs;

    public void Init()
    {
        mainDlg.Init();
        heroModelDlg.Init();
    }

    public void EnableStatsTab()
    {
        // mainDlg is hidden here, and _SetRightDlg then keeps it hidden because the right type is
        // not none.
        mainDlg.gameObject.SetActive(false);
        SelectLeftArea(HeroLeftType.heroStats);
        SelectRightArea(HeroRightType.heroStats);
    }

    public void EnableMainTab()
    {
        mainDlg.gameObject.SetActive(true);
        SelectLeftArea(HeroLeftType.none);
        SelectRightArea(HeroRightType.none);
    }

    public void OnEnable()
    {
    }

    public void OnDisable()
    {
    }

	/// <summary>
	/// Records the last left type set through SelectLeftArea so that ClickStatistics can toggle;
	/// the right pane keeps no such record.
	/// </summary>
	HeroLeftType _currentLeftType = HeroLeftType.none;
    public void SelectLeftArea(HeroLeftType selectedType)
    {
        leftArea.SetActive(selectedType != HeroLeftType.none);
        _SetLeftDlg(selectedType);
        _currentLeftType = selectedType;
	}

    public void SelectRightArea(HeroRightType selectedType)
    {
        rightArea.SetActive(selectedType != HeroRightType.none);
        _SetRightDlg(selectedType);
    }

    public enum HeroLeftType
	{
        none,
        itemInfo,
        heroStats,
    }

    public enum HeroRightType
    {
        none,
        itemInventory,
        heroStats,
    }

    private void _SetLeftDlg(HeroLeftType dialog)
    {
        leftArea.SetActive(dialog != HeroLeftType.none);
        // The model view and the UI 3D camera are visible only in the none layout, which also
        // resets the tabs to the first tab.
        heroModelDlg.gameObject.SetActive(dialog == HeroLeftType.none);
        if (dialog == HeroLeftType.none) { tabs.SetCurrentTab(0, true); }
		UI.UIManager.inst.ui3DCamera.gameObject.SetActive(dialog == HeroLeftType.none);

		leftStatDlg.gameObject.SetActive(dialog == HeroLeftType.heroStats);
        // Stats mode writes the production title; every other mode writes the item prompt, but
        // only when the label is assigned.
        if (dialog == HeroLeftType.heroStats)
        {
            leftFrameTitle.text = _leftStatText;
        }
        else if (leftFrameTitle != null)
        {
            leftFrameTitle.text = _leftItemText;
        }

        infoDlg.gameObject.SetActive(dialog == HeroLeftType.itemInfo);
        titleBar.SetActive(dialog == HeroLeftType.itemInfo);
    }

    private void _SetRightDlg(HeroRightType dialog)
    {
        rightArea.SetActive(dialog != HeroRightType.none);
        mainDlg.gameObject.SetActive(dialog == HeroRightType.none);
        // The none layout shows and refreshes the main panel, shows the tabs, and hides the
        // equipment grid and back button. Other layouts leave those three as they are.
        if (dialog == HeroRightType.none)
        {
            mainDlg.Fresh();
            tabs.gameObject.SetActive(true);
            equipmentGrid.SetActive(false);
            backButton.SetActive(false);
        }

        // The filter and its arrows appear only in the item inventory layout.
        equipmentFilter.gameObject.SetActive(dialog == HeroRightType.itemInventory);
        equipmentFilter.filterArrows.SetActive(dialog == HeroRightType.itemInventory);

		rightStatDlg.gameObject.SetActive(dialog == HeroRightType.heroStats);
        if (dialog == HeroRightType.heroStats)
        {
            rightFrameTitle.text = _rightStatText;
        }
    }

    public void SelectDefaultDlg()
    {
        SelectLeftArea(HeroLeftType.none);
        SelectRightArea(HeroRightType.none);
    }

    public void ClickStatistics()
    {
        // From stats this returns to the model view; from any other left layout it opens stats.
        if(_currentLeftType != HeroLeftType.heroStats)
        {
            SelectLeftArea(HeroLeftType.heroStats);
        }
        else
        {
			SelectLeftArea(HeroLeftType.none);
        }
    }

	public override void OnCreate(UIControler.UIParameter orgParam)
	{
		base.OnCreate(orgParam);
		Init();
	}

    public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen(null);
        SelectDefaultDlg();
	}

	public void CloseDlg()
	{
		UI.UIManager.inst.CloseDlg(null);
	}

	public void BackDlg()
	{
		UI.UIManager.inst.BackToPreDlg(null, null);
	}
}
