/*
 * Anniversary new-lord page. It shows two fixed portrait textures and a castle image picked by the
 * player's stronghold level. The buy button opens the IAP store focused on the group that contains
 * one specific anniversary portrait package.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewLordController : AnniversaryOtherController {

	public UITexture malePortrait;
	public UITexture femalePortrait;
	public UITexture newCastle;

	private const string MALE_PATH = "Texture/Hero/player_portrait_9";
	private const string FEMALE_PATH = "Texture/Hero/player_portrait_10";
	private const string NEW_CASTLE = "Texture/SuperLogin/Castle/";
    /// <summary>
    /// The package whose group the store is opened on, if it is currently available.
    /// </summary>
    private const string PACKAGE_ID_TO_BE_FOUCUSED = "iap_package_anniversary_portrait_male_2";

    public override void UpdateUI ()
	{
		UpdatePageContent ();
		LoadLordPortrait ();
	}

	public override void UpdatePageContent ()
	{
		base.UpdatePageContent ();
		eventDescription.text = Utils.XLAT ("item_portrait_anniversary_description");
		buttonLabel.text = Utils.XLAT ("id_uppercase_buy");
	}

	private void LoadLordPortrait()
	{
		BuilderFactory.Instance.HandyBuild (malePortrait, MALE_PATH, null, true, false, string.Empty);
		BuilderFactory.Instance.HandyBuild (femalePortrait, FEMALE_PATH, null, true, false, string.Empty);
		LoadCastleImage ();
	}

	private void LoadCastleImage()
	{
		int currentHQLevel = CityManager.inst.mStronghold.mLevel;
		// The level is looked up as a string: HQ level 12 reads key "12". The image name is then
		// appended to the castle folder path. No image is loaded when the level has no row or an
		// empty image.
		AnniversaryStrongHoldDisplayInfo displayInfo = ConfigManager.inst.DB_AnniversaryStrongHoldDisplay.Get(currentHQLevel.ToString());
		if (displayInfo != null) {	
			string image = displayInfo.image;
			if (!string.IsNullOrEmpty (image)) {
				string imagePath = NEW_CASTLE + image;
				BuilderFactory.Instance.HandyBuild (newCastle, imagePath, null, true, false, string.Empty);
			}
		}
	}

	public override void OnBtnClicked()
	{
        List<IAPStorePackage> packages = IAPStorePackagePayload.Instance.GetAvailablePackages();
		IAPPackageGroupInfo group = null;

        // With no available packages at all, the click does nothing.
        if (packages != null && packages.Count > 0)
		{
            for (int i = 0; i < packages.Count; i++)
            {
                if (packages[i].package.id == PACKAGE_ID_TO_BE_FOUCUSED)
                {
                    group = packages[i].group;
                    break;
                }
            }

            // If the portrait package is not on sale, the store opens on its default page instead
            // of a group.
            if (group == null)
            {
                Utils.ShowIAPStore();                
            }
            else
            {
                IAPStoreDialog.Parameter para = new IAPStoreDialog.Parameter
                {
                    groupId = group.internalId.ToString()
                };
                Utils.ShowIAPStore(para);
            }			
        }
	}

	public void Show()
	{
		NGUITools.SetActive (gameObject, true);
		UpdateUI ();
	}

	/// <summary>
	/// Unlike the community page, nothing is released here; the built textures stay assigned.
	/// </summary>
	public void Hide()
	{
		NGUITools.SetActive (gameObject, false);
	}
}
