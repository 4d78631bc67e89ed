/*
 * Builds the current hero's percentage bonuses into three groups (overall, city and troops) by
 * cloning a template slot for each bonus property that the property database defines. Refresh
 * clears the old slots, adds one slot per defined property, hides any group that ends up empty,
 * and asks the tables to reposition. The _refreshed flag makes Refresh run only once until the
 * Refreshed setter clears it, and clearing it also starts a rebuild. OnEnable calls Refresh, so
 * activating a stale dialog rebuilds it. While the layout settles, the scroll panel's alpha is
 * held at zero and restored at the end of the frame.
 */
using UnityEngine;
using System.Collections;

public class HeroStatDlg : MonoBehaviour
{

	/// <summary>
	/// Inspector-assigned references. Each group has a container GameObject that Refresh shows or
	/// hides and a UITable that receives the cloned slots.
	/// </summary>
	[System.Serializable]
	protected class Panel
	{
		public GameObject properitesConatiner;
		public UITable propertiesTable;
		public GameObject propertiesOverallContainer;
		public UITable propertiesOverallTable;
		public GameObject propertiesCityContainer;
		public UITable propertiesCityTable;
		public GameObject propertiesTroopsContainer;
		public UITable propertiesTroopsTable;
		public ItemSkillBenefitSlot benefitSlotOrg;
		public UIScrollView scrollView;
	}

	[SerializeField]
	private Panel panel;
	/// <summary>
	/// True after a completed Refresh, and while true Refresh returns at once. It is only cleared
	/// through the Refreshed setter.
	/// </summary>
	bool _refreshed = false;

	/// <summary>
	/// Found lazily in Refresh two levels above the city container's transform. If no UIPanel is
	/// there it stays null and the fade step is skipped.
	/// </summary>
	UIPanel _uipanel;

	/// <summary>
	/// Write-only. Assigning false marks the list stale and calls Refresh at once, which still does
	/// nothing when there is no current hero or the object is inactive. Assigning true only blocks
	/// later rebuilds.
	/// </summary>
	public bool Refreshed {
		set {
			_refreshed = value;
			if (!_refreshed) {
				Refresh ();
			}
		}
	}

	public void Refresh ()
	{
		// An inactive dialog returns here and stays stale, so OnEnable rebuilds it later.
		if (PlayerData.inst.CurrentHero == null || _refreshed == true || gameObject.activeInHierarchy == false)
			return;

		if (!_uipanel)
			_uipanel = panel.propertiesCityContainer.transform.parent.parent.GetComponent<UIPanel> ();


		// Clears the slots from the previous build so that repeated refreshes don't pile up. Unity
		// carries out the actual destruction later in the frame.
		foreach (ItemSkillBenefitSlot slot in panel.propertiesOverallTable.GetComponentsInChildren<ItemSkillBenefitSlot>()) {
			GameObject.Destroy (slot.gameObject);
		}

		foreach (ItemSkillBenefitSlot slot in panel.propertiesCityTable.GetComponentsInChildren<ItemSkillBenefitSlot>()) {
			GameObject.Destroy (slot.gameObject);
		}

		foreach (ItemSkillBenefitSlot slot in panel.propertiesTroopsTable.GetComponentsInChildren<ItemSkillBenefitSlot>()) {
			GameObject.Destroy (slot.gameObject);
		}



		// Slots added per group. A group whose count stays 0 has its container hidden: for
		// example, if none of the six city keys with the PERCENT suffix exist in DB_Properties,
		// cityCount stays 0 and the city container is deactivated.
		int overallCount = 0;
		int cityCount = 0;
		int troopsCount = 0;

		
		// Each call adds a slot only when prefix + Property.PERCENT is a key in DB_Properties. The
		// order of the calls is the order the children are added to each table.
		if (AddPercentPropertyToPanel (Property.HERO_HEALTH, panel.propertiesOverallTable))
			overallCount++;

		if (AddPercentPropertyToPanel (Property.HERO_ATTACK, panel.propertiesOverallTable))
			overallCount++;

		if (AddPercentPropertyToPanel (Property.HERO_DEFENSE, panel.propertiesOverallTable))
			overallCount++;

		if (AddPercentPropertyToPanel (Property.FOOD_GENERATION, panel.propertiesCityTable))
			cityCount++;

		if (AddPercentPropertyToPanel (Property.WOOD_GENERATION, panel.propertiesCityTable))
			cityCount++;

		if (AddPercentPropertyToPanel (Property.ORE_GENERATION, panel.propertiesCityTable))
			cityCount++;

		if (AddPercentPropertyToPanel (Property.SILVER_GENERATION, panel.propertiesCityTable))
			cityCount++;

		if (AddPercentPropertyToPanel (Property.CONSTRUCTION_TIME, panel.propertiesCityTable))
			cityCount++;

		if (AddPercentPropertyToPanel (Property.RESEARCH_TIME, panel.propertiesCityTable))
			cityCount++;
		
		if (AddPercentPropertyToPanel (Property.INFANTRY_HEALTH, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.INFANTRY_ATTACK, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.INFANTRY_DEFENSE, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.INFANTRY_UPKEEP, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.CAVALRY_HEALTH, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.CAVALRY_ATTACK, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.CAVALRY_DEFENSE, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.CAVALRY_UPKEEP, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.RANGED_HEALTH, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.RANGED_ATTACK, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.RANGED_DEFENSE, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.RANGED_UPKEEP, panel.propertiesTroopsTable))
			troopsCount++;
		
		if (AddPercentPropertyToPanel (Property.ARTYCLOSE_HEALTH, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYCLOSE_ATTACK, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYCLOSE_DEFENSE, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYCLOSE_UPKEEP, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYFAR_HEALTH, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYFAR_ATTACK, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYFAR_DEFENSE, panel.propertiesTroopsTable))
			troopsCount++;

		if (AddPercentPropertyToPanel (Property.ARTYFAR_UPKEEP, panel.propertiesTroopsTable))
			troopsCount++;

		// Hides groups with no rows so that they take no space in the outer table.
		panel.propertiesOverallContainer.SetActive (overallCount > 0);
		panel.propertiesCityContainer.SetActive (cityCount > 0);
		panel.propertiesTroopsContainer.SetActive (troopsCount > 0 );

		// Asks each inner table to lay out its new children on its next update.
		panel.propertiesOverallTable.repositionNow = panel.propertiesCityTable.repositionNow = panel.propertiesTroopsTable.repositionNow = true;

		// Hides the scroll panel until UpdateVisibilty restores alpha at the end of the frame, so
		// the slots are not shown before they are repositioned.
		if (_uipanel)
		{
			_uipanel.alpha = 0f;
			StartCoroutine (UpdateVisibilty ());
		}

		// Only gates Refresh itself. The delayed outer reposition below still runs.
		_refreshed = true;

		// Repositions the outer table on a later frame, after the inner tables have been flagged
		// to lay out their new contents.
		StartCoroutine (_DelayReposition (panel.propertiesTable));
	}

