/*
 * Fills a popup's labels with a normal time, a boosted time, the percentage saved between them,
 * and each speed bonus, and hides the popup when its close button is pressed.
 */
using UnityEngine;

public class BarracksTimeBoostPopup : MonoBehaviour 
{
	public UILabel					mNormalTimeValue;
	public UILabel					mBoostTimeValue;
	
	public UILabel					mDecreasedTimeValue;
	public UILabel					mTrainingSpeedValue;
	
	public UILabel					mResearchBonusTS1;
	public UILabel					mResearchBonusTS2;
	
	public UILabel					mHeroSkillBonusTS1;
	public UILabel					mHeroSkillBonusTS2;
	
	public UILabel					mEquipmentBonusTS1;
	public UILabel					mEquipmentBonusTS2;
	
	/// <summary>
	/// Times are in seconds and formatted through Utils.ConvertSecsToString; each bonus is printed
	/// as given with a percent sign after it.
	/// </summary>
	public void SetDetails(double normalTime, double boostTime, int trainingSpeed, int researchTS1, int researchTS2, int heroSkillTS1, int heroSkillTS2, int equipmentTS1, int equipmentTS2)
	{
		mNormalTimeValue.text = Utils.ConvertSecsToString(normalTime);
		mBoostTimeValue.text = Utils.ConvertSecsToString(boostTime);
		
		// Shows the decrease from normal time as a share of normal time, e.g. 60 over 100 seconds gives 40; truncated
		// toward zero.
		int percentDecrease = (int)(((normalTime - boostTime) / normalTime) * 100.0f);
		mDecreasedTimeValue.text = "Resulting Time decreased: " + percentDecrease + "%";
		// Total speed is shown as passed in, not worked out from the six bonuses below.
		mTrainingSpeedValue.text = "Total Training Speed: " + trainingSpeed + "%";
		
		mResearchBonusTS1.text = "Training Speed I: " + researchTS1 + "%";
		mResearchBonusTS2.text = "Training Speed II: " + researchTS2 + "%";
		
		mHeroSkillBonusTS1.text = "Troop Training I: " + heroSkillTS1 + "%";
		mHeroSkillBonusTS2.text = "Troop Training II: " + heroSkillTS2 + "%";
		
		mEquipmentBonusTS1.text = "Angle Grace: " + equipmentTS1 + "%";
		mEquipmentBonusTS2.text = "Heaven Lance: " + equipmentTS2 + "%";		
	}
	
	// Barracks OnCloseBtnPressed UIButtonMessage Event trigger
	public void OnCloseBtnPressed()
	{
		// Hide the Panel
		gameObject.SetActive(false);
	}
}
