/*
 * Shows the outcome of one hero recruit payload without any flip animation. SetData first destroys
 * any card it made before, then picks a prefab by the payload's type string, instantiates it under
 * m_CardFront and fills it from config lookups. The types "hero_to_chip", "chip" and "hero" use
 * the hero card prefab, "item" uses the lucky-draw prefab, and any other type leaves no card. The
 * payload is kept so GetHeroInfo can look the hero up again later.
 */
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroCardResult : MonoBehaviour
{
	public const string LUCKY_DRAW_PATH = "Prefab/UI/Common/HeroLuckyDraw";
	public const string CARD_PATH = "Prefab/UI/Common/ParliamentHeroCard";

	public GameObject m_CardFront;
	public ParticleSystem m_ParticleSystem;

	/// <summary>
	/// The card instance this component created and owns; Reset destroys it, so SetData keeps at
	/// most one of its cards under m_CardFront at a time.
	/// </summary>
	private GameObject m_HeroCard;

	private HeroRecruitPayloadData m_HeroPayload;

	/// <summary>
	/// Clear before Play restarts the burst from empty so particles left from an earlier result do
	/// not linger; passing true also plays child systems. Nothing happens when no system is
	/// assigned.
	/// </summary>
	private void PlayVFX()
	{
		if (m_ParticleSystem)
		{
			m_ParticleSystem.Clear();
			m_ParticleSystem.Play(true);
		}
	}

	public void SetData(HeroRecruitPayloadData heroPayload)
	{
		// Destroying the previous card first keeps repeated SetData calls from stacking cards
		// under m_CardFront.
		Reset();
		
		m_HeroPayload = heroPayload;
		// A hero converted into chips: the card shows fragment data, and a toast fills placeholder
		// 0 with the hero name, 1 with the chip item's name and 2 with the amount. Particles play
		// only when the hero's quality equals 3.
		if (m_HeroPayload.type == "hero_to_chip")
		{
			m_HeroCard = CreateParliamentHeroCard();
			ParliamentHeroCard parliamentHeroCard = m_HeroCard.GetComponent<ParliamentHeroCard>();
			ParliamentHeroInfo hero = ConfigManager.inst.DB_ParliamentHero.Get(m_HeroPayload.hero_id);
			parliamentHeroCard.SetFragmentData(hero, m_HeroPayload.num);
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(hero.chipItem);
			Dictionary<string, string> h = new Dictionary<string, string>();
			h["0"] = hero.Name;
			h["1"] = itemInfo.LocName;
			h["2"] = m_HeroPayload.num.ToString();
			string message = ScriptLocalization.GetWithPara("toast_hero_summon_duplicate_description", h, true);
			UIManager.inst.toast.Show(message, null, 4f, false);
			if (hero != null && hero.quality == 3)
			{
				PlayVFX();
			}
		}
		else if (m_HeroPayload.type == "chip")
		{
			m_HeroCard = CreateParliamentHeroCard();
			ParliamentHeroCard parliamentHeroCard = m_HeroCard.GetComponent<ParliamentHeroCard>();
			ParliamentHeroInfo hero = ConfigManager.inst.DB_ParliamentHero.Get(m_HeroPayload.hero_id);
			parliamentHeroCard.SetFragmentData(hero, m_HeroPayload.num);
			if (hero != null && hero.quality == 3)
			{
				PlayVFX();
			}
		}
		else if (m_HeroPayload.type == "hero")
		{
			m_HeroCard = CreateParliamentHeroCard();
			ParliamentHeroCard parliamentHeroCard = m_HeroCard.GetComponent<ParliamentHeroCard>();
			ParliamentHeroInfo hero = ConfigManager.inst.DB_ParliamentHero.Get(m_HeroPayload.hero_id);
			parliamentHeroCard.SetData(hero);
			if (hero != null && hero.quality == 3)
			{
				PlayVFX();
			}
		}
		else if (m_HeroPayload.type == "item")
		{
			m_HeroCard = CreateHeroLuckyDraw();
			ParliamentHeroLuckyDraw parliamentHeroLuckyDraw = m_HeroCard.GetComponent<ParliamentHeroLuckyDraw>();
			ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(m_HeroPayload.item_id);
			parliamentHeroLuckyDraw.SetData(itemInfo, m_HeroPayload.num);
		}
	}

	/// <summary>
	/// Looks the hero up in config on every call rather than caching it, so SetData must have run
	/// first.
	/// </summary>
	public ParliamentHeroInfo GetHeroInfo()
	{
		return ConfigManager.inst.DB_ParliamentHero.Get(m_HeroPayload.hero_id);
	}

	public void Reset()
	{
		if (m_HeroCard)
		{
			Destroy(m_HeroCard);
			m_HeroCard = null;
		}
	}

	private GameObject CreateHeroLuckyDraw()
	{
		// The loaded asset is handed back right after Instantiate and only the clone is used from
		// here on. Local position and scale are reset after SetParent so the card sits centred at
		// unit scale inside m_CardFront, whatever the parent's own transform.
		GameObject go = Instantiate(AssetManager.Instance.Load(LUCKY_DRAW_PATH)) as GameObject;
		AssetManager.Instance.UnLoadAsset(LUCKY_DRAW_PATH);
		go.transform.SetParent(m_CardFront.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.SetActive(true);
		return go;
	}

	private GameObject CreateParliamentHeroCard()
	{
		GameObject go = Instantiate(AssetManager.Instance.Load(CARD_PATH)) as GameObject;
		AssetManager.Instance.UnLoadAsset(CARD_PATH);
		go.transform.SetParent(m_CardFront.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.SetActive(true);
		return go;
	}
}
