/*
 * Fills an upgrade dialog for one building from the building config table: the title, the icon,
 * the storage and production bars with their current and added amounts, the build time, and a list
 * of met or unmet requirements. Show computes everything in one pass and disables the normal and
 * instant upgrade buttons when a requirement, a resource cost or a busy building blocks the
 * upgrade. Requirement rows fill a fixed set of slots tracked by _reqIndex. Each button handler
 * asks CityManager to upgrade, then runs the finish callback and destroys the dialog.
 */
using UnityEngine;
using I2.Loc;

public class UpgradeBldngDlg : MonoBehaviour
{
	public UILabel mTitle;
	public UILabel mBuildingTitle;
	public UILabel mBuildingLevel;
	public UILabel mStorageStats;
	public UISprite mStorageCurrent;
	public UISprite mStorageProjected;
	public UILabel mProductionStats;
	public UISprite mProductionCurrent;
	public UISprite mProductionProjected;
	public UILabel mActualBuildTime;
	public UILabel mStandardBuildTime;
	public UILabel mInstBuildCost;
	public UISprite mBuildingIcon;
	public UIButton mUpgradeBtn;
	public UIButton mInstUpgradeBtn;
	
	public UIAtlas mRural1Atlas;
	public UIAtlas mUrban1Atlas;
	
	/// <summary>
	/// Six slots wired in the inspector. HideAllRequirements touches all six, so each one must be
	/// assigned.
	/// </summary>
	public UpgradeBldngDlg.RequirementClass[] mRequirements = new UpgradeBldngDlg.RequirementClass[6];
	public UpgradeBldngDlg.RewardClass[] mRewards = new UpgradeBldngDlg.RewardClass[6];
	
	[System.Serializable]
	public class RequirementClass
	{
		public UISprite mIcon;
		public UILabel mDesc;
		public UISprite mTickCross;
	}
	
	[System.Serializable]
	public class RewardClass
	{
		public UISprite mIcon;
		public UILabel mDesc;
	}
	
	/// <summary>
	/// Index of the next free requirement slot; HideAllRequirements resets it to 0.
	/// </summary>
	public int _reqIndex = 0;

	private System.Action _OnFinished;
	private CityManager.BuildingItem _building;
	private BuildingInfo _info;
	
