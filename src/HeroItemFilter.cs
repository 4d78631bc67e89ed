/*
 * Equipment filter shown in the hero screen's right pane for the inventory layout. It holds the
 * selected and equipped item ids and the slot template and grid, and links back to HeroDlg2 so it
 * can leave that layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB;

public class HeroItemFilter : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public enum ButtonType
		{
			Equip,
			Enhance,
			Embed
		}

		public UIButton equip;
		public UIButton enhance;
		public UIButton embed;
		public UILabel equipText;

		/// <summary>
		/// Maps a button type to its serialized button; an unlisted value yields null.
		/// </summary>
		public UIButton this[ButtonType type]
		{
			get
			{
				switch (type)
				{
					case ButtonType.Equip:
						return equip;
					case ButtonType.Enhance:
						return enhance;
					case ButtonType.Embed:
						return embed;
					default:
						return null;
				}
			}
		}

	}
	
	public long selectItemId;
	public long equipedId;
	Dictionary<long, DB.InventoryItemData> items;
	Dictionary<long, ItemSlot_New> itemSlots;
	public HeroDlg2 heroDlg;

	[SerializeField]
    Panel panel;

	public GameObject itemSlotOrg;
	public UIGrid itemSlotsGrid;

	public GameObject filterArrows;

	public UILabel itemTypeName;

	int _itemTypeFilterIndex = 0;
	
	public HeroInfoPopup infoPopup;

	public int accessorySlotIndex = -1;

	public void SlotClicked(long itemId)
	{
	}

	public void OnHelpClick()
	{
        // The popup is activated before Init receives the selected item id.
        infoPopup.gameObject.SetActive(true);
        infoPopup.Init(selectItemId);
	}

	public void OnEquipClick()
	{
	}

	public void OnEnhanceClick()
	{
	}

	public void EmbedClick()
	{
	}

	public void OnBackClick()
	{
		// Back returns both panes to the default layout and hides the dialog's back button.
		heroDlg.SelectRightArea(HeroDlg2.HeroRightType.none);
        heroDlg.SelectLeftArea(HeroDlg2.HeroLeftType.none);
		heroDlg.backButton.SetActive(false);
	}
}
