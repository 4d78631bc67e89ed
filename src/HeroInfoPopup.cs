/*
 * Item popup with name, description and slot; closing only deactivates its GameObject.
 */
using UnityEngine;
using DB;

public class HeroInfoPopup : MonoBehaviour
{
    public UILabel itemName;
	public UILabel itemDescription;
	public ItemSlot_New itemSlot;

    public void Init(long itemId)
    {
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
    }
}