	public void Show(CityManager.BuildingItem building, PlayerResourceData playerData, System.Action onFinished)
	{
		_OnFinished = onFinished;
		_building = building;
		
		// Loads the row for the level after the building's current one. The other rows below are
		// found by offsets from this row's Building_Lvl.
		_info = ConfigManager.inst.DB_Building.GetData(building.mType, building.mLevel + 1);
		BuildingInfo info = _info;

		// Rows three and four levels above the target give the denominators of the storage and
		// production bars.
		int projLevel = info.Building_Lvl + 1 + 2;
		BuildingInfo projInfo = ConfigManager.inst.DB_Building.GetData(info.Type, projLevel);
		int prodProjLevel = info.Building_Lvl + 2 + 2;
		BuildingInfo prodProjInfo = ConfigManager.inst.DB_Building.GetData(info.Type, prodProjLevel);
		
		// The row one level below the target gives the current values, and the target row itself
		// gives the projected values.
		BuildingInfo currentInfo = ConfigManager.inst.DB_Building.GetData(info.Type, info.Building_Lvl - 1);
		BuildingInfo projectedInfo = ConfigManager.inst.DB_Building.GetData(info.Type, info.Building_Lvl);
		
		this.mTitle.text = ScriptLocalization.Get("UPGRADE_TO_LEVEL", true) + " " + (info.Building_Lvl).ToString();
		
		CreateBuildingIcon(info.Type, mBuildingIcon);
		
		this.mBuildingTitle.text = ScriptLocalization.Get(info.Type, true);
		this.mBuildingLevel.text = string.Format("Lvl {0} - {1}", info.Building_Lvl - 1, info.Building_Lvl);

		// Uses integer math: width = 1196 × value / denominator, and Mathf.Max keeps the divisor
		// at least 1. Current 2000, projected 3000 and denominator 6000 give widths 398 and 598.
		// The product fits in an int only for values up to about 1.79 million.
		this.mStorageProjected.width = (1196 * (int)projectedInfo.Benefit_Value_1) / Mathf.Max(1, (int)projInfo.Benefit_Value_1);
		this.mStorageCurrent.width = (1196 * (int)currentInfo.Benefit_Value_1) / Mathf.Max(1, (int)projInfo.Benefit_Value_1);
		
		// Shows the current value followed by the gain, so 2000 and 3000 give 2000 + 1000 before
		// FormatThousands.
		string storageStr = string.Format("{0} + {1}", Utils.FormatThousands(currentInfo.Benefit_Value_1.ToString()), Utils.FormatThousands((projectedInfo.Benefit_Value_1 - currentInfo.Benefit_Value_1).ToString()));
		
		this.mStorageStats.text = ScriptLocalization.Get(info.Benefit_ID_1, true) + ":   " + storageStr;
		
		this.mProductionProjected.width = (1196 * (int)projectedInfo.Benefit_Value_2) / Mathf.Max(1, (int)prodProjInfo.Benefit_Value_2);
		this.mProductionCurrent.width = (1196 * (int)currentInfo.Benefit_Value_2) / Mathf.Max(1, (int)prodProjInfo.Benefit_Value_2);

		string productionStr = string.Format("{0} + {1} {2}", Utils.FormatThousands(currentInfo.Benefit_Value_2.ToString()), Utils.FormatThousands((projectedInfo.Benefit_Value_2 - currentInfo.Benefit_Value_2).ToString()), ScriptLocalization.Get("PER_HOUR", true));
		
		this.mProductionStats.text = ScriptLocalization.Get(info.Benefit_ID_2, true) + ":   " + productionStr;
		
		// Both labels get the same Build_Time value.
		double upgradeTime = (double)info.Build_Time;
		double standardTime = (double)info.Build_Time;
		
		this.mActualBuildTime.text = Utils.ConvertSecsToString(upgradeTime);
		this.mStandardBuildTime.text = Utils.ConvertSecsToString(standardTime);
		
	{
	// The instant cost shown and checked is the fixed value 999. With less Currency than that, the
	// instant button is disabled and dimmed to 0.6.
	this.mInstBuildCost.text = "999";    
	if(999  > PlayerData.inst.hostPlayer.Currency)
		{
    		this.mInstUpgradeBtn.isEnabled = false;
    		Utils.ColorFamily(this.mInstUpgradeBtn.gameObject, 0.6f);
		}
	}

CityManager cityMan = CityManager.inst;

bool shouldEnableUpgradeButton = true;

string req1 = string.Empty;
string req2 = string.Empty;

// Requirement IDs are integer keys into the building table and are mapped to the required
// building's Type name. An ID that is not an integer makes int.Parse throw.
if(info.Requirement_ID_1 != string.Empty)
	{
		req1 = ConfigManager.inst.DB_Building.GetData((int.Parse(info.Requirement_ID_1))).Type;
	}

if(info.Requirement_ID_2 != string.Empty)
	{
		req2 = ConfigManager.inst.DB_Building.GetData((int.Parse(info.Requirement_ID_2))).Type;
	}



// A requirement whose type name contains ITEM has its level requirement set to 0 on info, so
// neither the level check nor the requirement row below applies to it.
if (req1.IndexOf("ITEM") > (-1))
{
info.Requirement_Value_1 = 0;
}

if (req2.IndexOf("ITEM") > (-1))
{
info.Requirement_Value_2 = 0;
}

// Each check can only clear the flag. An unmet building level, a resource cost above the player's
// stock, or any building in flux blocks the upgrade; zero costs are skipped.
if(info.Requirement_Value_1 > 0 && info.Requirement_Value_1 > cityMan.GetHighestBuildingLevelFor(req1))
{
	shouldEnableUpgradeButton = false;
}

if(info.Requirement_Value_2 > 0 && info.Requirement_Value_2 > cityMan.GetHighestBuildingLevelFor(req2))
{
	shouldEnableUpgradeButton = false;
}
	
if(info.Silver > 0.0 && info.Silver > playerData.mSilver)
{
	shouldEnableUpgradeButton = false;
}

if(info.Food > 0.0 && info.Food > playerData.mFood)
{
	shouldEnableUpgradeButton = false;
}

if(info.Wood > 0.0 && info.Wood > playerData.mWood)
{
	shouldEnableUpgradeButton = false;
}

if(info.Ore > 0.0 && info.Ore > playerData.mOre)
{
	shouldEnableUpgradeButton = false;
}

if(CityManager.inst.GetBuildingsInFlux() > 0)
{
	shouldEnableUpgradeButton = false;
}

// Show never re-enables either button; it only disables them here or in the instant-cost check.
if(!shouldEnableUpgradeButton)
{
	this.mUpgradeBtn.isEnabled = false;
	this.mInstUpgradeBtn.isEnabled = false;
}
		
		// Rows are added in a fixed order: both building requirements, then silver, food, wood and
		// ore. Costs are cast to int, which drops any fraction.
		HideAllRequirements();
		
		if(info.Requirement_Value_1 > 0)
		{
			AddRequirement("EmpireIcon", req1, info.Requirement_Value_1, cityMan.GetHighestBuildingLevelFor(req1));
		}
		
		if(info.Requirement_Value_2 > 0)
		{
			AddRequirement("EmpireIcon", req2, info.Requirement_Value_2, cityMan.GetHighestBuildingLevelFor(req2));
		}
		
		if(info.Silver > 0.0)
		{
			AddRequirement("SilverIcon", string.Empty, (int)info.Silver, (int)playerData.mSilver);
		}
		
		if(info.Food > 0.0)
		{
			AddRequirement("FoodIcon", string.Empty, (int)info.Food, (int)playerData.mFood);
		}
		
		if(info.Wood > 0.0)
		{
			AddRequirement("WoodIcon", string.Empty, (int)info.Wood, (int)playerData.mWood);
		}
		
		if(info.Ore > 0.0)
		{
			AddRequirement("OreIcon", string.Empty, (int)info.Ore, (int)playerData.mOre);
		}
	}
	