	/// <summary>
	/// Works like AddPercentPropertyToPanel but looks up prefix + Property.VALUE and formats the
	/// bonus with "{0}" as a plain number.
	/// </summary>
	private bool AddValuePropertyToPanel (string propertyPrefix, UITable table)
	{
		if (ConfigManager.inst.DB_Properties.Contains (propertyPrefix + Property.VALUE)) {
			GameObject obj = NGUITools.AddChild (table.gameObject, panel.benefitSlotOrg.gameObject);
			ItemSkillBenefitSlot data = obj.GetComponent<ItemSkillBenefitSlot> ();
			data.SetScrollView (panel.scrollView);
			data.Setup (ConfigManager.inst.DB_Properties [propertyPrefix + Property.VALUE].InternalID, 
				string.Format ("{0}", Property.EffectiveBonus (propertyPrefix + Property.VALUE, PlayerData.inst.CurrentHero.ID, Effect.ConditionType.all)));
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false and adds nothing when the key is missing. Otherwise it clones benefitSlotOrg
	/// under the table, hooks the slot to the shared scroll view, and sets it up with the
	/// property's internal ID and the hero's effective bonus formatted with "P". For example, 0.15
	/// shows as fifteen percent with two decimals; the exact symbol and spacing follow the current
	/// culture.
	/// </summary>
	private bool AddPercentPropertyToPanel (string propertyPrefix, UITable table)
	{
		if (ConfigManager.inst.DB_Properties.Contains (propertyPrefix + Property.PERCENT)) {
			GameObject obj = NGUITools.AddChild (table.gameObject, panel.benefitSlotOrg.gameObject);
			ItemSkillBenefitSlot data = obj.GetComponent<ItemSkillBenefitSlot> ();
			data.SetScrollView (panel.scrollView);
			data.Setup (ConfigManager.inst.DB_Properties [propertyPrefix + Property.PERCENT].InternalID, 
				string.Format ("{0:P}", Property.EffectiveBonus(propertyPrefix + Property.PERCENT, PlayerData.inst.CurrentHero.ID, Effect.ConditionType.all)));
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// WaitForSeconds(0) still yields, so the flag is set on a later frame rather than right away.
	/// </summary>
	IEnumerator _DelayReposition (UITable table)
	{
		yield return new WaitForSeconds (0f);
		table.repositionNow = true;
	}
		
	/// <summary>
	/// Restores full opacity after the frame has finished rendering.
	/// </summary>
	IEnumerator UpdateVisibilty()
	{
		yield return new WaitForEndOfFrame ();
		_uipanel.alpha = 1f;
	}

	/// <summary>
	/// Rebuilds on each activation, subject to Refresh's guards. A list that is already built stays
	/// as it is unless Refreshed was set to false.
	/// </summary>
	void OnEnable ()
	{
		Refresh ();
	}
}
