/*
 * Fills a battle-report page with the local player's and the opponent's troop results, resource
 * changes and reward rows, all taken from one report Hashtable passed to SetData. SetData first
 * works out whether the local player was the attacker. That flag then decides which side's troops
 * go to playerData and which to opponentData, and whether resource amounts show as gains or
 * losses. Reward rows are cloned from itemTemplate under resourceTable and kept in
 * _warReportItems, so the next report can destroy them. Show and Hide change visibility through
 * the panel's alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UI;

public class WarReportTroopsPage : MonoBehaviour, WarReportDetailPage.IReportSubPage
{
	public TroopsPagePlayerInfo playerData;
	public TroopsPagePlayerInfo opponentData;
	public UIPanel panel;
	public UIScrollView scrollView;

	//Resources:
	public UILabel oreLoss;
	public UILabel woodLoss;
	public UILabel foodLoss;
	public UILabel silverLoss;
	public UILabel oreGain;
	public UILabel woodGain;
	public UILabel foodGain;
	public UILabel silverGain;

	//Reward List:
	public UITable resourceTable;
	public WarReportResItem itemTemplate;
	
	Hashtable _data;
	bool _isAttacker;
	/// <summary>
	/// Rows cloned by SetItems; both Clear and SetItems destroy them before new rows are made.
	/// </summary>
	readonly List<GameObject> _warReportItems = new List<GameObject>();

	Hashtable _attackerData
	{
		get { return _data["attacker"] as Hashtable; }
	}

	Hashtable _defenderData
	{
		get { return _data["defender"] as Hashtable; }
	}

	public void SetData(Hashtable data)
	{
		_data = data;
		// Must be set before ProcessResourceData runs, because that method reads this flag to
		// choose the sign of the resource amounts.
		_isAttacker = long.Parse(_attackerData["uid"].ToString()) == PlayerData.inst.uid;

		Clear();
		playerData.Clear();
		opponentData.Clear();
		ProcessResourceData(data);
		// The local player's side always goes to playerData, whichever role it had in the battle.
		if(_isAttacker)
		{
			ProcessTroopData(_attackerData, playerData);
			ProcessTroopData(_defenderData, opponentData);
		}
		else
		{
			ProcessTroopData(_defenderData, playerData);
			ProcessTroopData(_attackerData, opponentData);
		}

		playerData.SetPlayerInfo(data, _isAttacker);
		opponentData.SetPlayerInfo(data, !_isAttacker);
		SetItems(data["rewards"] as Hashtable);
	}

	public void Show()
	{
		gameObject.SetActive(true);
		scrollView.ResetPosition();
		panel.alpha = 1f;
	}

	public void Hide()
	{
		// Only the alpha drops to 0.01; the object stays active, and Show sets the alpha back to
		// 1.
		panel.alpha = .01f;
	}

	public void SetItems (Hashtable itemList)
	{
		// A missing reward table returns early and leaves the row list as it is.
		if(itemList == null)
			return;

		for (int i = 0; i < _warReportItems.Count; i++)
		{
			Destroy(_warReportItems[i]);
		}
		_warReportItems.Clear();
		_warReportItems.TrimExcess();
		
		foreach (DictionaryEntry item in itemList)
		{
			GameObject go = NGUITools.AddChild(resourceTable.gameObject, itemTemplate.gameObject);
			if (go != null)
			{
				WarReportResItem resItem = go.GetComponent<WarReportResItem>();
				// Each entry's key and value are passed on as strings, giving one row per entry.
				resItem.SetItem(item.Key.ToString(), item.Value.ToString());
				go.SetActive(true);
				_warReportItems.Add(go);
			}
		}
		gameObject.SetActive(true);
		// Asks the table to lay out the new rows on its next update.
		resourceTable.repositionNow = true;
	}

	void Clear()
	{
		foreach (GameObject go in _warReportItems)
			Destroy(go);

		_warReportItems.Clear();
	}

	void ProcessResourceData(Hashtable dataBlock)
	{
		Hashtable resData = dataBlock["resources"] as Hashtable;

		// With no resources block, all four amounts show as zero, which SetResourceData treats as
		// gains.
		if (resData == null)
		{
			SetResourceData(0,0,0,0);
			return;
		}

		// A value that does not parse as an integer is left as 0 by TryParse.
		int ore; int.TryParse(resData["ore"].ToString(), out ore);
		int wood; int.TryParse(resData["wood"].ToString(), out wood);
		int food; int.TryParse(resData["food"].ToString(), out food);
		int silver; int.TryParse(resData["silver"].ToString(), out silver);

		if (_isAttacker)
		{
			SetResourceData(ore, wood, food, silver);
			return;
		}

		// The defender sees the same amounts negated: ore 500 becomes -500 and lands on the loss
		// label.
		SetResourceData(-1*ore, -1*wood, -1*food, -1*silver);
	}

	void SetResourceData(int oreChange, int woodChange, int foodChange, int silverChange)
	{

		// Both labels get the same text, but only one is shown: zero or more uses the gain label
		// and below zero uses the loss label, so -500 shows "-500" as a loss.
		oreGain.text = oreLoss.text = oreChange.ToString();
		oreGain.gameObject.SetActive(oreChange >= 0);
		oreLoss.gameObject.SetActive(oreChange < 0);

		woodGain.text = woodLoss.text = woodChange.ToString();
		woodGain.gameObject.SetActive(woodChange >= 0);
		woodLoss.gameObject.SetActive(woodChange < 0);

		foodGain.text = foodLoss.text = foodChange.ToString();
		foodGain.gameObject.SetActive(foodChange >= 0);
		foodLoss.gameObject.SetActive(foodChange < 0);

		silverGain.text = silverLoss.text = silverChange.ToString();
		silverGain.gameObject.SetActive(silverChange >= 0);
		silverLoss.gameObject.SetActive(silverChange < 0);
	}

	void ProcessTroopData(Hashtable dataBlock, TroopsPagePlayerInfo targetUI)
	{
		targetUI.Clear();

		Hashtable troopsPreData = dataBlock["start_troops"] as Hashtable;
		Hashtable troopsPostData = dataBlock["end_troops"] as Hashtable;
		// Maps each troop type to a pair of (count at start, count lost).
		Dictionary<TroopInfo, KeyValuePair<int, int>> troopKillVO = new Dictionary<TroopInfo, KeyValuePair<int, int>>();
		if(troopsPreData != null)
		{
			IEnumerator iterator = troopsPreData.Keys.GetEnumerator();
			while(iterator.MoveNext())
			{
				var info = TroopInfoManager.Instance.GetTroopInfo(iterator.Current.ToString());

				int preTraining = int.Parse(troopsPreData[iterator.Current].ToString());
				int aliveTraining = 0;
				// A type missing from end_troops counts as fully lost; a start of 100 with an end
				// of 40 gives the pair (100, 60).
				if(troopsPostData != null && troopsPostData.ContainsKey(iterator.Current))
					aliveTraining = int.Parse(troopsPostData[iterator.Current].ToString());

				troopKillVO.Add(info, new KeyValuePair<int, int>(preTraining, preTraining - aliveTraining));
			}
		}
		targetUI.SetTroopData(troopKillVO);
	}
}
