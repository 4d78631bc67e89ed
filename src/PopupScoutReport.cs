/*
 * Fills a scout-report popup from a Hashtable returned by the scout report request and lets the
 * player open a per-troop details panel. OnOpen passes the parameter's table to the DataHT setter,
 * which writes every label and switches each section between its data table and its "locked"
 * message according to whether that sub-table is present. The details panel gets the same table
 * through ApplyData, but only when troop data exists, and it is hidden again when the popup
 * closes.
 */
using System.Collections;
using UnityEngine;
using UI;

public class PopupScoutReport : Dialog
{
	public PopupScoutDetails detailsPanel;

	public UILabel playerName;
	public UILabel playerPower;
	public UILabel kingdomName;
	public UILabel allianceName;

	public UILabel coordinateK;
	public UILabel coordinateX;
	public UILabel coordinateY;

	public UILabel oreCount;
	public UILabel silverCount;
	public UILabel foodCount;
	public UILabel woodCount;

	public UILabel heroName;
	public UILabel heroLevel;
	public UILabel heroXP;

	public UILabel defendingTroops;
	public UILabel wallTraps;
	public UILabel reinforcingTroops;
	public UILabel warRalliedTroops;

	public UIButton detailsButton;

	public GameObject resourceTable;
	public GameObject lockedResourceMessage;
	public GameObject heroTable;
	public GameObject lockedHeroMessage;
	public GameObject troopTable;
	public GameObject lockedTroopMessage;

	public GameObject allianceData;

