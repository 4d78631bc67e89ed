/*
 * Fills a popup with combat detail or per-resource detail for the player's city, and picks the
 * page from the Parameter passed to OnShow. OnShow stores that type and calls Show. Show first
 * destroys the rows spawned by the previous fill, then routes to one Fill method. Each Fill method
 * toggles panels, writes labels from city data, building config and local benefits, and spawns
 * list rows by cloning template prefabs. Spawned rows are tracked in the building and hospital
 * lists so that Reset can destroy them through PrefabManagerEx. While the popup is shown it
 * listens to CityManager resource updates and refills itself on each one, and OnHide clears the
 * rows and stops listening.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;
using System.Linq;
using UI;

/*
 * CityInfoDetail is Popup class that controls the Resource and Combat detail panels that show production, consumption, capacity, etc.
 *    Callers should set the Parameter's type to the specific panel they're looking for and call the popup.
 * **/

public class CityInfoDetailDlg : Popup
{
	/// <summary>
	/// Selects which page Show fills; the value comes from Parameter.type and is kept in dt.
	/// </summary>
	public enum DLGType
	{
		combat,
		food,
		wood,
		ore,
		silver,
	}
	public GameObject mCombatPanel;       
	public GameObject mFoodPanel;         
	public GameObject mWoodPanel;         
	public GameObject mSilverPanel;       
	public GameObject mOrePanel;          
	public GameObject mHospitalPanel;
	public GameObject mResDetailPanel;     
	
	public UIScrollView combatScrollView;
	public UIScrollView foodScrollView;
	public UIScrollView otherResScrollView;
	
	[System.Serializable]
	public class CombatBonuses
	{
		public UILabel        	mTotalTroops;           
		public UILabel        	mTroopMarches;          
		public UILabel        	mTroopsPerMarch;        
		public UILabel        	mMaxResourceLoad;       
		public UILabel        	mUpKeep;                
		public UILabel        	mTraps;                 
		public UILabel        	mWallTrapCapacity;      
		public UILabel        	mReinforcement;         
		public UILabel			mHospitalized;
	}
	/// <summary>
	/// Label set for the combat page; it is serializable so its fields can be wired in the
	/// Inspector.
	/// </summary>
	public CombatBonuses mCombatBonuses = new CombatBonuses();
	
	[System.Serializable]
	public class MyHospital
	{
		public UILabel        		mWounded;
		
		public UITable				mHospitalTable;
		/// <summary>
		/// Template row; clones are placed under its parent, starting at its local Y and stepping
		/// down by its widget height.
		/// </summary>
		public GameObject			mTroopItemPrefab;
		
		/// <summary>
		/// Rows spawned for wounded troop types, hidden from the Inspector because they are filled
		/// at runtime and emptied by Reset.
		/// </summary>
		[HideInInspector]
		public List<GameObject> 	mTroopInfo = new List<GameObject>();
	}
	public MyHospital mMyHospital = new MyHospital();
	
	[System.Serializable]
	public class ResourcesSubPage
	{
		public UISprite			mResourceIcon;
		public UILabel        	mTitle;                 
		public UILabel        	mSubTitle;              
		public UILabel        	mOwnedTitle;            
		public UILabel        	mOverallIncome;         
		public UILabel        	mYouOwn;                
		public UILabel        	mCityCapacity;          
		public UILabel        	mUpKeep;                
		public UILabel        	mVIPResouceBonus;       
		public UILabel        	mHeroResourceBonus;     
		public UILabel        	mItemResourceBonus;     
		public UILabel        	mResearchBonus;         
		public UILabel        	mTotalBonus;            
		public GameObject		mResourceBuildingPrefab;
		
		/// <summary>
		/// Rows spawned by PropergateBuildingList; Reset destroys and clears them before every
		/// refill.
		/// </summary>
		[HideInInspector]
		public List<GameObject> mBuildingItems = new List<GameObject>();
	}	
	/// <summary>
	/// Food page labels; the wood, ore and silver pages share mOtherResourcesSubPage, whose title,
	/// subtitle and icon are rewritten for each resource.
	/// </summary>
	public ResourcesSubPage mResourcesSubPage = new ResourcesSubPage();
	public ResourcesSubPage mOtherResourcesSubPage = new ResourcesSubPage();
	
