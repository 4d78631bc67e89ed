/*
 * Draws one collapsible round of a battle report. It spawns one label per content line from a
 * template label and stacks them downward. Only the first round starts expanded, and toggling
 * notifies any toggleRound subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoundInfo : MonoBehaviour
{
	public class Data
	{
		public List<string> content;
	}
	private int id;
	
	public GameObject roundHeader;
	public GameObject roundContent;
	public UILabel roundLbl;
	public UISprite togglemark;
	
	private List<GameObject> pool = new List<GameObject>();
	
	/// <summary>
	/// Raised after the user toggles the round, once the new state is applied.
	/// </summary>
	public event Action toggleRound;
	
	public void SeedData(int roundid,Data d)
	{
		id = roundid;
		// Lines are spaced 1.3 label heights apart from the template's y. Example: height 20 and
		// start y 0 put the lines at 0, -26 and -52.
		float height = roundLbl.height * 1.3f;
		float heightoff = roundLbl.transform.localPosition.y;
		// The header shows roundid + 1, so round 0 is labeled 1.
		roundHeader.GetComponentInChildren<UILabel>().text = I2.Loc.ScriptLocalization.Get("battle_report_damagedetails_uppercase_round",true) +" "+ (roundid+1);
		foreach (string content in d.content)
		{
			GameObject lblitem = PrefabManagerEx.Instance.Spawn(roundLbl.gameObject,roundLbl.transform.parent);
			pool.Add(lblitem);
			Vector3 localpos = roundLbl.transform.localPosition;
			localpos.y = heightoff;
			lblitem.transform.localPosition = localpos;
			heightoff = heightoff - height;
			lblitem.SetActive(true);
			UILabel l = lblitem.GetComponent<UILabel>();
			l.text = content;
			
		}
		// The template is hidden only after cloning; Reset re-enables it for the next SeedData.
		roundLbl.gameObject.SetActive(false);
		ToggleRoundInfo(roundid==0);
	}
	
	public void ToggleRoundInfo(bool show)
	{
		roundContent.SetActive(show);
		// The mark is turned 180 degrees while the content is open and left at zero while closed.
		togglemark.transform.localEulerAngles = !roundContent.activeSelf ? Vector3.zero : new Vector3(0,0,180);
	}
	
	public void OnTogglePressed()
	{
		ToggleRoundInfo(!roundContent.activeSelf);
		if(null!=toggleRound)
			toggleRound();
		
	}
	
	/// <summary>
	/// Destroys the spawned lines and restores the template, open content and unrotated mark, which
	/// SeedData expects.
	/// </summary>
	public void Reset()
	{
		foreach( GameObject go in pool)
		{
			go.transform.parent = null;
			PrefabManagerEx.Instance.Destroy(go);
		}
		pool.Clear();
		roundContent.SetActive(true);
		roundLbl.gameObject.SetActive(true);
		togglemark.transform.localEulerAngles = Vector3.zero;
	}
}
