/*
 * One selectable hero entry in the assignment list. SetData stores a legend card and fills the
 * portrait, name, level, title and stars from it and its ParliamentHero config. A click forwards
 * the stored card through OnHeroFramePressed, and RefreshUI toggles the highlight by comparing
 * legend ids. The dialog subscribes to the event and calls RefreshUI on every slot after each
 * press.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DB;
using I2.Loc;

public class HeroPositionAssignSlot : MonoBehaviour
{
	[SerializeField] private ParliamentHeroItem _parliamentHeroItem;
	[SerializeField] private UILabel _heroNameText;
	[SerializeField] private UILabel _heroLevelText;
	[SerializeField] private UILabel _heroTitleText;
	[SerializeField] private GameObject _highlightNode;
	[SerializeField] private UISprite _heroFrameSprite;
	[SerializeField] private ParliamentHeroStar _parliamentHeroStar;

	/// <summary>
	/// Public delegate field; the owner adds and removes its handler as slots are taken from and
	/// returned to a pool.
	/// </summary>
	public Action<LegendCardData> OnHeroFramePressed;

	private LegendCardData _legendCardData;

	/// <summary>
	/// Returns 0 when no card is set.
	/// </summary>
	public int LegendId { get { return _legendCardData != null ? _legendCardData.LegendId : 0; } }

	public void SetData(LegendCardData legendCardData)
	{
		_legendCardData = legendCardData;
		
		UpdateUI();
	}

	public void OnHeroFrameClicked()
	{
		// An empty slot never raises the event.
		if (_legendCardData == null)
			return;

		if (OnHeroFramePressed != null)
		{
			OnHeroFramePressed(_legendCardData);
		}
	}

	public void RefreshUI(LegendCardData legendCardData)
	{
		// Highlighted only when this slot holds a card with the same LegendId; the argument must
		// not be null.
		NGUITools.SetActive(_highlightNode, _legendCardData != null && _legendCardData.LegendId == legendCardData.LegendId);
	}

	private void UpdateUI()
	{
		if (_legendCardData == null)
			return;
		
		_parliamentHeroItem.SetData(_legendCardData, true);
		ParliamentHeroInfo info = ConfigManager.inst.DB_ParliamentHero.Get(_legendCardData.LegendId);
		// Without config for this legend id, the portrait is still set, but the name, level,
		// title, stars and frame colour keep their earlier values.
		if (info != null)
		{
			_parliamentHeroItem.SetGrey(info.quality, false);

			_heroNameText.text = info.Name;
			_heroNameText.color = info.QualityColor;

			Dictionary<string, string> h = new Dictionary<string, string>();
			h.Add("0", _legendCardData.Level.ToString());
			_heroLevelText.text = ScriptLocalization.GetWithPara("id_lv_num", h, true);
			_heroTitleText.text = HeroCardUtils.GetHeroTitle(_legendCardData.LegendId);
			_parliamentHeroStar.SetData(info, _legendCardData, false);

			_heroFrameSprite.color = info.QualityColor;
		}
	}
}