	/// <summary>
	/// Passed to OnShow, where the parameter is cast to this class, so any other parameter type
	/// throws there.
	/// </summary>
	public class Parameter : Popup.PopupParameter 
	{
		public CityInfoDetailDlg.DLGType type;
	}
	/// <summary>
	/// Page type saved from the last OnShow so that Show can refill the same page when resources
	/// update.
	/// </summary>
	private CityInfoDetailDlg.DLGType dt;
	
	public void Show()
	{
		// Reset runs first so rows from the previous fill are destroyed; without it each refill
		// would add a fresh set of rows on top of the old ones.
		Reset();
		
		// There is no default branch, so a type outside the five cases leaves the rows cleared and
		// the labels unchanged.
		switch( dt )
		{
			case DLGType.combat:
				FillCombatData();
				break;
			case DLGType.food:
				FillFoodData();
				break;
			case DLGType.wood:
				FillWoodData();
				break;
			case DLGType.ore:
				FillOreData();
				break;
			case DLGType.silver:
				FillSilverData();
				break;
		}
	}
	
	/// <summary>
	/// Combat page: shows the combat and hospital panels, hides the resource detail panel, and
	/// fills the troop, march, trap, upkeep, reinforcement and wounded figures.
	/// </summary>
	public void FillCombatData()
	{
		mCombatPanel.SetActive( true );       
		mFoodPanel.SetActive(false);         
		mWoodPanel.SetActive(false);         
		mHospitalPanel.SetActive(true);
		mResDetailPanel.SetActive(false); 
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );
		// Uses the highest stronghold level in the city to look up its config row; that row's
		// second benefit value is shown as the march count and its first as troops per march.
		int strongholdLevel = CityManager.inst.GetHighestBuildingLevelFor( "stronghold");
		BuildingInfo strongholdInfo = ConfigManager.inst.DB_Building.GetData( "stronghold", strongholdLevel );
		
