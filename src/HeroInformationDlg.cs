/*
 * Item information view for the hero screen's left pane. Its Panel groups the serialized slot,
 * labels, benefit grid and scroll view references.
 */
using UnityEngine;
using System;
using DB;

public class HeroInformationDlg : MonoBehaviour
{
	[System.Serializable]
	protected class Panel 
	{
		public ItemSlot_New itemSlot;
		public UILabel itemName;
		public UILabel itemDetail;
		public UILabel itemLevel;
		public UIGrid benefitsGrid;
		public UIScrollView scrollView;
		public ItemSkillBenefitCompareSlot benefitSlotOrg;
	}
	
	[SerializeField]
	Panel panel;

    public void Setup(long itemId)
    {
    }
}