	/// <summary>
	/// Holds the last table applied; the setter compares references against it, so assigning the
	/// same instance again does not redraw anything.
	/// </summary>
	protected Hashtable _dataHT = null;
	/// <summary>
	/// Expected format is the output from api_scout_report
	/// </summary>
	public Hashtable DataHT {
		set {
			// Assigning null stores null and returns without touching any widget, so labels keep
			// the previous report's text until a new table arrives.
			if (_dataHT == value)
				return;
			_dataHT = value;
			if (_dataHT != null) {
				if (playerName != null)
					playerName.text = _dataHT ["user_name"] as string;

				if (playerPower != null)
					playerPower.text = _dataHT ["power"] as string;

				// This local shadows the allianceData GameObject field, which is why the field is
				// reached as this.allianceData below. A missing or non-table "alliance_id" hides
				// the whole alliance block.
				var allianceData = _dataHT ["alliance_id"] as Hashtable;
				if (allianceData != null) {
					if (allianceName != null)
						allianceName.text = allianceData ["name"] as string;
					this.allianceData.SetActive(true);
				}else{
					this.allianceData.SetActive(false);
				}

				// Coordinates default to 0 and are parsed only when their label exists. int.Parse
				// throws if the key is missing or not numeric, and the round trip drops leading
				// zeros, so "007" shows as "7".
				int y = 0; int x = y; int k = y;
				if (coordinateK != null) {
					k = int.Parse (_dataHT ["k"] as string);
					coordinateK.text = k.ToString ();
				}

				if (coordinateX != null) {
					x = int.Parse (_dataHT ["x"] as string);
					coordinateX.text = x.ToString ();
				}

				if (coordinateY != null) {
					y = int.Parse (_dataHT ["y"] as string);
					coordinateY.text = y.ToString ();
				}

				if (kingdomName != null)
					kingdomName.text = _dataHT ["city_name"] as string;
				
				// Each optional section follows the same rule: a missing sub-table shows the
				// locked message instead of the values.
				var resources = _dataHT ["resources"] as Hashtable;
				if (resources != null) {
					resourceTable.SetActive (true);
					lockedResourceMessage.SetActive (false);
					if (oreCount != null)
						oreCount.text = resources ["ore"] as string;
					if (silverCount != null)
						silverCount.text = resources ["silver"] as string;
					if (foodCount != null)
						foodCount.text = resources ["food"] as string;
					if (woodCount != null)
						woodCount.text = resources ["wood"] as string;
				} else {
					resourceTable.SetActive (false);
					lockedResourceMessage.SetActive (true);
				}

				var hero = _dataHT ["hero"] as Hashtable;
				if (hero != null) {
					heroTable.SetActive (true);
					lockedHeroMessage.SetActive (false);
					if (heroName != null)
						heroName.text = hero ["name"] as string;
					if (heroLevel != null)
						heroLevel.text = hero ["level"] as string;
					if (heroXP != null)
						heroXP.text = hero ["xp"] as string;
				} else {
					heroTable.SetActive (false);
					lockedHeroMessage.SetActive (true);
				}

				var troops = _dataHT ["troops"] as Hashtable;
				if (troops != null) {
					troopTable.SetActive (true);
					lockedTroopMessage.SetActive (false);

					// A troop group either carries a precomputed "amount" string, which is parsed,
					// or maps troop types to boxed ints, which are summed. For example,
					// {"infantry": 10, "archer": 5} with no "amount" key gives 15. Each value must
					// be a boxed int, because the foreach casts it to int. A missing group shows
					// 0.
					int amount = 0;
					var deftroop = troops ["defending_troops"] as Hashtable;
					if (deftroop != null)
                    {
						if (deftroop.ContainsKey ("amount")) 
						{
							amount = int.Parse (deftroop ["amount"] as string);
						}
						else
						{
							foreach (int troopValue in deftroop.Values) 
							{
								amount += troopValue;
							}
						}
						defendingTroops.text = amount.ToString ();
					}
                    else
                    {
						defendingTroops.text = 0.ToString ();											
					}

					// Traps use the same amount-or-sum rule as defending troops.
					int amount_Traps=0;
					var hashtbl = troops["traps"] as Hashtable;
					if (hashtbl != null)
                    {
						if (hashtbl.ContainsKey ("amount")) 
						{
							amount_Traps = int.Parse (hashtbl ["amount"] as string);
						}
						else 
						{
							foreach (int trapValue in hashtbl.Values) 
							{
								amount_Traps+= trapValue;
							}
						}
						wallTraps.text = amount_Traps.ToString ();
					}
                    else 
                    {
						wallTraps.text = 0.ToString();
					}

					// Reinforcements use the same amount-or-sum rule; the total is shown as a
					// single number.
					int reinforcingAmount = 0;
					var reinforcingTroop = troops["reinforcing_troops"] as Hashtable;
					if (reinforcingTroop != null)
                    {
						if (reinforcingTroop.ContainsKey ("amount")) 
						{
							reinforcingAmount = int.Parse (reinforcingTroop ["amount"] as string);
						}
						else 
						{
							foreach (int reinforcingValue in reinforcingTroop.Values)
							{
								reinforcingAmount+= reinforcingValue;
							}
						}
						reinforcingTroops.text = reinforcingAmount.ToString ();
					}else{
						reinforcingTroops.text = 0.ToString();
					}

					// War-rallied troops use the same amount-or-sum rule.
					int warRalliedAmount = 0;
					var  warRalliedTroopsHashTbl= troops["war_rallied_troops"] as Hashtable;
					if (warRalliedTroopsHashTbl != null)
                    {
						if (warRalliedTroopsHashTbl.ContainsKey ("amount")) 
						{
							warRalliedAmount = int.Parse (warRalliedTroopsHashTbl ["amount"] as string);
						}
						else 
						{
							foreach (int warRalliedValue in warRalliedTroopsHashTbl.Values) 
							{
								warRalliedAmount+= warRalliedValue;
							}
						}
						warRalliedTroops.text = warRalliedAmount.ToString ();
					}
                    else 
                    {
						warRalliedTroops.text = 0.ToString();
					}

					// The details panel and its button depend on troop data, so both are refreshed
					// or disabled together.
					detailsPanel.ApplyData (_dataHT);
					detailsButton.isEnabled = true;					
				} else {
					troopTable.SetActive (false);
					lockedTroopMessage.SetActive (true);
					detailsButton.isEnabled = false;
				}
			}
		}
	}

	public void OnDetailsPressed()
    {		
		detailsPanel.Show();
	}

	public void OnInfoPressed() 
	{
		Debug.LogWarning ("Info pressed but screen not yet implemented");	
	}

	public void OnCoordinatesPressed() 
	{
		Debug.LogWarning ("Coordinates pressed but screen not yet implemented");
	}

	public void OnClosePressed() 
	{
		// The details panel is hidden before the dialog closes so that it does not stay on screen
		// over whatever comes next.
		detailsPanel.Hide();
		UIManager.inst.CloseDlg ();
	}

	public void OnBookmarkPressed() 
	{
	}

	public override void OnOpen(UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = (orgParam as Parameter);
		// The cast assumes the caller passed a PopupScoutReport.Parameter; any other parameter
		// type makes param null here.
		DataHT = param.data;
	}

	public override void OnClose(UIControler.UIParameter orgParam)
	{
		base.OnClose (orgParam);
		DataHT = null;
	}

	public class Parameter : Dialog.DialogParameter
	{
		public Hashtable data;
	}
}
