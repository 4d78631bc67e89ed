/*
 * Plays a card-flip reveal for one recruit payload and calls back when it ends. Play stores the
 * payload and callback and rebinds m_Animator; without an animator it goes straight to
 * OnAnimationDone, which squashes m_CardBack to zero width over 0.2 s. When that tween finishes,
 * OnFlipBackFinished builds the revealed card under m_CardFront by payload type and widens it from
 * zero to full over 0.2 s. OnFlipFrontFinished then disables the animator and invokes the
 * callback. Tweens report back by method name through eventReceiver, so those handler names must
 * match the strings.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UI;
using UnityEngine;

public class HeroCardRotator : MonoBehaviour
{
	public const string LUCKY_DRAW_PATH = "Prefab/UI/Common/HeroLuckyDraw";
	public const string CARD_PATH = "Prefab/UI/Common/ParliamentHeroCard";

	public GameObject m_CardFront;
	public GameObject m_CardBack;
	public Animator m_Animator;
	public ParticleSystem m_ParticleSystem;

	private GameObject m_HeroCard;

	/// <summary>
	/// Tweens are added as components by UITweener.Begin; Reset destroys them along with the card
	/// so a new Play starts again from the back face.
	/// </summary>
	private TweenScale m_TweenBack;
	private TweenScale m_TweenCard;

	private HeroRecruitPayloadData m_HeroPayload;
	/// <summary>
	/// Reset clears this, so a Play that interrupts a running flip drops the earlier callback and
	/// it is never invoked.
	/// </summary>
	private Action m_Callback;

	public void Play(HeroRecruitPayloadData heroPayload, Action callback)
	{
		// Reset must run before the callback is stored because Reset itself nulls m_Callback;
		// swapping the two lines would lose the new callback.
		Reset();
		m_Callback = callback;

		m_HeroPayload = heroPayload;

		Rebind();
	}

	public ParliamentHeroInfo GetHeroInfo()
	{
		return ConfigManager.inst.DB_ParliamentHero.Get(m_HeroPayload.hero_id);
	}

	/// <summary>
	/// Animator.Rebind returns the animator to its default state, so the reveal starts over on each
	/// Play. With no animator the back-face tween starts immediately.
	/// </summary>
	private void Rebind()
	{
		if (m_Animator)
		{
			m_Animator.enabled = true;
			m_Animator.Rebind();
		}
		else
		{
			OnAnimationDone();
		}
	}

	public void Reset()
	{
		if (m_TweenBack)
		{
			Destroy(m_TweenBack);
			m_TweenBack = null;
		}
		if (m_TweenCard)
		{
			Destroy(m_TweenCard);
			m_TweenCard = null;
		}
		if (m_HeroCard)
		{
			Destroy(m_HeroCard);
			m_HeroCard = null;
		}

		// Restores the back face, which the previous flip left at zero x scale, so the next flip
		// starts with it fully visible.
		m_CardBack.transform.localScale = Vector3.one;
		m_Callback = null;
	}

	private void PlayVFX()
	{
		if (m_ParticleSystem)
		{
			m_ParticleSystem.Clear();
			m_ParticleSystem.Play(true);
		}
	}

	/// <summary>
	/// Runs when the back-face tween ends. It builds the front card the same way
	/// HeroCardResult.SetData does, then starts the second half of the flip on that card.
	/// </summary>
	private void OnFlipBackFinished()
	{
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

		// The front card starts at x scale 0 and grows to 1 in 0.2 s, mirroring the back tween
		// that collapsed from 1 to 0.
		m_TweenCard = UITweener.Begin<TweenScale>(m_HeroCard, 0.2f);
		m_TweenCard.from = new Vector3(0, 1f, 1f);
		m_TweenCard.to = Vector3.one;
		// eventReceiver plus callWhenFinished call OnFlipFrontFinished on this GameObject by name,
		// so renaming that method breaks the chain.
		m_TweenCard.eventReceiver = gameObject;
		m_TweenCard.callWhenFinished = "OnFlipFrontFinished";
	}

	/// <summary>
	/// Final step of the flip: disables the animator that Rebind enabled, then reports completion
	/// to whoever called Play.
	/// </summary>
	private void OnFlipFrontFinished()
	{
		if (m_Animator)
		{
			m_Animator.enabled = false;
		}

		if (m_Callback != null)
		{
			m_Callback();
		}
	}

	private GameObject CreateHeroLuckyDraw()
	{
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

	private void OnAnimationDone()
	{
		// Scales the back from (1,1,1) to (0,1,1), collapsing it horizontally as the first half of
		// a turn; OnFlipBackFinished then reveals the front.
		m_TweenBack = UITweener.Begin<TweenScale>(m_CardBack, 0.2f);
		m_TweenBack.from = Vector3.one;
		m_TweenBack.to = new Vector3(0, 1f, 1f);
		m_TweenBack.eventReceiver = gameObject;
		m_TweenBack.callWhenFinished = "OnFlipBackFinished";
	}
}