	public void HideAllRequirements()
	{
		for(int i = 0; i < 6; i++)
		{
			this.mRequirements[i].mIcon.enabled = false;
			this.mRequirements[i].mDesc.enabled = false;
			this.mRequirements[i].mTickCross.enabled = false;
		}
		
		_reqIndex = 0;
	}
	
	public void AddRequirement(string iconName, string description, int amountRequired, int ownedAmount)
	{
		// Adding stops once _reqIndex reaches 5, so rows fill at most slots 0 to 4.
		if(_reqIndex >= 5)
			return;
		
		UpgradeBldngDlg.RequirementClass req = this.mRequirements[_reqIndex];
		
		req.mIcon.enabled = true;
		req.mDesc.enabled = true;
		req.mTickCross.enabled = true;
		
		// The 0.85 scale is applied after MakePixelPerfect sets the sprite's size.
		req.mIcon.spriteName = iconName;
		req.mIcon.MakePixelPerfect();
		req.mIcon.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
		
		// With a description, the text reads: the localized building name, then the localized
		// UPGRADE_LEVEL, then the amount. Without one, it shows just the amount.
		if(description.Length > 0)
			req.mDesc.text = string.Format("{0} {1} {2}", ScriptLocalization.Get(description, true), ScriptLocalization.Get("UPGRADE_LEVEL", true), Utils.FormatThousands(amountRequired.ToString()));
		else
			req.mDesc.text = Utils.FormatThousands(amountRequired.ToString());
		
		// Owning exactly the required amount counts as met, so 5 of 5 shows GreenTick. 4 of 5
		// shows RedCross and sets the text to the hex error colour.
		req.mTickCross.spriteName = (amountRequired > ownedAmount) ? "RedCross" : "GreenTick"; 
		
		if(amountRequired > ownedAmount)
			req.mDesc.color = Utils.GetColorFromHex(0xD70605);
		else
			req.mDesc.color = Color.white;
		
		_reqIndex += 1;
	}
	
