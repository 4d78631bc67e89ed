/*
 * Fills one stat row from an Effect, formatting its Modifier according to the property's format
 * type.
 */
using UnityEngine;
using I2.Loc;

public class VIPStatEntry : MonoBehaviour 
{
	public UILabel statBonusAmount;
	public UILabel statBonusName;
	public UILabel rightSideStatBonusAmount;

	public void SetData(Effect effect)
	{	
		float modifier= effect.Modifier;
		// An effect with no property shows only its name.
		if (effect.Property == null) {
			statBonusAmount.text = string.Empty;
			statBonusName.text = effect.Name;
			rightSideStatBonusAmount.gameObject.SetActive(false);
			return;
		}
		switch(effect.Property.Format)
		{
		case PropertyDefinition.FormatType.Boolean :
			// The Modifier is truncated first, so 0.5 becomes 0 and shows False, while 2 shows
			// True.
			statBonusAmount.text = ((int)modifier == 0 ? false : true).ToString() ;
			statBonusName.text = effect.Name;
			rightSideStatBonusAmount.gameObject.SetActive(false);
			break;
		case PropertyDefinition.FormatType.Integer:
			statBonusAmount.text = "+" + ((int)modifier).ToString();
			statBonusName.text = effect.Name;
			rightSideStatBonusAmount.gameObject.SetActive(false);			
			break;
		case PropertyDefinition.FormatType.Percent:
			// For example, 0.155 times 100 is 15.5, which is truncated to 15 and shown as "+15%".
			statBonusAmount.text = "+" + ((int)(modifier*100)).ToString() + "%";
			statBonusName.text = effect.Name;
			rightSideStatBonusAmount.gameObject.SetActive(false);
			break;
		// Only this format puts the value in the right-side label, and it does not switch that
		// label on here; a format with no case leaves all labels unchanged.
		case PropertyDefinition.FormatType.Seconds:
			statBonusAmount.text = string.Empty;
			rightSideStatBonusAmount.text = ((int)modifier).ToString();
			statBonusName.text = effect.Name;
			break;
		}
	}
}
