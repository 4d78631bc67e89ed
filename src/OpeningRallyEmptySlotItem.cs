/*
 * Component for the rally slot with no member; its join handler performs no action.
 */
using UnityEngine;

public class OpeningRallyEmptySlotItem : MonoBehaviour
{
	public void JoinHandler()
    {
    }
}
