/*
 * Shows a scout report about another player. OnOpen turns the Hashtable parameter into a typed
 * ScoutReportContent and keeps the type string for the title; OnShow then calls Init to fill the
 * dialog, and OnHide calls Reset to undo it. Init writes the target's name, coordinates, power and
 * portrait, spawns one reward item per summarized resource from the resreward template, seeds the
 * troop and boost DefendInfo sections, and stacks the sections with ArrangeLayout. Spawned rewards
 * are kept in pool so Reset can return them to PrefabManagerEx. OnOpen must run before OnShow,
 * since Init reads src.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

public class WatchtowerReport
{
	public ScoutReportContent payload;
}

public class WatchtowerDetailDlg : Dialog
{
	public class Parameter : DialogParameter
	{
		/// <summary>
		/// Raw report data that OnOpen deserializes into src; type becomes the title text.
		/// </summary>
		public Hashtable hashtable;
		public string type;
	}

	ScoutReportContent src;
	string troopType;

	#region trigger	
	public UILabel title;	
	public UIScrollView sv;	
	public UISprite underline;	
	public UILabel tarname;	
	public UILabel tarpos;	
	public UILabel tarpower;	
	public UITexture taricon;	
	public GameObject resGroup;	
	public ItemInfo resreward;	
	public GameObject troopdetailGroup;	
	public GameObject troopdetailContent;	
	public GameObject boostGroup;	
	public GameObject boostContent;	
	public GameObject playerinfo;	
	public UILabel upgradeinfo;
	#endregion

	/// <summary>
	/// Reward items spawned by Init and released by Reset.
	/// </summary>
	private List <GameObject> pool = new List<GameObject> ();

	/// <summary>
	/// Horizontal spacing between reward items, passed to Utils.ArrangePosition.
	/// </summary>
	public float gapX = 100;

	void Init()
	{
		// Without a user name, only the upgrade notice is shown, and the method stops before any
		// label, the title included, is filled.
		if (src.user_name == null) {
			upgradeinfo.gameObject.SetActive(true);
			playerinfo.SetActive(false);
			resGroup.SetActive (false);
			troopdetailGroup.SetActive (false);
			return;
		}
		upgradeinfo.gameObject.SetActive(false);
		playerinfo.SetActive(true);
		resGroup.SetActive (true);
		troopdetailGroup.SetActive (true);

		List<ItemInfo.Data> resData = new List<ItemInfo.Data>();
		src.SummarizeResourceReward (ref resData);

		title.text = troopType;

		// A null acronym adds nothing to the concatenation, so the name stands alone; the acronym
		// "AB" with the name "Foo" gives "(AB)Foo".
		string village = src.acronym != null ? "(" + src.acronym + ")" : null;
		string namestr = village + src.user_name; 
		tarname.text = namestr;
		tarpos.text = MapUtils.GetCoordinateString (src.k, src.x, src.y);
		tarpower.text = src.power;
		CustomIconLoader.Instance.requestCustomIcon(taricon, DB.UserData.GetPortraitIconPath (int.Parse(src.portrait)), src.icon);
		// Makes the underline as wide as the coordinate label.
		underline.width = tarpos.width;

		if (resData.Count > 0) {
			resGroup.SetActive (true);
			List<Vector3> pos = new List<Vector3>(resData.Count);
			// Computes one position per reward from the template's local position, spaced gapX
			// apart; items are seeded in the same order as resData.
			Utils.ArrangePosition (resreward.transform.localPosition, resData.Count, gapX, 0, ref pos);
			for(int i=0; i<pos.Count; i++){
				GameObject go = PrefabManagerEx.Instance.Spawn(resreward.gameObject, resreward.transform.parent);
				pool.Add(go);
				go.transform.localPosition = pos[i];
				go.GetComponent<ItemInfo>().SeedData(resData[i]);
			}
		} else {
			resGroup.SetActive(false);
		}

		// With no troop data, both sections are hidden and the method returns before the layout
		// pass.
		if (src.troops == null) {
			troopdetailGroup.SetActive (false);
			boostGroup.SetActive(false);
			return;
		}

		DefendTroopDetail defendtroop = null;
		// Only the "march" entry feeds the troop section.
		if (src.troops.TryGetValue ("march", out defendtroop)) {
			troopdetailGroup.SetActive (true);
			DefendInfo.Data data = new DefendInfo.Data ();
			defendtroop.SummarizeDefendTroop (ref data);
			DefendInfo info = troopdetailGroup.GetComponent<DefendInfo> ();
			info.SeedData (I2.Loc.ScriptLocalization.Get ("scout_report_section_uppercase_troops"), data);
			// Expanding or collapsing the section calls ArrangeLayout, so the boost section is
			// placed again under it.
			info.toggleDefendInfo += ArrangeLayout;
		} else {
			troopdetailGroup.SetActive(false);
		}

		if (src.battle_boost != null) {
			boostGroup.SetActive(true);
			DefendInfo.Data data = new DefendInfo.Data();
			src.SummarizeDefendBoost(ref data);
			DefendInfo info = boostGroup.GetComponent<DefendInfo>();
			info.SeedData(I2.Loc.ScriptLocalization.Get("scout_report_section_uppercase_boostdetails"), data);
			info.toggleDefendInfo += ArrangeLayout;
		} else {
			boostGroup.SetActive(false);
		}

		ArrangeLayout ();
		HideTemplate (true);
	}

	public void OnBackBtnPressed()
	{
		UIManager.inst.BackToPreDlg(null, null);
	}

	public void GotoTarget()
	{
		// A target in a kingdom that cannot be reached only gets a toast, and nothing else
		// changes.
		if (!MapUtils.CanGotoTarget(int.Parse(src.k)))
		{
			UIManager.inst.toast.Show(Utils.XLAT("toast_kingdom_target_different_kingdom"));
			return;
		}

		// Switching into PVP mode hides the city camera; if the game is already in that mode,
		// neither is touched.
		if (GameEngine.Instance.CurrentGameMode != GameEngine.GameMode.PVPMode)
		{
			UIManager.inst.cityCamera.gameObject.SetActive(false);
			GameEngine.Instance.CurrentGameMode = GameEngine.GameMode.PVPMode;
		}

		// k, x and y are stored as strings in the report and are parsed here into the pending goto
		// coordinate.
		PVPMap.PendingGotoRequest = new Coordinate(int.Parse(src.k), int.Parse(src.x), int.Parse(src.y));
		
		UIManager.inst.CloseDlg(null);
	}

	void ArrangeLayout ()
	{
		// When no rewards are shown, the troop section moves up into the reward section's
		// position.
		if (troopdetailGroup.activeSelf && !resGroup.activeSelf) {
			troopdetailGroup.transform.localPosition = resGroup.transform.localPosition;
		}
		if (boostGroup.activeSelf) {
			// Places the boost section directly under the troop section's measured height: the
			// troop section at y -100 with height 300 puts the boost section at y -400.
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds (troopdetailGroup.transform);
			float y = troopdetailGroup.transform.localPosition.y - b.size.y;
			Vector3 lp = boostGroup.transform.localPosition;
			lp.y = y;
			boostGroup.transform.localPosition = lp;
		}
	}

	private void Reset()
	{
		this.sv.ResetPosition();
		// Shows the template again, undoing Init's HideTemplate(true).
		HideTemplate (false);
		foreach (GameObject go in pool) {
			// Detaches each item from the dialog before handing it back to PrefabManagerEx.
			go.transform.parent = null;
			PrefabManagerEx.Instance.Destroy(go);
		}
		pool.Clear ();
		troopdetailGroup.GetComponent<DefendInfo> ().Reset ();
		boostGroup.GetComponent<DefendInfo> ().Reset ();
		resGroup.SetActive(false);
		troopdetailGroup.SetActive (false);
		boostGroup.SetActive (false);
	}

	private void HideTemplate(bool hide){
		resreward.gameObject.SetActive (!hide);
	}

	public override void OnOpen (UIControler.UIParameter orgParam)
	{
		base.OnOpen (orgParam);
		Parameter param = orgParam as Parameter;
		// Round-trips through JSON so that JsonFx can map the Hashtable onto ScoutReportContent's
		// fields.
		string json = Utils.Object2Json (param.hashtable);
		src = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<ScoutReportContent>(json);
		troopType = param.type;
	}

	public override void OnShow (UIControler.UIParameter orgParam)
	{
		base.OnShow (orgParam);
		Init ();
	}
	
	public override void OnHide (UIControler.UIParameter orgParam)
	{
		base.OnHide (orgParam);
		Reset ();
	}

}