	public void AddLimitRequirement(int ownedAmount, int allowedAmount)
	{
		if(_reqIndex >= 5)
			return;
		
		UpgradeBldngDlg.RequirementClass req = this.mRequirements[_reqIndex];
		
		req.mIcon.enabled = true;
		req.mDesc.enabled = true;
		req.mTickCross.enabled = true;
		
		req.mIcon.spriteName = "EmpireIcon";
		req.mIcon.MakePixelPerfect();
		req.mIcon.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
		
			req.mDesc.text = "Built " + ownedAmount.ToString() + " / " + allowedAmount.ToString();
		
		// Unlike AddRequirement, reaching the limit fails here: 3 of 3 built shows RedCross, while
		// 2 of 3 shows GreenTick.
		req.mTickCross.spriteName = (ownedAmount >= allowedAmount) ? "RedCross" : "GreenTick"; 
		
		if(ownedAmount >= allowedAmount)
			req.mDesc.color = Utils.GetColorFromHex(0xD70605);
		else
			req.mDesc.color = Color.white;
		
		_reqIndex += 1;
	}
	
	private void CreateBuildingIcon(string buildingName, UISprite icon)
	{
		// Farm, mine and lumber mill use the rural atlas and the rest use the urban one. An
		// unknown name leaves the icon as it was.
		switch(buildingName)
		{
			case "farm" :
				{
					icon.atlas = mRural1Atlas;
					icon.spriteName = "Building_3x3_Farm";
					break;
				}
			case "mine" :
				{
					icon.atlas = mRural1Atlas;
					icon.spriteName = "Building_3x3_Mine";
					break;
				}
			case "lumber_mill" :
				{
					icon.atlas = mRural1Atlas;
					icon.spriteName = "Building_3x3_Wood";
					break;
				}
			case "house" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_3x3_House";
					break;
				}
			case "marketplace" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_Marketplace";
					break;
				}
			case "healers_tent" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_2x2_HealerTent";
					break;
				}
			case "storehouse" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_Storehouse";
					break;
				}
			case "prison" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_Prison";
					break;
				}
			case "hero_tower" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_3x3_HeroTower";
					break;
				}
			case "forge" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_Forge";
					break;
				}
			case "knights_hall" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_KnightsHall";
					break;
				}
			case "troop_camp" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_2x2_TroopCamp";
					break;
				}
			case "university" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_Academy";
					break;
				}
			case "hospital" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_Temple";
					break;
				}
			case "barracks" :
				{
					icon.atlas = mUrban1Atlas;
					icon.spriteName = "Building_4x4_TrainingGround";
					break;
				}
			default : break;
		}
	}
	
	public void OnCancelBtnPressed()
	{
		// Both upgrade handlers also call this, so the callback fires whichever button closes the
		// dialog. Show must have run first, or _OnFinished is null.
		_OnFinished();
		
		Destroy(gameObject);
	}
	
	public void OnInstUpgradePressed()
	{
		// Differs from OnUpgradePressed only in the second argument, which is true here.
		CityManager.inst.UpgradeBuilding(_building.mID, true, 0d, 0);
		OnCancelBtnPressed();
	}
	
	public void OnUpgradePressed()
	{
		CityManager.inst.UpgradeBuilding(_building.mID, false, 0d, 0);
		OnCancelBtnPressed();
	}
}
