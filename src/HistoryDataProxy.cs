/*
 * Loads one kind of history list from the server, chosen by the action string passed to the
 * constructor. That string picks the title and empty-text localization keys, the request
 * parameters and the parse function. FetchData clears the list and sends the request. The callback
 * parses entries into _datas, sorts them newest first and raises OnFetchDataFinish, after which
 * GetData returns the filled list.
 */
using System.Collections;
using System.Collections.Generic;
using DB;

public class HistoryDataProxy
{
	string _action = string.Empty;
	/// <summary>
	/// Set by Destroy; a response that arrives afterwards is dropped without parsing or raising the
	/// event.
	/// </summary>
	bool _isDestroy = false;
	List<IHistoryData> _datas = new List<IHistoryData>();

	public event System.Action OnFetchDataFinish;

	public HistoryDataProxy(string action)
	{
		_action = action;
	}

	/// <summary>
	/// Returns the live list, which FetchData clears and the response callback fills.
	/// </summary>
	public List<IHistoryData> GetData()
	{
		return _datas;
	}

	public string GetTitle()
	{
		string title = string.Empty;
		switch (_action)
		{
			case "AllianceTemple:loadHistory":
				title = "alliance_altar_uppercase_spell_history";
				break;
			case "anniversary:getChallengeHistory":
				title = "event_1_year_tournament_record_name";
				break;
			default:
				break;
		}
		title = I2.Loc.ScriptLocalization.Get(title, true);
		return title;
	}

	public void Destroy()
	{
		_isDestroy = true;
	}

	public string GetEmptyLabel()
	{
		string emptyLable = string.Empty;
		switch (_action)
		{
			case "AllianceTemple:loadHistory":
				emptyLable = "alliance_altar_no_spell_history_description";
				break;
			case "anniversary:getChallengeHistory":
				emptyLable = "log_no_history_yet_description";
				break;
			default:
				break;
		}
		emptyLable = I2.Loc.ScriptLocalization.Get(emptyLable, true);
		return emptyLable;
	}

	public void FetchData()
	{
		_datas.Clear();
		RequestManager.inst.SendRequest(_action, GetParams(), LoadDataCallBack, true);
	}

	Hashtable GetParams()
	{
		// Only the altar history sends parameters, the player's world id and alliance id; the
		// anniversary history and any other action send null.
		Hashtable param = null;
		switch (_action)
		{
			case "AllianceTemple:loadHistory":
				param = Utils.Hash("world_id", PlayerData.inst.playerCityData.cityLocation.K,
						"alliance_id", PlayerData.inst.allianceId);
				break;
			case "anniversary:getChallengeHistory":
				break;
			default:
				break;
		}
		return param;
	}

	void LoadDataCallBack(bool success, object playload)
	{
		if (_isDestroy)
		{
			return;
		}
		if (success && playload != null)
		{
			Hashtable hash = playload as Hashtable;
			var parseFunc = GetParaseFunc();
			// An action with no parse function never reaches RefreshData, so OnFetchDataFinish is
			// not raised for it.
			if (parseFunc != null)
			{
				parseFunc.Invoke(hash);
				RefreshData();
			}
		}
	}

	void RefreshData()
	{
		_datas.Sort(CompareData);
		if (OnFetchDataFinish != null)
		{
			OnFetchDataFinish();
		}
	}

	/// <summary>
	/// Orders by StartTime descending: for StartTime 200 and 100 it returns -1, putting the 200
	/// entry first; equal times compare as 0.
	/// </summary>
	int CompareData(IHistoryData a, IHistoryData b)
	{
		if (a.StartTime > b.StartTime)
		{
			return -1;
		}
		if (a.StartTime == b.StartTime)
		{
			return 0;
		}
		return 1;
	}

	System.Action<Hashtable> GetParaseFunc()
	{
		System.Action<Hashtable> func = null;
		switch (_action)
		{
			case "AllianceTemple:loadHistory":
				func = DecodeMagic;
				break;
			case "anniversary:getChallengeHistory":
				func = DecodeAnniversaryHistroy;
				break;
			default:
				break;
		}
		return func;
	}

	void DecodeMagic(Hashtable hash)
	{
		if (hash != null && hash.ContainsKey("magic_history"))
		{
			ArrayList configList = hash["magic_history"] as ArrayList;

			if (configList != null && configList.Count > 0)
			{
				for (int i = 0; i < configList.Count; ++i)
				{
					AllianceMagicHistoryData data = new AllianceMagicHistoryData();
					// Only entries whose Decode succeeds are kept; an entry that is not a
					// hashtable is passed on as null.
					if (data.Decode(configList[i] as Hashtable))
					{
						_datas.Add(data);
					}
				}
			}
		}
	}

	void DecodeAnniversaryHistroy(Hashtable hash)
	{
		if (hash != null && hash.ContainsKey("list"))
		{
			ArrayList configList = hash["list"] as ArrayList;

			if (configList != null && configList.Count > 0)
			{
				for (int i = 0; i < configList.Count; ++i)
				{
					AnniversaryHistroyData data = new AnniversaryHistroyData();
					// Each anniversary entry is turned into its string form and parsed, and
					// entries that fail to parse are dropped.
					string str = configList[i].ToString();
					if (data.Parse(str))
					{
						_datas.Add(data);
					}
				}
			}
		}
	}
}
