/*
 * Shows a city summary dialog. On show it focuses the city view on the selected building, then
 * fills a combat panel, four resource panels and the stronghold level from city data, building
 * config and CityManager totals. Each panel receives its values through a LabelBinder component as
 * positional strings. Tapping a panel opens the CityInfoDetail popup set to that panel's type.
 * While the dialog is shown it refills itself on every CityManager resource update, and it stops
 * listening on hide.
 */
using UnityEngine;
using UI;

/*
 * CityInfo is the dialog that provides details about the city given the current information from the server.
 * */

public class CityInfoDlg : Dialog
{
	public GameObject mCombatPanel;       
	public GameObject mFoodPanel;         
	public GameObject mWoodPanel;         
	public GameObject mSilverPanel;       
	public GameObject mOrePanel;          
	
	public UILabel    mStrongholdLevel;   
	public UIWidget	  mIcon;
	/// <summary>
	/// Zoom distance passed to FocusConstructionBuilding each time Show runs.
	/// </summary>
	public float 	  zoomFocusDis;

	[System.Serializable]
	public class DetailsCombatPanel
	{
		public UILabel        mTotalTroops;               
		public UILabel        mTotalMarches;              
		public UILabel        mTroopsPerMarch;            
		public UILabel        mMaxResourceLoad;           
	}
	public DetailsCombatPanel mDetailsCombatPanel = new DetailsCombatPanel();
	
	[System.Serializable]
	public class DetailsResourcePanel
	{
		public UILabel        mOverallIncome;             
		public UILabel        mUpKeep;                    
		public UILabel        mYouOwn;                    
		public UILabel        mCityCapacity;              
	}
	
	public DetailsResourcePanel mFoodResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mSilverResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mWoodResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mOreResourcePanel = new DetailsResourcePanel();
	
	public void Show()
	{
		// Needs a selected building controller. Show also runs on every resource update, so this
		// focus call is repeated each time.
		CitadelSystem.inst.FocusConstructionBuilding( BuildingController.mSelectedBuildingController.gameObject, mIcon, zoomFocusDis );
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );
		int strongholdLevel = CityManager.inst.GetHighestBuildingLevelFor( "stronghold");
		// The highest stronghold level picks the config row; its second benefit value is the march
		// count and its first is troops per march.
		BuildingInfo sInfo = ConfigManager.inst.DB_Building.GetData( "stronghold", strongholdLevel );
		
		string strongholdTroops = Utils.FormatThousands( DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId ).totalTroops.totalTroopsCount.ToString() );
		string marches = sInfo.Benefit_Value_2.ToString();
		string maxTroopsPerMarch = sInfo.Benefit_Value_1.ToString();
		string maxResourceLoad = city.totalTroops.totalLoad.ToString();
		
		// LabelBinder takes values by position, so the argument order must match the label order
		// on the panel: troops, marches, troops per march, then load.
		mCombatPanel.GetComponent<LabelBinder>().SetLabels(strongholdTroops,
		                                                   marches,
		                                                   maxTroopsPerMarch,
		                                                   maxResourceLoad );
		
		// Income is formatted from its own ToString, without the long cast used for owned amounts.
		string foodOverallIncome = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.FOOD).ToString() );
		string foodUpkeep = Utils.FormatThousands( city.totalTroops.totalUpkeep.ToString() );
		string foodOwn = Utils.FormatThousands( ((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD)).ToString() );
		string foodCityCapacity = Utils.FormatThousands( CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.FOOD).ToString() );
		mFoodPanel.GetComponent<LabelBinder>().SetLabels(foodOverallIncome, 
		                                                 foodUpkeep, 
		                                                 foodOwn, 
		                                                 foodCityCapacity);
		
		string woodOverallIncome = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.WOOD).ToString() );
		string woodOwn = Utils.FormatThousands( ((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD)).ToString() );
		string woodCityCapacity = Utils.FormatThousands( CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.WOOD).ToString() );
		// The wood, silver and ore panels get three values with no upkeep; only the food panel
		// gets four.
		mWoodPanel.GetComponent<LabelBinder>().SetLabels(woodOverallIncome,
		                                                 woodOwn,
		                                                 woodCityCapacity);
		
		string silverOverallIncome = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.SILVER).ToString() );
		string silverOwn = Utils.FormatThousands( ((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER)).ToString() );
		string silverCityCapacity = Utils.FormatThousands( CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.SILVER).ToString() );
		mSilverPanel.GetComponent<LabelBinder>().SetLabels(silverOverallIncome,
		                                                   silverOwn,
		                                                   silverCityCapacity);
		
		string oreOverallIncome = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.ORE).ToString() );
		string oreOwn = Utils.FormatThousands( ((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE)).ToString() );
		string oreCityCapacity = Utils.FormatThousands( CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.ORE).ToString() );
		mOrePanel.GetComponent<LabelBinder>().SetLabels( oreOverallIncome,
		                                                 oreOwn,
		                                                 oreCityCapacity);
		
		// The NGUI color tag greys the suffix, so level 12 shows as "LV. 12" followed by a grey
		// "/30".
		mStrongholdLevel.text = string.Format( "LV. {0}[aaaaaa]/30", strongholdLevel);
	}
	
	/// <summary>
	/// Each panel button opens the same popup name with a different DLGType, which the popup reads
	/// in its OnShow.
	/// </summary>
	public void OnCombatPanelPressed()
	{
		UIManager.inst.OpenPopup("CityInfoDetail",
			new CityInfoDetailDlg.Parameter(){ type=CityInfoDetailDlg.DLGType.combat });
	}
	
	public void OnFoodPanelPressed()
	{
		UIManager.inst.OpenPopup("CityInfoDetail",
			new CityInfoDetailDlg.Parameter(){ type=CityInfoDetailDlg.DLGType.food });
	}
	
	public void OnWoodPanelPressed()
	{
		UIManager.inst.OpenPopup("CityInfoDetail",
			new CityInfoDetailDlg.Parameter(){ type=CityInfoDetailDlg.DLGType.wood });
	}
	
	public void OnSilverPanelPressed()
	{
		UIManager.inst.OpenPopup("CityInfoDetail",
			new CityInfoDetailDlg.Parameter(){ type=CityInfoDetailDlg.DLGType.silver });
	}
	
	public void OnOrePanelPressed()
	{
		UIManager.inst.OpenPopup("CityInfoDetail",
			new CityInfoDetailDlg.Parameter(){ type=CityInfoDetailDlg.DLGType.ore });
	}
	
    /// <summary>
    /// This dialog closes through CloseDlg, while the detail popup uses CloseTopPopup.
    /// </summary>
    public void OnBackBtnPressed()
    {
		UIManager.inst.CloseDlg();
    }
	
	private void OnResourcesUpdated( long food, long wood, long silver, long ore, long gold )
	{
		Show();
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow( orgParam );
		Show();
		// Subscribed after the first fill and removed in OnHide, so updates refresh the panels
		// only while the dialog is shown.
		CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
	}
	public override void OnHide( UIControler.UIParameter orgParam )
	{
		base.OnHide( orgParam );
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
	}
}
