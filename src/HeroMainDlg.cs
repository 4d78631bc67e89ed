/*
 * Main hero panel for the right pane, with serialized labels, an experience slider and equipment
 * slots, plus the customize popups. It calls Fresh each time it is enabled, and HeroDlg2 also
 * calls Fresh when it selects the default right layout.
 */
using UnityEngine;
using System;
using DB;

public class HeroMainDlg : MonoBehaviour
{
	[Serializable]
	protected class Panel
	{
		public UILabel heroName;
		public UILabel heroLevel;
		public UISlider heroExpSlider;
		public UILabel heroExpSliderText;
		public UILabel heroSkill;
		public UITexture heroIcon;
		public EquipmentSlot slotHelm;
		public EquipmentSlot slotChest;
		public EquipmentSlot slotGlove;
		public EquipmentSlot slotLeg;
		public EquipmentSlot slotWeapon;
	}
	
	[SerializeField]
    Panel panel;

    public HeroItemFilter equipmentFilter;

    public GameObject customizeHeroPopup;
    public GameObject customizeHeroConfirmPopup;

    public HeroDlg2 heroDlg;

    public void OnEnable()
    {
        // Enabling runs Init, which only calls Fresh.
        Init();
    }

    public void Init()
    {
        Fresh();
    }

	public void Fresh()
	{
	}

    public void CheckHelm()
    {
    }

    public void CheckChest()
    {
    }

    public void CheckGlove()
    {
    }

    public void CheckLeg()
    {
    }

    public void CheckWeapon()
    {
    }

	public void CheckAccessory0()
	{
	}

	public void CheckAccessory1()
	{
	}

	public void CheckAccessory2()
	{
	}

	private void CheckAccessorySlot(int slotIndex, HeroData tmpHeroData)
	{
	}

    public void CustomizeButton()
    {
        // The 3D hero model is hidden while the customize popup is open and shown again when the
        // popup closes.
        customizeHeroPopup.SetActive(true);
        heroDlg.heroModelDlg.gameObject.SetActive(false);
    }

    public void CustomizeSubmitButton()
    {
        customizeHeroConfirmPopup.SetActive(true);
    }

    public void CustomizeCloseButton()
    {
        customizeHeroPopup.SetActive(false);
        heroDlg.heroModelDlg.gameObject.SetActive(true);
    }

    public void CustomizeConfirmOkayButton()
    {
        // Confirming closes both popups and restores the model view.
        customizeHeroConfirmPopup.SetActive(false);
        customizeHeroPopup.SetActive(false);
        heroDlg.heroModelDlg.gameObject.SetActive(true);
    }

    public void CustomizeConfirmCloseButton()
    {
        // Closing the confirmation leaves the customize popup open.
        customizeHeroConfirmPopup.SetActive(false);
    }

}
