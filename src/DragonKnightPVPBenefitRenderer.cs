using UnityEngine;

public class DragonKnightPVPBenefitRenderer : MonoBehaviour
{
	public UILabel m_BenefitName;

	public UILabel m_BenefitValue;

	public GameObject Up;

	public GameObject Down;

	/// <summary>
	/// Compares this hero's value (source) with the opponent's (target). The higher value is the
	/// improvement, so for negative values a smaller magnitude is the improvement.
	/// </summary>
	public void SetData(PropertyDefinition property, float source, float target)
	{
		// For example, source 10 and target 5 shows Up in green. Source -10 and target -5 shows
		// Down in red.
		bool sourceHigher = source > target;
		bool sourceLower = source < target;
		Up.SetActive(sourceHigher);
		Down.SetActive(sourceLower);
		m_BenefitName.text = property.Name;
		m_BenefitValue.text = Utils.GetBenefitValueString(property.Format, source);
		if (sourceHigher)
		{
			m_BenefitValue.color = new Color32(67, 224, 36, byte.MaxValue);
		}
		else if (sourceLower)
		{
			m_BenefitValue.color = new Color32(byte.MaxValue, 38, 16, byte.MaxValue);
		}
		else
		{
			// Equal values show neither arrow and use grey.
			m_BenefitValue.color = new Color32(207, 207, 207, byte.MaxValue);
		}
	}
}
