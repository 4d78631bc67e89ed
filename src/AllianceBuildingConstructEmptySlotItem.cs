/*
 * Action for the empty join row: asks the PVP controller to reinforce the tile that is currently
 * selected.
 */
using UnityEngine;

public class AllianceBuildingConstructEmptySlotItem : MonoBehaviour
{
	public void Join()
	{
		PVPSystem.Instance.Controller.ReinforceCurTile();
	}
}
