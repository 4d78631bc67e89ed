/*
 * Drives the stronghold information dialog: OnOpen calls Show, which builds the per-level
 * stronghold rows and the urban and rural building lists, then fills the city, combat and resource
 * panels and the level icon. The button handlers swap which page GameObject is active. The combat
 * and resource handlers refill their page on each press, and the four resource handlers share one
 * sub page and PropergateBuildingList. Created rows are kept in items and
 * mResourcesSubPage.mBuildingItems so each rebuild destroys the previous set first. Show
 * subscribes OnCityRenamed to the engine rename event, and OnCloseBtnPressed removes it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DB;
using KingdomDefinitions = KingdomDefinition;

public class StrongholdInfoDlg : UI.Dialog {
	//TopLevel items
	public UILabel mRunesLabel, mSilverLabel;
	
	//Page to change
	public GameObject mCombatPage, mDetailsPage, mOverviewPage, mResourcesPage, mBuildingsPage;
	
	/// <summary>
	/// Labels of the combat page, filled by OnCombatPanelPressed; being Serializable lets the
	/// Inspector assign them as one nested group.
	/// </summary>
	[System.Serializable]
	public class CombatBonuses{
		
		//The outputs
		public UILabel mTotalTroops, mTroopMarches, mTroopsPerMarch, mMaxResourceLoad; //Recruit Troops At Stronghold
		
		//Upkeep
		public UILabel mUpKeep;
		
		//Traps
		public UILabel mTraps, mWallTrapCapacity; //Building Traps At Walls 
		
		public UILabel mReinforcement;
		public UILabel mHospitalized; //Hospitalized Troops
	}
	public CombatBonuses mCombatBonuses = new CombatBonuses();
	
	/// <summary>
	/// Hospital part of the combat page: OnCombatPanelPressed destroys and clears the objects
	/// cached in mTroopInfo, repositions mHospitalTable and writes the wounded count.
	/// </summary>
	[System.Serializable]
	public class MyHospital{
		
		//Temp object cache
		[HideInInspector]
		public ArrayList mTroopInfo = new ArrayList();
		public GameObject mTroopItemPrefab;
		
		public UILabel mWounded;
		public UITable mHospitalTable;
		
	}
	public MyHospital mMyHospital = new MyHospital();

	//Show the details
	public void Show()
	{
		//Reset the tabs
		mBuildingsPage.SetActive(false);
		mOverviewPage.SetActive(false);
		// Show always lands on the details page; the overview and buildings pages are hidden here,
		// but the combat and resources pages keep whatever state they had.
		mDetailsPage.SetActive(true);
		
		//Set the defaults
		Vector3 pos = mBuildingStatsItemPrefab.transform.localPosition;
		// Rows stack downward from the prefab's own local y, one prefab height apart: with y = 0
		// and height 40, levels 1, 2 and 3 land at 0, -40 and -80.
		float y = pos.y,
		height = mBuildingStatsItemPrefab.GetComponent<UIWidget>().height;
		
		//Clean up
		foreach (GameObject go in items)
		{ Destroy(go); }
		// The rows built by the previous Show were destroyed just above; emptying the list keeps
		// it holding only the rows built below.
		items.Clear();
		
		//Commence the bindings
		for( int x = 1; x <= 30; x++)
		{
			// Reads the config rows keyed stronghold_1 through stronghold_30, one per level; the
			// bound of 30 matches the /30 maximum written to the level labels further down.
			string key = "stronghold_" + x.ToString();
			BuildingInfo building_data = ConfigManager.inst.DB_Building.GetData(key);
			
			GameObject go = Utils.DuplicateGOB(mBuildingStatsItemPrefab);
			go.SetActive(true);
			Utils.SetLPY(go, y);
			y -= height;
			
			// Benefit_Value_1 and Benefit_Value_2 are cast to int and handed to the row as its
			// production rate and capacity, with the level number as its name.
			int productionRate = (int)building_data.Benefit_Value_1;
			int capacity = (int)building_data.Benefit_Value_2;
			
			go.GetComponent<BuildInfoResourceStatItem>().SetDetails(x.ToString(), productionRate, capacity);
			
			items.Add(go);
		}
		
		//Get all of the urban building details
		ArrayList urbanBuildingInfo = new ArrayList();
		// GetBuildingLevelData takes the rural list first and the urban list second; the loops
		// below cast every element to BuildingLevelInfo.
		ArrayList ruralBuildingInfo = new ArrayList();
		//Pass it the building levle
		CityManager.inst.GetBuildingLevelData(ruralBuildingInfo, urbanBuildingInfo);
		
		//Fill out the description of the buildings that are below.
		mBuildingItemHeaderPrefab.GetComponent<LabelBinder>().SetLabels(new object[] { Utils.XLAT("id_strongholdinfo_uppercase_urban_buildings") });
		
		//Fill out the sub-items.
		Vector3 ps = mBuildingItemPrefab.transform.localPosition;
		// The urban header is the header prefab relabelled in place rather than a copy, so it
		// never enters items and is never destroyed; urban rows start at the row prefab's own y,
		// independent of the stats rows above.
		float  ys = ps.y,
		heights = mBuildingItemPrefab.GetComponent<UIWidget>().height;
		foreach(StrongholdInfoDlg.BuildingLevelInfo bli in urbanBuildingInfo)
		{
			GameObject go = Utils.DuplicateGOB(mBuildingItemPrefab);
			Utils.SetLPY(go, ys);
			ys -= heights;
			go.SetActive(true);
			
			StrongholdBuildingInfoItem sb = go.GetComponent<StrongholdBuildingInfoItem>();
			// Each name is passed through Utils.XLAT before display, and mLevel goes out as the
			// row's level.
			sb.SetDetails(Utils.XLAT(bli.mName), bli.mLevel);
			items.Add(go);
		}
		
		//Fill out the rural building descriptions.
		ys -= 100f;
		// A fixed 100-unit gap after the last urban row separates the sections; the rural header
		// is a copy of the header prefab placed at that y, and the rural rows continue below its
		// height.
		GameObject godd = Utils.DuplicateGOB(mBuildingItemHeaderPrefab);
		godd.GetComponent<LabelBinder>().SetLabels(new object[] { Utils.XLAT("id_strongholdinfo_uppercase_rural_buildings") });
		Utils.SetLPY(godd, ys);
		ys -= godd.GetComponent<UIWidget>().height;
		// Unlike the urban header, this copy is added to items, so the next Show destroys it.
		items.Add(godd);
		
		//Fill out the rural items
		foreach(StrongholdInfoDlg.BuildingLevelInfo bli in ruralBuildingInfo)
		{
			GameObject go = Utils.DuplicateGOB(mBuildingItemPrefab);
			Utils.SetLPY(go, ys);
			ys -= heights;
			go.SetActive(true);

			StrongholdBuildingInfoItem sb = go.GetComponent<StrongholdBuildingInfoItem>();
			sb.SetDetails(Utils.XLAT(bli.mName), bli.mLevel);
			items.Add(go);
		}

		//City Panel
		string city = "[aaaaaa]K:[cc0000] " + CityManager.inst.Location.K.ToString();
		// The location text alternates bracketed hex colour codes, grey before each K, X and Y
		// label and red before its value.
		city += " [aaaaaa]X:[cc0000] " + CityManager.inst.Location.X.ToString();
		city += " [aaaaaa]Y:[cc0000] " + CityManager.inst.Location.Y.ToString();
		
		// Record for the player's current city; the combat and resource panels below read its
		// troop, trap and upkeep totals.
		CityData city_data = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);

		// The kingdom name is looked up in the kingdom definitions by the kingdom number as a
		// string, then translated.
		mCityPanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
			Utils.XLAT("City Name") + ": [aaaaaa]" + CityManager.inst.GetName(),
			Utils.XLAT ("Kingdom") + ": [aaaaaa]" + Utils.XLAT(ConfigManager.inst.DB_KingdomDefinitions[CityManager.inst.Location.K.ToString()].Name),
			Utils.XLAT("Location") + ": [aaaaaa]" + city);

		//Figure out all of the troops the player has in march.
		List<long> reinforced_march_troops = DBManager.inst.DB_March.GetTargetListByType(DB.MarchData.MarchType.reinforce);
		// Every value the march table returns for reinforce marches is cast to int and summed;
		// values 300 and 200 give 500.
		int total_reinforced_troops = 0;
		foreach(long dValue in reinforced_march_troops)
		{ total_reinforced_troops += (int)dValue; }
			
		//Combat Panel
		long total_own = city_data.cityTroops.totalTroopsCount + city_data.cityTroops.totalTrapsCount + total_reinforced_troops;
		// Total Troops adds that reinforcement sum to the city's own troops and traps, while You
		// Own leaves it out: 1000 troops, 200 traps and 500 reinforcing give 1700 and 1200.
		long total_mine = city_data.cityTroops.totalTroopsCount + city_data.cityTroops.totalTrapsCount;
		
		mCombatPanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
		"Total Troops: [aaaaaa]" + Utils.ConvertNumberToNormalString(total_own),
		"Upkeep: [cc0000]" + Utils.ConvertNumberToNormalString(city_data.resources.totalUpkeepsInSecond),
		"You Own: [aaaaaa]" + Utils.ConvertNumberToNormalString(total_mine));
		                                                                                                                                       
		// Each resource panel gets three lines: overall income from CityManager, upkeep, then the
		// amount currently held; the food panel's upkeep is the city's total upkeep per second.
		mFoodPanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
			"Overall Income: [aaaaaa]" + Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.FOOD).ToString()),
			"Upkeep: [cc0000]" + Utils.FormatThousands( city_data.resources.totalUpkeepsInSecond.ToString()), 
			"You Own: [aaaaaa]" + Utils.FormatThousands( city_data.resources.GetCurrentResource(CityResourceInfo.ResourceType.FOOD).ToString()));
		
		mWoodPanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
			"Overall Income: [aaaaaa]" + Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.WOOD).ToString() ),
			"Upkeep: [cc0000]" + "???",
			"You Own: [aaaaaa]" + Utils.FormatThousands(city_data.resources.GetCurrentResource(CityResourceInfo.ResourceType.WOOD).ToString()) );
		
		mSilverPanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
			"Overall Income: [aaaaaa]" + Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.SILVER).ToString() ),
			"Upkeep: [cc0000]" + "???",
			"You Own: [aaaaaa]" + Utils.FormatThousands( city_data.resources.GetCurrentResource(CityResourceInfo.ResourceType.SILVER).ToString() ) );
		
		mOrePanel.GetComponent<StrongholdMainPanelItem>().SetDetails(
			"Overall Income: [aaaaaa]" + Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.ORE).ToString() ),
			"Upkeep: [cc0000]" + "???",
			"You Own: [aaaaaa]" + Utils.FormatThousands( city_data.resources.GetCurrentResource(CityResourceInfo.ResourceType.ORE).ToString()) );

		//Populate the data out for the details page
		
		//Total Troops
		mDetailsCombatPanel.mTotalTroops.text = "Total Troops: " + Utils.FormatThousands(city_data.cityTroops.totalTroopsCount.ToString());
		
		//Stronghold Level
		int highest_city_level = CityManager.inst.GetHighestBuildingLevelFor("stronghold") ;
		// The highest stronghold level goes to both the details and the overview label, shown
		// against a maximum of 30.
		mStrongholdLevel.text = string.Format("LV. {0}[aaaaaa]/30", highest_city_level);
		mOverviewStrongholdLevel.text = string.Format("LV. {0}[aaaaaa]/30", highest_city_level);
		
		//Overview Page
		int level = CityManager.inst.GetIconLevelFromBuildingLevel(highest_city_level, null);
		// The texture key uses the icon level returned for the building level, not the building
		// level itself; an icon level of 3 gives stronghold_l3 and the path
		// Texture/Buildings/stronghold_l3.
		string city_key = "stronghold_l" + level.ToString();
		//Out all of the data in the frame.
		BuilderFactory.Instance.HandyBuild(mIcon, "Texture/Buildings/" + city_key, null, true, false, string.Empty);
		// The icon widget is resized to the width and height CityBuildingDims gives for the same
		// key.
		int w = 0, h = 0;
		CityBuildingDims.Get(city_key, out w, out h);
		mIcon.width = w;
		mIcon.height = h;
		
		//Listen to the city renamed event
		GameEngine.Instance.events.OnCityRenamed += OnCityRenamed;
	}
	
	//Update the states
	private void OnTabSelected(int selectedTab)
	{
		//Switch the tabs back accoring to what is ahppening.
		switch(selectedTab)
		{
			// Tab 0 shows only the overview page and tab 1 only the details page among these four;
			// any other index changes nothing, and the buildings page is never touched here.
			case 0: //Show the stats page
				mOverviewPage.SetActive(true);
				mDetailsPage.SetActive(false);
				mResourcesPage.SetActive(false);
				mCombatPage.SetActive(false);
				break;
				
			case 1: //Show the details page.
				mDetailsPage.SetActive(true);
				mOverviewPage.SetActive(false);
				mCombatPage.SetActive(false);
				mResourcesPage.SetActive(false);
				break;
		}
	}

	//Change City Name
	public void OnChangeCityNameBtnPressed ()
	{
	}

	//Combat Panel Btn Pressed - Shows the city combat details
	public void OnCombatPanelPressed()
	{
		//Show the combat page only
		mDetailsPage.SetActive(false);
		// The combat page replaces the details page; the remaining pages keep their state.
		mCombatPage.SetActive(true);

		//Default text out
		CityData current_city = DBManager.inst.DB_City.Get(PlayerData.inst.cityId);
		int highest_city_level = CityManager.inst.GetHighestBuildingLevelFor("stronghold") ;		
		// Config for the stronghold at its highest built level: Benefit_Value_2 fills the march
		// count and Benefit_Value_1 the troops per march.
		BuildingInfo bdata = ConfigManager.inst.DB_Building.GetData("stronghold", highest_city_level);
		
		mCombatBonuses.mTotalTroops.text = Utils.FormatThousands(DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.totalTroopsCount.ToString());
		mCombatBonuses.mTroopMarches.text = bdata.Benefit_Value_2.ToString(); 
		mCombatBonuses.mTroopsPerMarch.text = bdata.Benefit_Value_1.ToString(); 
		
		//The walls
		int wallLevel = CityManager.inst.GetHighestBuildingLevelFor("walls");
		// Trap capacity is Benefit_Value_1 of the walls config at the walls' highest level, shown
		// next to the city's current trap count.
		double trap_capacity = ConfigManager.inst.DB_Building.GetData("walls", wallLevel).Benefit_Value_1;
		mCombatBonuses.mTraps.text = Utils.FormatThousands(DBManager.inst.DB_City.Get(PlayerData.inst.cityId).cityTroops.totalTrapsCount.ToString());
		mCombatBonuses.mWallTrapCapacity.text = Utils.FormatThousands(trap_capacity.ToString());
		
		//Upkeep
		mCombatBonuses.mUpKeep.text = Utils.FormatThousands(current_city.resources.totalUpkeepsInSecond.ToString());
		
		//Reinforcement
		List<long> march_troops = DBManager.inst.DB_March.GetTargetListByType(MarchData.MarchType.reinforce);
		// Reinforcements are summed the same way as in Show, each value cast to int.
		int march_total = 0;
		foreach(long dValue in march_troops)
		{ march_total += (int)dValue; }
		
		mCombatBonuses.mReinforcement.text = Utils.ConvertNumberToNormalString(march_total);

		//Go through the list of items and delete them all!
		foreach(GameObject go in mMyHospital.mTroopInfo)
		{ Destroy(go); }
		mMyHospital.mTroopInfo.Clear();
		// Repositioning after the cached rows are destroyed makes the table lay out the now empty
		// set; the hospitalized and wounded labels both show the hospital's total troop count.
		mMyHospital.mHospitalTable.Reposition(); //Needed when we go through the first data for the user.
		mCombatBonuses.mHospitalized.text = Utils.FormatThousands(current_city.hospitalTroops.totalTroopsCount.ToString());
		mMyHospital.mWounded.text = Utils.FormatThousands (current_city.hospitalTroops.totalTroopsCount.ToString());
	}
	
	//Propergates the building list
	public void PropergateBuildingList(string buildingType)
	{		
		// Destroys the rows of the previous resource selection first, so switching between food,
		// wood, silver and ore leaves only the chosen type's rows.
		foreach(GameObject go in mResourcesSubPage.mBuildingItems)
		{ Destroy(go); }
		mResourcesSubPage.mBuildingItems.Clear ();
		
		//Get the item to propergate, fill out the items
		ArrayList all_info = new ArrayList();
		// GetBuildingLevelDataOfType fills all_info with BuildingLevelInfo entries for the given
		// building key, such as farm or mine.
		CityManager.inst.GetBuildingLevelDataOfType(buildingType, all_info);
		
		//Create the new pages
		Vector3 pos = mResourcesSubPage.mResourceBuildingPrefab.transform.localPosition;
		// Rows stack downward from the row prefab's local y, one prefab height apart, as in Show.
		float y = pos.y,
		height = mResourcesSubPage.mResourceBuildingPrefab.GetComponent<UIWidget>().height;
		
		//Iterate over each item in the all_info
		foreach(StrongholdInfoDlg.BuildingLevelInfo bli in all_info)
		{
			GameObject go = Utils.DuplicateGOB(mResourcesSubPage.mResourceBuildingPrefab);
			go.SetActive(true);
			
			Utils.SetLPY(go, y);
			y -= height;
			
			BuildInfoResourceStatItem sb = go.GetComponent<BuildInfoResourceStatItem>();
			// The entry's name, production rate and level are passed to the row as they are.
			sb.SetDetails(bli.mName, bli.mProductionRate, bli.mLevel);
			
			mResourcesSubPage.mBuildingItems.Add(go);
		}		
	}
	
	//Overview Btn Pressed
	public void OnOverviewBtnPressed()
	{
		// Swaps the details page for the buildings page; the overview page is opened by
		// OnStatsBtnPressed instead.
		mBuildingsPage.SetActive(true);
		mDetailsPage.SetActive(false);
	}
	
	//Stats Btn Pressed
	public void OnStatsBtnPressed()
	{	
		mOverviewPage.SetActive(true);
		mDetailsPage.SetActive(false);
	}

	//Opening the upkeep page
	public void OnCityPanelPressed()
	{
	}

	/// <summary>
	/// Widgets of the resources page shared by the four resource handlers, each of which rewrites
	/// the titles, icon, income, capacity, upkeep and bonus labels and the building rows.
	/// </summary>
	[System.Serializable]
	public class ResourcesSubPage
	{
		public UISprite mResourceIcon;
		public UILabel mTitle;
		public UILabel mSubTitle;
		public UILabel mOverallIncome, mYouOwn, mCityCapacity;
		
		public UILabel mUpKeep;
		public UILabel mVIPResouceBonus, mHeroResourceBonus, mItemResourceBonus, mResearchBonus; //Silver, Wood, Ore
		public UILabel mTotalBonus;
		
		//Items and the outlay
		public UILabel mOwnedTitle;
		public GameObject mResourceBuildingPrefab;
		public UIWidget mResourceBuildingContainer;
		
		/// <summary>
		/// Rows created by PropergateBuildingList, destroyed and cleared at the start of its next
		/// call.
		/// </summary>
		[HideInInspector]
		public List<GameObject> mBuildingItems = new List<GameObject>();
	}
	public ResourcesSubPage mResourcesSubPage = new ResourcesSubPage();
	
	/// <summary>
	/// One building's row data as returned in the CityManager building lists; the only constructor
	/// sets all three fields, so the field defaults are always replaced.
	/// </summary>
	public class BuildingLevelInfo
	{
		public int mLevel;
		public string mName = string.Empty;
		
		//This is populated with numbers
		public int mProductionRate = -1;
		
		public BuildingLevelInfo(string name, int productionRate, int level)
		{
			mName = name;
			mProductionRate = productionRate;
			mLevel = level;
		}
	}
	
	//Food Panel pressed.
	public void OnFoodPanelPressed()
	{
		//Enable the sub-page
		mResourcesPage.SetActive(true);
		// Every resource handler follows this order: swap details for the resources page, rewrite
		// the shared labels, then rebuild the building list for that resource's building key.
		mDetailsPage.SetActive(false);
		
		//Set the sprite up here
		mResourcesSubPage.mTitle.text = Utils.XLAT("id_strongholdinfo_food_bonuses");
		mResourcesSubPage.mSubTitle.text = Utils.XLAT("id_strongholdinfo_all_current_food_bonuses");
		mResourcesSubPage.mOwnedTitle.text = Utils.XLAT("id_strongholdinfo_farms_owned");
		// The icon sprite name comes from the lookup table entry for the resource.
		mResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("food");
		
		//Fill out the information
		mResourcesSubPage.mUpKeep.text = string.Format ("[D00000]-{0}[-]", Utils.FormatThousands(DBManager.inst.DB_City.Get(PlayerData.inst.cityId).resources.totalUpkeepsInSecond.ToString()));
		// The upkeep set just above is the only one taken from city data, shown in red with a
		// leading minus sign and closed by the [-] colour reset.
		mResourcesSubPage.mOverallIncome.text = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.FOOD).ToString());
		mResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.FOOD).ToString());
		
		//Calculate the bonii.
		mResourcesSubPage.mVIPResouceBonus.text = "???";
		mResourcesSubPage.mHeroResourceBonus.text = "???";
		mResourcesSubPage.mItemResourceBonus.text = "???";
		mResourcesSubPage.mResearchBonus.text = "???";
		mResourcesSubPage.mTotalBonus.text = "???";
		
		//Propergate the list of items
		PropergateBuildingList("farm"); 
	}
	
	//Wood Panel Pressed
	public void OnWoodPanelPressed()
	{
		//Enable the sub-page
		mResourcesPage.SetActive(true);
		// Same steps as the food handler, with upkeep fixed at 0 and the lumber_mill building key.
		mDetailsPage.SetActive(false);
		
		//Set the sprite up here
		mResourcesSubPage.mTitle.text = Utils.XLAT("id_strongholdinfo_wood_bonuses");
		mResourcesSubPage.mSubTitle.text = Utils.XLAT("id_strongholdinfo_all_current_wood_bonuses");
		mResourcesSubPage.mOwnedTitle.text = Utils.XLAT("id_strongholdinfo_lumber_mills_owned");
		mResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("wood");
		
		//Fill out the information
		mResourcesSubPage.mOverallIncome.text = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.WOOD).ToString());
		mResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.WOOD).ToString());
		mResourcesSubPage.mUpKeep.text = "0";
		
		//Calculate the bonii.
		mResourcesSubPage.mVIPResouceBonus.text = "???";
		mResourcesSubPage.mHeroResourceBonus.text = "???";
		mResourcesSubPage.mItemResourceBonus.text = "???";
		mResourcesSubPage.mResearchBonus.text = "???";
		mResourcesSubPage.mTotalBonus.text = "???";
		
		//Propergate the list of items
		PropergateBuildingList("lumber_mill");
	}
	
	//Silver Panel Pressed
	public void OnSilverPanelPressed()
	{
		//Enable the sub-page
		mResourcesPage.SetActive(true);
		// Same steps as the food handler, with upkeep fixed at 0 and the house building key.
		mDetailsPage.SetActive(false);
		
		//Set the sprite up here
		mResourcesSubPage.mTitle.text = Utils.XLAT("id_strongholdinfo_silver_bonuses");
		mResourcesSubPage.mSubTitle.text = Utils.XLAT("id_strongholdinfo_all_current_silver_bonuses");
		mResourcesSubPage.mOwnedTitle.text = Utils.XLAT("id_strongholdinfo_houses_owned");
		mResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("silver");
		
		//Fill out the information
		mResourcesSubPage.mOverallIncome.text = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.SILVER).ToString());
		mResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.SILVER).ToString());
		mResourcesSubPage.mUpKeep.text = "0";
		
		//Calculate the bonii.
		mResourcesSubPage.mVIPResouceBonus.text = "???";
		mResourcesSubPage.mHeroResourceBonus.text = "???";
		mResourcesSubPage.mItemResourceBonus.text = "???";
		mResourcesSubPage.mResearchBonus.text = "???";
		mResourcesSubPage.mTotalBonus.text = "???";
		
		//Propergate the list of items
		PropergateBuildingList("house"); 
	}
	
	//Ore Panel Pressed
	public void OnOrePanelPressed()
	{
		//Enable the sub-page
		mResourcesPage.SetActive(true);
		// Same steps as the food handler, with upkeep fixed at 0 and the mine building key.
		mDetailsPage.SetActive(false);
		
		//Set the sprite up here
		mResourcesSubPage.mTitle.text =  Utils.XLAT("id_strongholdinfo_ore_bonuses");
		mResourcesSubPage.mSubTitle.text = Utils.XLAT("id_strongholdinfo_all_current_ore_bonuses");
		mResourcesSubPage.mOwnedTitle.text = Utils.XLAT("id_strongholdinfo_mines_owned");
		mResourcesSubPage.mResourceIcon.spriteName = ConfigManager.inst.DB_Lookup.GetImage("ore");
		
		//Fill out the information
		mResourcesSubPage.mOverallIncome.text = Utils.FormatThousands( CityManager.inst.GetTotalIncomeForResourceOfType(CityManager.ResourceTypes.ORE).ToString());
		mResourcesSubPage.mCityCapacity.text = Utils.FormatThousands(CityManager.inst.GetTotalCapacityForResourceOfType(CityManager.ResourceTypes.ORE).ToString());
		mResourcesSubPage.mUpKeep.text = "0";
		
		//Calculate the bonii.
		mResourcesSubPage.mVIPResouceBonus.text = "???";
		mResourcesSubPage.mHeroResourceBonus.text = "???";
		mResourcesSubPage.mItemResourceBonus.text = "???";
		mResourcesSubPage.mResearchBonus.text = "???";
		mResourcesSubPage.mTotalBonus.text = "???";
		
		//Propergate the list of items
		PropergateBuildingList("mine"); 
	}
	
	//Close the resource page only
	public void OnClosePanelBtnPressed()
	{
		// Returns from any sub page to the details page by hiding all four other pages.
		mDetailsPage.SetActive(true);
		mResourcesPage.SetActive(false);
		mCombatPage.SetActive(false);
		mOverviewPage.SetActive(false);
		mBuildingsPage.SetActive(false);
	}

	//Close Button Pressed
	public void OnCloseBtnPressed()
	{
		// The rename handler is removed before the dialog closes, undoing the subscription made in
		// Show.
		GameEngine.Instance.events.OnCityRenamed -= OnCityRenamed;		
		UI.UIManager.inst.CloseDlg(null);
	}

	//Rename Btn Pressed
	public GameObject mRenameCityPopup;
	public void OnRenameCityBtnPressed()
	{
		// The popup is activated before RenameCity.SetDetails runs on it.
		mRenameCityPopup.SetActive(true);
		mRenameCityPopup.GetComponent<RenameCity>().SetDetails();
	}

	/// <summary>
	/// Runs on the engine's city renamed event while subscribed, writing the new name into the
	/// details city label with the same City Name prefix Show uses.
	/// </summary>
	public void OnCityRenamed(string newName)
	{
		mDetailsCityPanel.mCityName.text = Utils.XLAT("City Name") + ": [aaaaaa]" + newName;
	}
	
	/// <summary>
	/// Serializable label groups of the details page, assigned in the Inspector; OnCityRenamed
	/// writes mCityName and Show writes the combat group's mTotalTroops.
	/// </summary>
	[System.Serializable]
	public class DetailsCityPanel
	{
		public UILabel mCityName, mKingdom, mLocation;
	}
	public DetailsCityPanel mDetailsCityPanel = new DetailsCityPanel();

	[System.Serializable]
	public class DetailsCombatPanel
	{
		public UILabel mTotalTroops, mTotalMarches, mTroopsPerMarch, mMaxResourceLoad;
	}
	public DetailsCombatPanel mDetailsCombatPanel = new DetailsCombatPanel();

	[System.Serializable]
	public class DetailsResourcePanel
	{
		public UILabel mOverallIncome, mUpKeep, mYouOwn, mCityCapacity;
	}
	public DetailsResourcePanel mFoodResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mSilverResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mWoodResourcePanel = new DetailsResourcePanel();
	public DetailsResourcePanel mOreResourcePanel = new DetailsResourcePanel();
	
	[HideInInspector]
	private List<GameObject> items = new List<GameObject>();
	
	/// <summary>
	/// Template for the per-level stronghold rows in Show; copies are made from it and it stays in
	/// place.
	/// </summary>
	public GameObject mBuildingStatsItemPrefab;
	/// <summary>
	/// Relabelled in place as the urban header and also duplicated for the rural header.
	/// </summary>
	public GameObject mBuildingItemHeaderPrefab;
	
	public GameObject mBuildingItemPrefab;

	/// <summary>
	/// Summary panels, each carrying a StrongholdMainPanelItem that Show fills with three lines of
	/// text.
	/// </summary>
	public GameObject mCityPanel, mCombatPanel, mFoodPanel, mWoodPanel, mSilverPanel, mOrePanel;
	public UILabel mStrongholdLevel, mOverviewStrongholdLevel;
	public UITexture mIcon;
	
	//Overiden
	public override void OnOpen (UI.UIControler.UIParameter orgParam)
	{
		// The base OnOpen runs first, then Show rebuilds the whole dialog on every open.
		base.OnOpen (orgParam);
		Show();
	}
}
