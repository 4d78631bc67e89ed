/*
 * Fills one side of the PVP comparison: every equipment slot, the three talent counts, and one row
 * per benefit key that compares this knight's value with the other knight's. Rows are instantiated
 * as children of m_Table, with the last row made from its own prefab. When there are no keys, a
 * placeholder takes their place.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragonKnightPVPComparisonPanel : MonoBehaviour
{
	public GameObject m_ItemPrefab;

	public GameObject m_ItemPrefabLast;

	public GameObject m_NoBenefit;

	public GameObject m_Guard;

	public DragonKnightEquipmentSlot[] m_EquipmentSlots;

	public UILabel m_Talent1;

	public UILabel m_Talent2;

	public UILabel m_Talent3;

	public UITable m_Table;

	public void SetData(DB.UserData you, DB.DragonKnightData yourDK, DB.DragonKnightData otherDK, Dictionary<string, string> benefits, List<DB.InventoryItemData> equippedItemList, int talent1, int talent2, int talent3)
	{
		for (int i = 0; i < m_EquipmentSlots.Length; i++)
		{
			DragonKnightEquipmentSlot dragonKnightEquipmentSlot = m_EquipmentSlots[i];
			dragonKnightEquipmentSlot.SetData(yourDK, equippedItemList);
		}
		m_Talent1.text = string.Format(Utils.XLAT("dragon_knight_pvp_warrior_num"), talent1);
		m_Talent2.text = string.Format(Utils.XLAT("dragon_knight_pvp_knight_num"), talent2);
		m_Talent3.text = string.Format(Utils.XLAT("dragon_knight_pvp_mage_num"), talent3);
		CompareBenefits(yourDK, otherDK, benefits);
	}

	private void CompareBenefits(DB.DragonKnightData yourDK, DB.DragonKnightData otherDK, Dictionary<string, string> benefits)
	{
		// With no keys, only the m_NoBenefit copy is added.
		if (benefits.Count == 0)
		{
			GameObject placeholder = UnityEngine.Object.Instantiate(m_NoBenefit);
			placeholder.SetActive(true);
			placeholder.transform.parent = m_Table.transform;
			placeholder.transform.localPosition = Vector3.zero;
			placeholder.transform.localRotation = Quaternion.identity;
			placeholder.transform.localScale = Vector3.one;
			Reposition();
		}
		else
		{
			Dictionary<string, float> yourBenefits = yourDK.Benefits;
			Dictionary<string, float> otherBenefits = otherDK.Benefits;
			// The enumeration position picks the last-row prefab for the final key; with 3 keys
			// that is index 2.
			int lastIndex = benefits.Count - 1;
			int index = 0;
			foreach (KeyValuePair<string, string> benefit in benefits)
			{
				GameObject row = null;
				if (index == lastIndex)
				{
					row = UnityEngine.Object.Instantiate(m_ItemPrefabLast);
				}
				else
				{
					row = UnityEngine.Object.Instantiate(m_ItemPrefab);
				}
				row.SetActive(true);
				row.transform.parent = m_Table.transform;
				row.transform.localPosition = Vector3.zero;
				row.transform.localRotation = Quaternion.identity;
				row.transform.localScale = Vector3.one;
				string key = benefit.Key;
				// A knight without the key counts as 0. Yours at 5 against a missing value gives 5
				// vs 0, which the renderer shows with an up arrow.
				float yourValue = yourBenefits.ContainsKey(key) ? yourBenefits[key] : 0f;
				float otherValue = otherBenefits.ContainsKey(key) ? otherBenefits[key] : 0f;
				// Keys are short ids; the property definition supplies the display name and the
				// value format.
				string propertyId = ConfigManager.inst.DB_Properties.GetIDByShortKey(key);
				PropertyDefinition property = ConfigManager.inst.DB_Properties[propertyId];
				row.GetComponent<DragonKnightPVPBenefitRenderer>().SetData(property, yourValue, otherValue);
				index++;
			}
			Reposition();
		}
	}

	private void Reposition()
	{
		// Clearing and resetting the parent moves m_Guard to the end of the table's children,
		// after the rows just added, before the table lays them out.
		m_Guard.transform.parent = null;
		m_Guard.transform.parent = m_Table.transform;
		m_Table.Reposition();
	}
}
