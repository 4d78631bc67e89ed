/*
 * Popup listing stronghold stats for levels 1 to 30. Each row is a copy of the item template,
 * stacked downward by the template height. A row shows its level, the troop count and the tier,
 * taken from Benefit_Value_1 and Benefit_Value_2 truncated to integers. Rows are rebuilt on every
 * show.
 */
using UnityEngine;
using System.Collections.Generic;
using UI;

using Random = UnityEngine.Random;

public class BuildingInfoStrongholdMoreInfo : Popup
{
	public GameObject mBuildingStatsItemPrefab;

	List<GameObject> items = new List<GameObject>();

	private void ToShow()
	{
		float y = mBuildingStatsItemPrefab.transform.localPosition.y;
		float height = mBuildingStatsItemPrefab.GetComponent<UIWidget>().height;

		// Rows from an earlier show are removed first.
		foreach (var item in items) {
			GameObject.Destroy(item);
		}
		items.Clear();

		for (int i = 1; i <= 30; ++i) {
			string key = "stronghold_" + i.ToString();
			BuildingInfo info = ConfigManager.inst.DB_Building.GetData(key);

			var e = Utils.DuplicateGOB(mBuildingStatsItemPrefab);
			e.SetActive(true);
			Utils.SetLPY(e, y);
			y -= height;

			int troopCount = (int)info.Benefit_Value_1;
			int troopTier = (int)info.Benefit_Value_2;
			e.GetComponent<BuildInfoResourceStatItem>().SetDetails(troopCount.ToString(), troopTier, i);

			items.Add(e);
		}
	}
		
	public void OnBackBtnPressed()
	{
        UIManager.inst.CloseTopPopup();
    }

	public override void OnShow(UIControler.UIParameter orgParam)
	{
		base.OnShow(orgParam);
		ToShow();
	}
}
