/*
 * Dialog for assigning heroes to one council position. It lists the player's legend cards whose
 * OriginPosition matches the position passed in Parameter, and shows the base, star and suit
 * benefits of the selected card. OnShow fills the title, the list, the benefit panel and the
 * buttons in that order; the list step selects the first card, which the later steps read through
 * _legendCardData. Clicking a slot changes the selection, and the appoint and dismiss buttons call
 * HeroCardUtils, then refresh slots, buttons and benefits in place. List slots and benefit rows
 * both come from one shared GameObjectPool and go back to it on refresh or hide.
 */
using System.Collections.Generic;
using DB;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroPositionAssignDlg : Dialog
{
	[SerializeField] private UIScrollView _heroScrollView;
	[SerializeField] private UITable _heroTable;
	[SerializeField] private GameObject _heroItemPrefab;
	[SerializeField] private GameObject _heroItemRoot;
	[SerializeField] private GameObject _noHeroHintNode;

	[SerializeField] private UILabel _heroPositionName;
	[SerializeField] private UIButton _assignButton;
	[SerializeField] private UIButton _removeButton;
	[SerializeField] private UILabel _assignButtonText;

	[SerializeField] private HeroBookBenefitItem _benefitItemPrefab;
	[SerializeField] private UITable _heroBaseBenefitTable;
	[SerializeField] private UITable _heroStarBenefitTable;
	[SerializeField] private UITable _heroSuitBenefitTable;
	[SerializeField] private UITable _heroContentTable;
	[SerializeField] private UIScrollView _heroContentScrollView;
	[SerializeField] private UILabel _heroSuitName;

	[SerializeField] private GameObject _heroSuitNode;
	[SerializeField] private GameObject _heroSuitFrameNode;
	[SerializeField] private GameObject _heroBaseNode;
	[SerializeField] private GameObject _heroBaseFrame;
	[SerializeField] private GameObject _heroStarNode;
	[SerializeField] private GameObject _heroStarFrame;

	/// <summary>
	/// Set only when a Parameter arrives, so a show without one reuses the previous position.
	/// </summary>
	private int _heroPosition;
	/// <summary>
	/// Currently selected card; null when the position has no cards, which hides the benefit panel.
	/// </summary>
	private LegendCardData _legendCardData;
	
	/// <summary>
	/// Benefit rows made by CreateBenefitItem, kept so ClearBenefitData can hand them back to the
	/// pool.
	/// </summary>
	private List<HeroBookBenefitItem> _itemBenefitList = new List<HeroBookBenefitItem>();
	/// <summary>
	/// Slots keyed by their index in the filtered card list; key 0 is the default selection.
	/// </summary>
	private Dictionary<int, HeroPositionAssignSlot> _itemDict = new Dictionary<int, HeroPositionAssignSlot>();
	/// <summary>
	/// Shared by slots and benefit rows; CreateItemRenderer and CreateBenefitItem each
	/// re-initialize it with their own prefab and root before taking an instance.
	/// </summary>
	private GameObjectPool _itemPool = new GameObjectPool();

	private Color _benefitActiveColor = new Color(0.21f, 0.67f, 0.12f);

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);

		Parameter parameter = orgParam as Parameter;
		if (parameter != null)
		{
			_heroPosition = parameter.heroPosition;
		}

		// UpdateUI must run before UpdateLeftUI and UpdateAssignButtonStatus because it picks the
		// selection they read.
		UpdatePanelInfo();
		UpdateUI();
		UpdateLeftUI();
		UpdateAssignButtonStatus();
	}

	public override void OnHide(UIControler.UIParameter orgParam)
	{
		base.OnHide(orgParam);

		// Returns slots and benefit rows to the pool and clears the selection, so the next OnShow
		// rebuilds from current data.
		ClearData();
		ClearBenefitData();
	}

	public void OnAssignButtonClicked()
	{
		if (_legendCardData != null)
		{
			// Only the selected card is appointed, to its own OriginPosition; the UI refreshes
			// only when the callback reports success.
			HeroCardUtils.AppointPosition(PlayerData.inst.uid, _legendCardData.LegendId, _legendCardData.OriginPosition, (ret, data)=>
            {
                if (ret)
                {
                    // Clears the per-card new flag stored under a key built from the legend id.
                    PlayerPrefsEx.SetInt("hero_card_is_new_" + _legendCardData.LegendId, 0);

					AudioManager.Instance.StopAndPlaySound("sfx_city_hero_appoint");
					UpdateHeroInfo();
			        UpdateAssignButtonStatus();
					UpdateLeftUI();

					Dictionary<string, string> h = new Dictionary<string, string>();
                    h.Add("0", _legendCardData.HeroName);
					UIManager.inst.toast.Show(ScriptLocalization.GetWithPara("toast_hero_appoint_success", h, true), null, 4f, true);
                }
            });
		}
	}

	public void OnDismissButtonClicked()
	{
		if (_legendCardData != null)
		{
			// The request carries only the uid and the selected card's position, not a legend id.
			HeroCardUtils.ResignPosition(PlayerData.inst.uid, _legendCardData.OriginPosition, (ret, data)=>{
            if (ret)
            {
				AudioManager.Instance.StopAndPlaySound("sfx_city_hero_dismiss");
				UpdateHeroInfo();
		        UpdateAssignButtonStatus();
				UpdateLeftUI();
			}
            });
		}
	}

	/// <summary>
	/// Refreshes the existing slots from the data store without rebuilding the list, matching each
	/// slot to a fresh card by LegendId. Slots whose id is no longer found keep their old data, and
	/// _legendCardData itself is not replaced.
	/// </summary>
	private void UpdateHeroInfo()
	{
		List<LegendCardData> legendCardDataList = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
		if (legendCardDataList != null)
		{
			foreach (var item in _itemDict)
			{
				LegendCardData data = legendCardDataList.Find(x => x.LegendId == item.Value.LegendId);
				if (data != null)
				{
					item.Value.SetData(data);
				}
			}
		}
	}

	private void UpdateUI()
	{
		ClearData();

		List<LegendCardData> legendCardDataList = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
		if (legendCardDataList != null && legendCardDataList.Count > 0)
		{
			// Only cards whose origin position equals this dialog's position are listed; with
			// position 2 and cards at positions 1, 2 and 2, the list gets two slots keyed 0 and 1.
			List<LegendCardData> heroCardDataList = legendCardDataList.FindAll(x => x.OriginPosition == _heroPosition);
			if (heroCardDataList != null && heroCardDataList.Count > 0)
			{
				for (int i = 0; i < heroCardDataList.Count; i++)
				{
					HeroPositionAssignSlot slot = CreateItemRenderer(heroCardDataList[i]);
					_itemDict.Add(i, slot);
				}

				// Selects the first card by default, highlights its slot and enables appointing.
				if (heroCardDataList.Count > 0 && _itemDict.ContainsKey(0))
				{
					_legendCardData = heroCardDataList[0];
					_itemDict[0].RefreshUI(_legendCardData);
					_assignButton.isEnabled = true;
					NGUITools.SetActive(_noHeroHintNode, false);
				}
			}
			else
			{
				// No card for this position: show the hint and disable appointing; _legendCardData
				// stays null from ClearData.
				NGUITools.SetActive(_noHeroHintNode, true);
		        _assignButton.isEnabled = false;
			}
		}
		else
		{
			NGUITools.SetActive(_noHeroHintNode, true);
		    _assignButton.isEnabled = false;
		}

		Reposition();
	}

	private void UpdatePanelInfo()
	{
		ParliamentInfo info = ConfigManager.inst.DB_Parliament.Get(_heroPosition.ToString());
		if (info != null)
		{
			_heroPositionName.text = info.Name;
		}
	}

	private void ClearData()
	{
		foreach (var item in _itemDict)
		{
			// Unsubscribing before release stops a reused slot from ending up with this handler
			// attached twice.
			item.Value.OnHeroFramePressed -= OnHeroFramePressed;
			var go = item.Value.gameObject;
			go.SetActive(false);
			_itemPool.Release(go);
		}
		_itemDict.Clear();
		_itemPool.Clear();

		_legendCardData = null;
	}

	private void Reposition()
	{
		_heroTable.repositionNow = true;
		_heroTable.Reposition();
		_heroScrollView.ResetPosition();

		// enable and disable scroll view to activate scrollbar
		_heroScrollView.gameObject.SetActive(false);
		_heroScrollView.gameObject.SetActive(true);
	}

	private HeroPositionAssignSlot CreateItemRenderer(LegendCardData legendCardData)
	{
		// Re-initializes the shared pool with the slot prefab on each call, since
		// CreateBenefitItem may have pointed it at the benefit prefab.
		_itemPool.Initialize(_heroItemPrefab, _heroItemRoot);
		GameObject go = _itemPool.AddChild(_heroTable.gameObject);
		go.transform.localScale = Vector3.one * 0.76f;
		go.SetActive(true);
		HeroPositionAssignSlot slot = go.GetComponent<HeroPositionAssignSlot>();
		slot.SetData(legendCardData);
		slot.OnHeroFramePressed += OnHeroFramePressed;
		return slot;
	}

	private void OnHeroFramePressed(LegendCardData legendCardData)
	{
		// Each slot compares the pressed card's LegendId with its own, so with unique ids only the
		// pressed slot stays highlighted.
		foreach (var item in _itemDict)
		{
			item.Value.RefreshUI(legendCardData);
		}

		_legendCardData = legendCardData;

		UpdateAssignButtonStatus();
		UpdateLeftUI();
	}

	private void UpdateLeftUI()
	{
		// All six panel nodes follow whether a card is selected; with none, the method returns
		// before the benefit rows are rebuilt.
		NGUITools.SetActive(_heroBaseNode, _legendCardData != null);
		NGUITools.SetActive(_heroBaseFrame, _legendCardData != null);
		NGUITools.SetActive(_heroStarNode, _legendCardData != null);
		NGUITools.SetActive(_heroStarFrame, _legendCardData != null);
		NGUITools.SetActive(_heroSuitNode, _legendCardData != null);
		NGUITools.SetActive(_heroSuitFrameNode, _legendCardData != null);

		if (_legendCardData == null)
			return;

		ClearBenefitData();

		UpdateHeroBaseBenefit();
		UpdateHeroStarBenefit();
		UpdateHeroSuitBenefit();

		// The outer content table is laid out after each section table has placed its own rows,
		// then the scroll view is reset.
		_heroContentTable.Reposition();
		_heroContentScrollView.ResetPosition();
	}

	private void UpdateHeroBaseBenefit()
	{
		ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
		HeroBookBenefitItem item = null;
		if (parliamentHeroInfo != null)
		{
			// The current level's benefit is shown in the active colour and, below max level, the
			// next level's in grey; level 4 gives rows for levels 4 and 5.
			item = CreateBenefitItem(_heroBaseBenefitTable.transform, Utils.XLAT("hero_group_benefit_current_level"), parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(_legendCardData.Level));
			item.SetTextColor(_benefitActiveColor);
			if (!_legendCardData.IsMaxLevel)
			{
				item = CreateBenefitItem(_heroBaseBenefitTable.transform, Utils.XLAT("hero_group_benefit_next_level"), parliamentHeroInfo.levelBenefit, parliamentHeroInfo.GetLevelBenefitByLevel(_legendCardData.Level + 1));
				item.SetTextColor(Color.grey);
			}
		}

		// The last row created has its line turned off.
		if (item != null)
		{
			item.SetLineEnabled(false);
		}
		
		_heroBaseBenefitTable.Reposition();
	}

	private void UpdateHeroStarBenefit()
	{
		HeroBookBenefitItem item = null;
		ParliamentHeroInfo parliamentHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
		Dictionary<string, string> h = new Dictionary<string, string>();
		int currentStars = HeroCardUtils.GetCurrentStars(_legendCardData.LegendId);
		// One row per star tier with a non-zero benefit id; AllStarRequirement and
		// AllStarBenefitValue are indexed in step with AllStarBenefit. Tiers at or below the
		// current star count are active: requirements 1, 3 and 5 with 3 stars give two active rows
		// and one grey.
		for (int i = 0; i < parliamentHeroInfo.AllStarBenefit.Length; i++)
		{
			// The dictionary is reused across tiers and Add throws on an existing key, so the old
			// entry is removed first.
			h.Remove("0");
			h.Add("0", parliamentHeroInfo.AllStarRequirement[i].ToString());
			if (parliamentHeroInfo.AllStarBenefit[i] != 0)
			{
				string prefix = ScriptLocalization.GetWithPara("hero_star_level_num", h, true);
				item = CreateBenefitItem(_heroStarBenefitTable.transform, prefix, parliamentHeroInfo.AllStarBenefit[i], parliamentHeroInfo.AllStarBenefitValue[i]);
				if (currentStars >= parliamentHeroInfo.AllStarRequirement[i])
				{
					item.SetTextColor(_benefitActiveColor);
				}
				else
				{
					item.SetTextColor(Color.grey);
				}
			}
		}

		if (item != null)
		{
			item.SetLineEnabled(false);
		}
		
		_heroStarBenefitTable.Reposition();
	}

	private void UpdateHeroSuitBenefit()
	{
		ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
		if (info != null)
		{
			ParliamentSuitGroupInfo suitGroup = ConfigManager.inst.DB_ParliamentSuitGroup.Get(info.heroSuitGroup);
			if (suitGroup != null)
			{
				HeroBookBenefitItem item = null;
				// The raw count is adjusted by GetStartSuitCount against the requirement list,
				// then capped at the largest requirement so it never passes the top tier.
				int activeCount = HeroCardUtils.GetCurrentHeroSuitActiveCount(_legendCardData.LegendId);
				activeCount = HeroCardUtils.GetStartSuitCount(activeCount, suitGroup.AllSuitRequirement);
				activeCount = Mathf.Min(activeCount, Mathf.Max(suitGroup.AllSuitRequirement));
				string[] tids = new string[] { "hero_group_benefit_current_level", "hero_group_benefit_next_level", "hero_group_benefit_max_level" };
				int count = 0;
				int maxCount = 3;
				int max = 0;
				// Tiers with a non-zero benefit whose requirement is at least the active count get
				// rows labelled current, next and max in that order, stopping at three. With
				// requirements 2, 4, 6 and 8 and count 4: tier 4 is current and active, 6 is next,
				// 8 is max, then the loop breaks.
				for (int i = 0; i < suitGroup.AllSuitBenefit.Length; i++)
				{
					if (suitGroup.AllSuitBenefit[i] != 0)
					{
						if (activeCount <= suitGroup.AllSuitRequirement[i])
						{
							Dictionary<string, string> h = new Dictionary<string, string>() { { "0", suitGroup.AllSuitRequirement[i].ToString() },
															{ "1", suitGroup.Name } };
							max = i;
							string prefix = Utils.XLAT(tids[count++]) + ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", h, true);
							item = CreateBenefitItem(_heroSuitBenefitTable.transform, prefix, suitGroup.AllSuitBenefit[i], suitGroup.AllSuitBenefitValue[i]);
							if (activeCount == suitGroup.AllSuitRequirement[i] && count == 1)
							{
								item.SetTextColor(_benefitActiveColor);
							}
						}

						if (maxCount == count)
						{
							break;
						}
					}
				}

				// Fewer than three rows: one more row repeats tier max, the last one shown, under
				// the max label. With requirements 2 and 4 and count 4, tier 4 appears as current
				// and again as max, both active.
				if (count > 0 && count < maxCount)
				{
					Dictionary<string, string> h = new Dictionary<string, string>() { { "0", suitGroup.AllSuitRequirement[max].ToString() },
													{ "1", suitGroup.Name } };
					string prefix2 = Utils.XLAT("hero_group_benefit_max_level") + ScriptLocalization.GetWithPara("hero_appoint_num_group_benefits", h, true);
					item = CreateBenefitItem(_heroSuitBenefitTable.transform, prefix2, suitGroup.AllSuitBenefit[max], suitGroup.AllSuitBenefitValue[max]);
					if (activeCount == suitGroup.AllSuitRequirement[max])
					{
						item.SetTextColor(_benefitActiveColor);
					}
				}

				if (item != null)
				{
					item.SetLineEnabled(false);
				}

				Dictionary<string, string> h2 = new Dictionary<string, string>();
				h2.Add("0", suitGroup.Name);
				_heroSuitName.text = ScriptLocalization.GetWithPara("hero_appoint_group_benefits_name", h2, true);
				_heroSuitBenefitTable.Reposition();
			}
			else
			{
				// No suit group: hide the suit section that UpdateLeftUI just turned on.
				NGUITools.SetActive(_heroSuitNode, false);
				NGUITools.SetActive(_heroSuitFrameNode, false);
			}
		}
	}

	private void ClearBenefitData()
	{
		// Only benefit rows are released here; the slots in _itemDict stay in place.
		for (int i = 0; i < _itemBenefitList.Count; i++)
		{
			var go = _itemBenefitList[i].gameObject;
			go.SetActive(false);
			_itemPool.Release(go);
		}
		_itemBenefitList.Clear();
		_itemPool.Clear();
	}

	private void UpdateAssignButtonStatus()
	{
		// The label is reset first, so with no selection it reads as appoint while both buttons
		// keep their previous visibility.
		_assignButtonText.text = Utils.XLAT("hero_council_position_appoint");

		if (_legendCardData == null)
			return;

		// One of appoint and dismiss is visible at a time, depending on whether the selected card
		// holds its position.
		NGUITools.SetActive(_assignButton.gameObject, !_legendCardData.PositionAssigned);
		NGUITools.SetActive(_removeButton.gameObject, _legendCardData.PositionAssigned);

		if (!_legendCardData.PositionAssigned)
		{
			// If another card already holds this position, the label offers to replace it rather
			// than appoint.
			_assignButtonText.text = HasPositionAssigned(_legendCardData.OriginPosition) ? Utils.XLAT("hero_council_position_replace") : Utils.XLAT("hero_council_position_appoint");
		}
	}

	private bool HasPositionAssigned(int position)
	{
		List<LegendCardData> legendCardDataList = DBManager.inst.DB_LegendCard.GetLegendCardDataListByUid(PlayerData.inst.uid);
		if (legendCardDataList != null)
		{
			return legendCardDataList.Find(x => (x.OriginPosition == position && x.PositionAssigned)) != null;
		}
		return false;
	}

	private HeroBookBenefitItem CreateBenefitItem(Transform parent, string prefix, int benefitId, float value)
	{
		// Points the pool at the benefit prefab and the given section table before each row is
		// taken.
		_itemPool.Initialize(_benefitItemPrefab.gameObject, parent.gameObject);
		GameObject go = _itemPool.AddChild(parent.gameObject);
		go.SetActive(true);
		HeroBookBenefitItem item = go.GetComponent<HeroBookBenefitItem>();
		_itemBenefitList.Add(item);

		PropertyDefinition info = ConfigManager.inst.DB_Properties[benefitId];
		// A benefit id that DB_Properties does not resolve still gives a row, named "unknow" and
		// showing the raw value.
		string benefitName = info != null ? info.Name : "unknow";
		string displayValue = info != null ? info.ConvertToDisplayString(value, false, true) : value.ToString();
		// Rows read "prefix name value", or "name value" when the prefix is empty.
		if (string.IsNullOrEmpty(prefix))
		{
			item.SetData(string.Format("{0} {1}", benefitName, displayValue));
		}
		else
		{
			item.SetData(string.Format("{0} {1} {2}", prefix, benefitName, displayValue));
		}

		return item;
	}

	public class Parameter : Dialog.DialogParameter
	{
		/// <summary>
		/// Position id, also used in string form as the DB_Parliament key in UpdatePanelInfo.
		/// </summary>
		public int heroPosition;
	}
}
