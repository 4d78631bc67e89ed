/*
 * Shows one parliament hero. It instantiates the ParliamentHeroItem prefab under scaleContainer
 * and decodes the hero card from the given hashtable. It then fills the labels from the parliament
 * hero and parliament config tables. Reset destroys every ParliamentHeroItem under scaleContainer,
 * including inactive ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParliaInfo : MonoBehaviour
{
	public class Data
	{
		public Hashtable myLegend;
	}
	
	public GameObject parliaContainer;
	public GameObject scaleContainer;

	public UILabel legendname;
	public UILabel level;
	public UILabel username;
	public UILabel score;
	
	List<ParliamentHeroItem> _AllParliamentHeroItem = new List<ParliamentHeroItem>(); //任免武将列表
	
	public void SeedData(Hashtable myLegend,string _username)
	{
		CreateParliament(myLegend,_username);
	}

	/// <summary>
	/// The card is decoded from myLegend, and its LegendId finds the hero's parliament position.
	/// The "username" label is filled with that position's name when the position exists in config,
	/// and otherwise keeps its old text. A LegendId with no parliament hero row would fail at
	/// ParliamentPosition.
	/// </summary>
	public void CreateParliament(Hashtable myLegend,string _username)
	{
		//英雄任免
		GameObject obj_hero = AssetManager.Instance.HandyLoad("Prefab/UI/Common/ParliamentHeroItem") as GameObject;
		ParliamentHeroItem pHeroItem = CreateHeroBookItem(obj_hero);
		DB.LegendCardData card = new DB.LegendCardData ();
		card.Decode(myLegend,0);
		pHeroItem.SetData(card);
		ParliamentHeroInfo ParlHeroInfo = ConfigManager.inst.DB_ParliamentHero.Get ((int)card.LegendId);
		ParliamentInfo ParlInfo = ConfigManager.inst.DB_Parliament.Get (ParlHeroInfo.ParliamentPosition.ToString());
		if (ParlInfo != null) {
			username.text = ParlInfo.Name;
		}
		legendname.text = card.HeroName;
		// The score is put into the localized template through its "0" parameter.
		score.text = I2.Loc.ScriptLocalization.GetWithPara("hero_score_level_num",new Dictionary<string, string>{{"0", card.Score.ToString()}},true);
		pHeroItem.ShowlabelLevel (true);
		
	}



	/// <summary>
	/// The item is kept in _AllParliamentHeroItem and parented under scaleContainer with unit scale
	/// at the origin, so it takes the container's scale.
	/// </summary>
	protected ParliamentHeroItem CreateHeroBookItem(GameObject _HeroBookItemTemplate)
	{
		GameObject go = GameObject.Instantiate(_HeroBookItemTemplate) as GameObject;		
		ParliamentHeroItem item = go.GetComponent<ParliamentHeroItem>();		
		_AllParliamentHeroItem.Add(item);
		go.transform.SetParent(scaleContainer.transform);
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;	
		return item;
	}

	public void Reset()
	{
		ParliamentHeroItem[] items = scaleContainer.GetComponentsInChildren<ParliamentHeroItem>(true);
		foreach(ParliamentHeroItem i in items)
		{
			i.transform.parent = null;
			UnityEngine.Object.Destroy(i.gameObject);
		}

	}



}