		mCombatBonuses.mTotalTroops.text = Utils.FormatThousands( DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId ).totalTroops.totalTroopsCount.ToString() );
		mCombatBonuses.mTroopMarches.text = strongholdInfo.Benefit_Value_2.ToString();
		mCombatBonuses.mTroopsPerMarch.text = strongholdInfo.Benefit_Value_1.ToString();
		mCombatBonuses.mMaxResourceLoad.text = city.totalTroops.totalLoad.ToString();
		
		int wallLevel = CityManager.inst.GetHighestBuildingLevelFor( "walls");
		BuildingInfo wallInfo = ConfigManager.inst.DB_Building.GetData( "walls", wallLevel );
		// Trap capacity is the wall's second benefit value passed through Property.EffectiveValue
		// together with its benefit ID, so effects tied to that ID adjust the base value.
		double totalWallTrapCapacity = Property.EffectiveValue( wallInfo.Benefit_Value_2, wallInfo.Benefit_ID_2, 0, Effect.ConditionType.all );
		long traps = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId ).totalTroops.totalTrapsCount;
		mCombatBonuses.mTraps.text = Utils.FormatThousands( traps.ToString() );
		mCombatBonuses.mWallTrapCapacity.text = Utils.FormatThousands(totalWallTrapCapacity.ToString());
		
		mCombatBonuses.mUpKeep.text = Utils.FormatThousands(city.totalTroops.totalUpkeep.ToString());
		
		// Sums troop counts over every reinforce march target and skips IDs whose lookup returns
		// null; for example, marches of 500 and 1200 troops give 1700, and an empty list gives 0.
		List<long> reinforceTargetList = DB.DBManager.inst.DB_March.GetTargetListByType(DB.MarchData.MarchType.reinforce);
		int reinforcementCount = 0;
		foreach( long targetId in reinforceTargetList )
		{
			DB.MarchData march = DB.DBManager.inst.DB_March.Get(targetId);
			if( march != null )
				reinforcementCount += march.troopsInfo.totalCount;
		}
		mCombatBonuses.mReinforcement.text = Utils.ConvertNumberToNormalString( reinforcementCount );
		
		// Rows start at the template's local Y, and each next row moves down by the template's
		// widget height; a template at Y 0 with height 40 puts rows at 0, -40 and -80.
		float y = mMyHospital.mTroopItemPrefab.transform.localPosition.y;
		float height = mMyHospital.mTroopItemPrefab.GetComponent<UIWidget>().height; // given each item is the same height
		GameObject troopItemPrefab = mMyHospital.mTroopItemPrefab;
		
		// fill in the troop details from my hospital
		foreach( KeyValuePair<string, DB.CityHealingTroopInfo> troop in city.hospitalTroops.healingTroops ) 
		{
			// Troop types with a total wounded count of zero get no row.
			long woundedCount = city.hospitalTroops.GetTotalCount( troop.Key );
			if ( woundedCount==0 )
				continue;
			
			Unit_StatisticsInfo unitStats = ConfigManager.inst.DB_Unit_Statistics.GetData( troop.Key );
			
			// The clone goes under the template's parent and is activated explicitly. Its position
			// is copied from the template before its Y is overwritten with the running offset.
			GameObject troopUIItem = PrefabManagerEx.Instance.Spawn( troopItemPrefab, troopItemPrefab.transform.parent);
			troopUIItem.SetActive(true);
			troopUIItem.transform.localPosition = troopItemPrefab.transform.localPosition;
			troopUIItem.SetLPY(y);
			y -= height;
			
			StrongholdInfoHospitalItem item = troopUIItem.GetComponent<StrongholdInfoHospitalItem>();
			item.SetDetails(ScriptLocalization.Get(unitStats.Troop_Name_LOC_ID, true) + ":", woundedCount);
			// Tracked so that Reset destroys it on the next Show or on hide.
			mMyHospital.mTroopInfo.Add( troopUIItem );
		}
		
		// The hospitalized label on the combat page and the wounded label on the hospital panel
		// both show the same hospital total.
		mCombatBonuses.mHospitalized.text = Utils.FormatThousands( city.hospitalTroops.totalTroopsCount.ToString() );
		mMyHospital.mWounded.text = Utils.FormatThousands( city.hospitalTroops.totalTroopsCount.ToString() );
	}
	
	/// <summary>
	/// Food page: fills mResourcesSubPage, and it is the only resource page that writes troop
	/// upkeep.
	/// </summary>
	public void FillFoodData()
	{
		mCombatPanel.SetActive( false );       
		mFoodPanel.SetActive( true );         
		mWoodPanel.SetActive(false);         
		mHospitalPanel.SetActive(false);
		mResDetailPanel.SetActive(true); 
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );

		// The cast to long drops any fraction before grouping, so 1234.9 food is displayed as 1234
		// with thousands grouping.
		mResourcesSubPage.mYouOwn.text = Utils.FormatThousands(((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.FOOD)).ToString());
		// Upkeep is wrapped in NGUI color markup: [D00000] turns the text red and [-] restores the
		// previous color.
		mResourcesSubPage.mUpKeep.text = string.Format("[D00000]{0}[-]", Utils.FormatThousands(city.totalTroops.totalUpkeep.ToString()));
		mResourcesSubPage.mOverallIncome.text = Utils.FormatThousands(((long)CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.FOOD)).ToString());
		mResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.FOOD).ToString());
		
		// Each bonus is a fraction turned into a percent by multiplying by 100 and concatenating,
		// so a total of 0.25 prints as 25% and 0.125 as 12.5%, with no rounding applied.
		DB.BenefitInfo benefit = DB.DBManager.inst.DB_Local_Benefit.Get( "prop_food_generation_percent" );
		mResourcesSubPage.mVIPResouceBonus.text = ( benefit.vip.value * 100 )+"%";
		mResourcesSubPage.mHeroResourceBonus.text = ( benefit.GetHeroBenefit() * 100 )+"%";
		mResourcesSubPage.mItemResourceBonus.text = ( benefit.GetItemBenefit() * 100 )+"%";
		mResourcesSubPage.mResearchBonus.text = ( benefit.research.value * 100 )+"%";
		mResourcesSubPage.mTotalBonus.text = ( benefit.total * 100 )+"%";
		
		PropergateBuildingList( "farm" );
	}

	/// <summary>
	/// Wood page: rewrites the shared page's localized titles and icon before the values, then
	/// lists lumber mills.
	/// </summary>
	public void FillWoodData()
    {
		mCombatPanel.SetActive( false );       
		mFoodPanel.SetActive( false );         
		mWoodPanel.SetActive( true );         
		mHospitalPanel.SetActive(false);            
		mResDetailPanel.SetActive(true); 
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );
		
		mOtherResourcesSubPage.mTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_wood_bonuses_name" );
		mOtherResourcesSubPage.mSubTitle.text = Utils.XLAT( "stronghold_cityinfo_all_current_wood_bonuses" );
		mOtherResourcesSubPage.mOwnedTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_sawmills_owned" );
		
		// The icon sprite name comes from the lookup table, so the shared page shows the matching
		// resource.
		mOtherResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("wood");
		
		mOtherResourcesSubPage.mYouOwn.text = Utils.FormatThousands(((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.WOOD)).ToString());
		mOtherResourcesSubPage.mOverallIncome.text = Utils.FormatThousands(((long)CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.WOOD)).ToString());
		mOtherResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.WOOD).ToString());
		
		DB.BenefitInfo benefit = DB.DBManager.inst.DB_Local_Benefit.Get( "prop_wood_generation_percent" );
		mOtherResourcesSubPage.mVIPResouceBonus.text = ( benefit.vip.value * 100 )+"%";
		mOtherResourcesSubPage.mHeroResourceBonus.text = ( benefit.GetHeroBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mItemResourceBonus.text = ( benefit.GetItemBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mResearchBonus.text = ( benefit.research.value * 100 )+"%";
		mOtherResourcesSubPage.mTotalBonus.text = ( benefit.total * 100 )+"%";
		
		PropergateBuildingList( "lumber_mill" );
    }
	
	/// <summary>
	/// Silver page: same steps as the wood page, using silver keys and listing houses.
	/// </summary>
	public void FillSilverData()
    {
		mCombatPanel.SetActive( false );       
		mFoodPanel.SetActive( false );         
		mWoodPanel.SetActive( true );         
		mHospitalPanel.SetActive(false);
		mResDetailPanel.SetActive(true); 
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );
		
		mOtherResourcesSubPage.mTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_silver_bonuses_name" );
		mOtherResourcesSubPage.mSubTitle.text = Utils.XLAT( "stronghold_cityinfo_all_current_silver_bonuses" );
		mOtherResourcesSubPage.mOwnedTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_houses_owned" );
		
		mOtherResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("silver");
		
		mOtherResourcesSubPage.mYouOwn.text = Utils.FormatThousands(((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.SILVER)).ToString());
		mOtherResourcesSubPage.mOverallIncome.text = Utils.FormatThousands(((long)CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.SILVER)).ToString());
		mOtherResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.SILVER).ToString());
		
		DB.BenefitInfo benefit = DB.DBManager.inst.DB_Local_Benefit.Get( "prop_silver_generation_percent" );
		mOtherResourcesSubPage.mVIPResouceBonus.text = ( benefit.vip.value * 100 )+"%";
		mOtherResourcesSubPage.mHeroResourceBonus.text = ( benefit.GetHeroBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mItemResourceBonus.text = ( benefit.GetItemBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mResearchBonus.text = ( benefit.research.value * 100 )+"%";
		mOtherResourcesSubPage.mTotalBonus.text = ( benefit.total * 100 )+"%";

		PropergateBuildingList( "house" );
    }
	
	/// <summary>
	/// Ore page: same steps as the wood page, using ore keys and listing mines.
	/// </summary>
	public void FillOreData()
    {
		mCombatPanel.SetActive( false );       
		mFoodPanel.SetActive( false );         
		mWoodPanel.SetActive( true );         
		mHospitalPanel.SetActive(false);
		mResDetailPanel.SetActive(true); 
		
		DB.CityData city = DB.DBManager.inst.DB_City.Get( PlayerData.inst.cityId );

		mOtherResourcesSubPage.mTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_ore_bonuses_name" );
		mOtherResourcesSubPage.mSubTitle.text = Utils.XLAT( "stronghold_cityinfo_all_current_ore_bonuses" );
		mOtherResourcesSubPage.mOwnedTitle.text = Utils.XLAT( "stronghold_cityinfo_uppercase_mines_owned" );
		
		mOtherResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("ore");
		
		mOtherResourcesSubPage.mYouOwn.text = Utils.FormatThousands(((long)city.resources.GetCurrentResource(DB.CityResourceInfo.ResourceType.ORE)).ToString());
		mOtherResourcesSubPage.mOverallIncome.text = Utils.FormatThousands(((long)CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.ORE)).ToString());
		mOtherResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.ORE).ToString());
		
		DB.BenefitInfo benefit = DB.DBManager.inst.DB_Local_Benefit.Get( "prop_ore_generation_percent" );
		mOtherResourcesSubPage.mVIPResouceBonus.text = ( benefit.vip.value * 100 )+"%";
		mOtherResourcesSubPage.mHeroResourceBonus.text = ( benefit.GetHeroBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mItemResourceBonus.text = ( benefit.GetItemBenefit() * 100 )+"%";
		mOtherResourcesSubPage.mResearchBonus.text = ( benefit.research.value * 100 )+"%";
		mOtherResourcesSubPage.mTotalBonus.text = ( benefit.total * 100 )+"%";

		PropergateBuildingList( "mine" );
    }
	
	/// <summary>
	/// Spawns one row per level entry for the given building type. The foreach casts each ArrayList
	/// element to StrongholdInfoDlg.BuildingLevelInfo, so an element of any other type throws.
	/// </summary>
	public void PropergateBuildingList( string buildingType )
	{
		// fill in the resource details from each building of type
		ArrayList list = new ArrayList();
		// CityManager fills the list passed in; an empty result spawns no rows.
		CityManager.inst.GetBuildingLevelDataOfType( buildingType, list );
		float y = mResourcesSubPage.mResourceBuildingPrefab.transform.localPosition.y;
		Vector3 pos = mResourcesSubPage.mResourceBuildingPrefab.transform.localPosition;
		y = pos.y;
		// Rows stack downward from the template's Y by this height, in the same way as the
		// hospital rows.
		float height = mResourcesSubPage.mResourceBuildingPrefab.GetComponent<UIWidget>().height; // given each item is the same height
		GameObject farmPrefab = mResourcesSubPage.mResourceBuildingPrefab;
		
		foreach( StrongholdInfoDlg.BuildingLevelInfo levelInfo in list )
		{
			GameObject buildingItem = PrefabManagerEx.Instance.Spawn( farmPrefab, farmPrefab.transform.parent);
			buildingItem.SetActive(true);
			buildingItem.transform.localPosition = farmPrefab.transform.localPosition;
			buildingItem.SetLPY(y);
			y -= height;
			
			BuildInfoResourceStatItem item = buildingItem.GetComponent<BuildInfoResourceStatItem>();
			// The row shows the localized text for the building name plus "_name", with that
			// building's production rate and level.
			item.SetDetails( Utils.XLAT( levelInfo.mName+"_name"), levelInfo.mProductionRate, levelInfo.mLevel );
			// Every resource page tracks its rows in the food sub-page list, which is the list
			// Reset clears.
			mResourcesSubPage.mBuildingItems.Add(buildingItem);
		}
	}

    /// <summary>
    /// Closes the topmost popup through UIManager.
    /// </summary>
    public void OnCloseBtnPressed()
    {
        UIManager.inst.CloseTopPopup();
    }
	
	/// <summary>
	/// Ignores the amounts passed in and rebuilds the current page from the data stores.
	/// </summary>
	private void OnResourcesUpdated( long food, long wood, long silver, long ore, long gold )
	{
		Show();
	}
	
	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow( orgParam );

		// The page type is stored before Show so that Show and later refreshes use it; a null or
		// wrongly typed parameter fails here.
		dt = ((Parameter)orgParam).type;
		Init();
		Show();
		
		// Subscribed after the first fill and removed in OnHide. Because it is a C# event, each
		// OnShow without a matching OnHide adds another handler.
		CityManager.inst.onResourcesUpdated += OnResourcesUpdated;
	}
	
	private void Init()
	{

	}
	
	/// <summary>
	/// Destroys the spawned rows in reverse order through PrefabManagerEx, then empties both lists
	/// so a later Reset does not destroy them again.
	/// </summary>
	private void Reset()
	{
		for( int i = mResourcesSubPage.mBuildingItems.Count - 1; i >= 0; i-- )
			PrefabManagerEx.Instance.Destroy( mResourcesSubPage.mBuildingItems[i] );
		mResourcesSubPage.mBuildingItems.Clear();
		
		for( int i = mMyHospital.mTroopInfo.Count - 1; i >= 0; i-- )
			PrefabManagerEx.Instance.Destroy( mMyHospital.mTroopInfo[i] );
		mMyHospital.mTroopInfo.Clear();
	}
	
	public override void OnHide( UIControler.UIParameter orgParam )
	{
		base.OnHide( orgParam );
		// Clears the spawned rows so that none remain while the popup is hidden.
		Reset();
		
		CityManager.inst.onResourcesUpdated -= OnResourcesUpdated;
	}
}
