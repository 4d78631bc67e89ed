/*
 * Lets the player choose their portrait. On creation it builds one gallery render per configured
 * hero profile. While the dialog is shown, dragging highlights renders near the panel centre, and
 * when centring finishes the centred render becomes current and the buttons are rebuilt. An
 * unlocked portrait is applied by spending a change item or by buying one with gold, and a locked
 * one is unlocked with its cost item. A once-per-second tick keeps the custom icon cooldown
 * current. Handlers are added in OnShow and removed in OnHide.
 */
using UnityEngine;
using System.Collections.Generic;
using DB;
using UI;

public class PlayerProfileChangePortraitDlg : Dialog
{
	/// <summary>
	/// The render last highlighted or centred. SetDetails and the button handlers act on its index,
	/// and it stays null until a render is picked.
	/// </summary>
	private PlayerProfilePortaitRender currentRender;
	const string IMAGE_PRE = "Texture/Hero/player_portrait_";
	const string GALLERY_RENDER_PATH = "Prefab/UI/Dialogs/PlayerProfile/GalleryRender";
	const string COST_SHOPITEM_NAME = "shopitem_player_profile_change";

	public GameObject galleryGrid;
	public UICenterOnChild uiCenterOnChild;
	public UIScrollView scrollView;
	public UIButton mUseBtn;
	public UIButton mGetAndUseBtn;
	public UILabel mUseBtnValue;
	public UILabel mGetAndUseBtnValue;
    public UILabel mLabelIconCd;
    public UIButton mButtonUploadIcon;
    public UIButton mButtonResetCustomIcon;

	public UIButton mButtonUnlockPortrait;
	public UITexture mTextureUnlockPortraitProps;
	public UILabel mLabelUnlockPortraitProps;

	void Update()
	{
		// Each render within 300 local units horizontally of the panel centre is highlighted and
		// made current, and the rest are set to normal. When several renders are in range, the
		// last one in list order ends up current.
		if (scrollView.isDragging)
		{
			foreach (PlayerProfilePortaitRender render in renders)
			{
				Transform scrollTransform = scrollView.panel.cachedTransform;
				Vector3[] panelwcorner = scrollView.panel.worldCorners;
				Vector3 panelCenter = (panelwcorner[2] + panelwcorner[0]) * 0.5f;
				Vector3 pickedLocal = scrollTransform.InverseTransformPoint(render.transform.position);
				Vector3 panelCenterVec3Local = scrollTransform.InverseTransformPoint(panelCenter);
				if (Mathf.Abs((pickedLocal - panelCenterVec3Local).x) < 300)
				{
					if (currentRender == null || currentRender.index != render.index)
					{
						render.HighLight();
						currentRender = render;
					}	
				}
				else
				{
					render.Normal();
				}
			}			
		}
	}

	public override void OnCreate(UIControler.UIParameter param)
	{
		// Renders are built once per creation, not on every show.
		InitImage();
	}

	public override void OnOpen(UIControler.UIParameter param)
	{

	}

	public override void OnHide(UIControler.UIParameter param)
	{
		base.OnHide(param);
		uiCenterOnChild.onFinished -= Refresh;
		scrollView.onDragStarted -= OnScrollViewDragStarted;

        if (Oscillator.IsAvailable)
        {
            Oscillator.Instance.secondEvent -= SecondTick;
        }
	}
	public override void OnShow(UIControler.UIParameter param)
	{
		base.OnShow(param);

        // The label colour is saved before SetDetails can turn it red, so it can be restored once
        // enough cost items are held.
        mUnlockButtonTextColor = mLabelUnlockPortraitProps.color;

		// Called with no argument, this marks every new hero profile as seen when the dialog
		// opens.
		HeroProfileUtils.SetProfileNewStatus();

		uiCenterOnChild.onFinished += Refresh;
		scrollView.onDragStarted += OnScrollViewDragStarted;
        UpdateUI();

        Oscillator.Instance.secondEvent += SecondTick;
	}

    protected void SecondTick(int delta)
    {
        UpdateUploadIconCd();
    }

    protected void UpdateUploadIconCd()
    {
        // Remaining cooldown in the units of the server timestamp. Example: IconCd 1000 and server
        // time 940 leave 60, which is shown as a countdown with upload disabled; zero or less
        // hides the label and enables upload.
        long cd = PlayerData.inst.userData.IconCd - NetServerTime.inst.ServerTimestamp;
        if (cd > 0)
        {
            mLabelIconCd.gameObject.SetActive(true);
            mLabelIconCd.text = Utils.FormatTime((int)cd, false, false);
            mButtonUploadIcon.isEnabled = false;
        }
        else
        {
            mLabelIconCd.gameObject.SetActive(false);
            mButtonUploadIcon.isEnabled = true;
        }

        // The reset button is shown only while a custom icon string is set.
        mButtonResetCustomIcon.gameObject.SetActive(!string.IsNullOrEmpty(PlayerData.inst.userData.Icon));
    }

	void ResetPosition()
	{
		if(galleryGrid)
		{
			var ui = galleryGrid.GetComponent<UIGrid>();
			// The grid is laid out before the scroll view resets, so the scroll bounds match the
			// new children.
			if(ui) { ui.repositionNow = true; ui.Reposition();}
		}
		if(scrollView) { scrollView.ResetPosition(); }
	}

	public void OnBackBtnClick()
	{
		UIManager.inst.BackToPreDlg();
	}

	public void OnChangePortraitClick()
	{

	}

	private void OnScrollViewDragStarted()
	{
		// Both buttons stay disabled during a drag until Refresh runs after centring and
		// SetDetails enables them again.
		mUseBtn.isEnabled = false;
		mGetAndUseBtn.isEnabled = false;
	}

	List<PlayerProfilePortaitRender> renders;
	void InitImage()
	{
		var hpinfoList = ConfigManager.inst.DB_HeroProfile.GetHeroProfileInfoList();
		if (hpinfoList != null)
		{
			renders = new List<PlayerProfilePortaitRender>(hpinfoList.Count);
			GameObject renderPrefab = AssetManager.Instance.HandyLoad(GALLERY_RENDER_PATH, null) as GameObject;
			
			for (int i = 0; i < hpinfoList.Count; i++)
			{
				GameObject go = galleryGrid.AddChild(renderPrefab);
				// Each render is named and indexed by the profile's image index, which later feeds
				// config lookups and the portrait requests.
				go.name = hpinfoList[i].imageIndex.ToString();
				
				var render = go.GetComponent<PlayerProfilePortaitRender>();
				render.index = hpinfoList[i].imageIndex;
				render.Init();
				renders.Add(render);
			}
			ResetPosition();
		}
	}

	void UpdateUI()
	{
		SetDetails();
        UpdateUploadIconCd();
	}

	/// <summary>
	/// Rebuilds the action buttons for the current render, starting with all three hidden. An
	/// unlocked portrait gets the use button when a change item is held, or else the buy-and-use
	/// button with the gold price. A locked portrait gets the unlock button with its cost.
	/// </summary>
	public void SetDetails()
	{
		NGUITools.SetActive(mUseBtn.gameObject, false);
		NGUITools.SetActive(mGetAndUseBtn.gameObject, false);
		NGUITools.SetActive(mButtonUnlockPortrait.gameObject, false);

		// With no current render, index -1 is checked.
		if (HeroProfileUtils.IsUnlockedHeroPortrait(currentRender ? currentRender.index : -1))
		{		
			mUseBtn.isEnabled = false;
			mGetAndUseBtn.isEnabled = false;
			_itemsAvailable = ItemBag.Instance.GetItemCountByShopID(COST_SHOPITEM_NAME);
			int costPrice = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);

			if (_itemsAvailable > 0)
			{
				mUseBtn.gameObject.SetActive(true);
				mGetAndUseBtn.gameObject.SetActive(false);
			
				mUseBtnValue.text = "1";
				mUseBtn.isEnabled = true;
			}
			else
			{
				mUseBtn.gameObject.SetActive(false);
				mGetAndUseBtn.gameObject.SetActive(true);
			
				mGetAndUseBtnValue.text = Utils.FormatThousands(costPrice.ToString());
				mGetAndUseBtn.isEnabled = true;
			}
			// Both buttons are disabled when nothing is selected or when the selection is already
			// the player's portrait.
			if (currentRender == null || PlayerData.inst.userData.portrait == currentRender.index)
			{
				mUseBtn.isEnabled = false;
				mGetAndUseBtn.isEnabled = false;
			}
		}
		else
		{
			NGUITools.SetActive(mButtonUnlockPortrait.gameObject, true);

			var heroProfileInfo = ConfigManager.inst.DB_HeroProfile.GetByImageIndex(currentRender ? currentRender.index : -1);
			if (heroProfileInfo != null)
			{
				mLabelUnlockPortraitProps.text = heroProfileInfo.costValue.ToString();
                // The cost amount turns red when fewer cost items are held than the profile needs;
                // otherwise it gets the colour saved in OnShow.
                if (ItemBag.Instance.GetItemCount(heroProfileInfo.costId) >= heroProfileInfo.costValue)
                {
                    mLabelUnlockPortraitProps.color = mUnlockButtonTextColor;
                }
                else
                {
                    mLabelUnlockPortraitProps.color = Color.red;
                }
				var costInfo = ConfigManager.inst.DB_Items.GetItem(heroProfileInfo.costId);
				if (costInfo != null)
				{
					BuilderFactory.Instance.HandyBuild(mTextureUnlockPortraitProps, costInfo.ImagePath, null, true, true);
				}
			}
		}
	}

	/// <summary>
	/// Runs when centring finishes: the centred render becomes current and is highlighted, every
	/// other render is set to normal, and the buttons are rebuilt.
	/// </summary>
	private void Refresh()
	{
		if (uiCenterOnChild.centeredObject != null)
		{
			var render = uiCenterOnChild.centeredObject.GetComponent<PlayerProfilePortaitRender>();
			render.HighLight();
			currentRender = render;

			foreach (PlayerProfilePortaitRender item in renders)
			{
				if( item.index != render.index)
					item.Normal();
			}
			UpdateUI();
		}
	}

	public void OnUseBtnPressed()
	{
		// The shop entry supplies the change item's internal id. One such item is used, with the
		// city id and the selected portrait as extra data.
		var itemId = ConfigManager.inst.DB_Shop.GetShopData(COST_SHOPITEM_NAME).Item_InternalId;
		
		var extraParameters = Utils.Hash(
			"city_id", CityManager.inst.GetCityID(),
			"portrait", currentRender.index);
		
		// The callback returns to the previous dialog whatever ret reports.
		ItemBag.Instance.UseItem(itemId, 1, extraParameters, (bool ret, object data) => {
			OnBackBtnClick();
        });
	}

	public void OnGetAndUseBtnPressed()
	{
		GoldConsumePopup.Parameter dlgparam = new GoldConsumePopup.Parameter ();
		dlgparam.goldNum = ItemBag.Instance.GetShopItemPrice(COST_SHOPITEM_NAME);
		dlgparam.description = Utils.XLAT("player_profile_portrait_change_confirm");
		// The portrait index is read when the player confirms, not when the popup opens.
		dlgparam.confirmButtonClickEvent = delegate {
			var extraParameters = Utils.Hash(
				"city_id", CityManager.inst.GetCityID(),
				"portrait", currentRender.index);
			
			ItemBag.Instance.BuyAndUseShopItem(COST_SHOPITEM_NAME, extraParameters, (bool ret, object data) => {
				OnBackBtnClick();
			});
		};
		UIManager.inst.OpenPopup ("GoldConsumePopup", dlgparam);
	}

	public void OnUnlockPortraitBtnPressed()
	{
		if (currentRender != null)
		{
			var heroProfileInfo = ConfigManager.inst.DB_HeroProfile.GetByImageIndex(currentRender.index);
			if (heroProfileInfo != null)
			{
				var itemQuantity = ItemBag.Instance.GetItemCount(heroProfileInfo.costId);
				// With enough cost items, the player confirms before UnlockHeroPortrait runs.
				// Otherwise a popup shows the item and the amount needed, and no request is sent.
				if (itemQuantity >= heroProfileInfo.costValue)
				{
                    var titleConfirm = Utils.XLAT("id_uppercase_okay");
                    var title = Utils.XLAT("player_profile_uppercase_unlock_portraits");
                    var content = Utils.XLAT("player_profile_unlock_portraits_confirm_description");
                    UIManager.inst.OpenPopup("Marksman/CommonConfirmPopup", new CommonConfirmPopup.Parameter()
					{
                        title = title,
						content = content, 
                        confirmButtonText = titleConfirm,
						onOkayCallback = UnlockHeroPortrait
					});								
				}
				else
				{
					ItemStaticInfo itemInfo = ConfigManager.inst.DB_Items.GetItem(heroProfileInfo.costId);
					if (itemInfo != null)
					{	
						UIManager.inst.OpenPopup("UseItemCannotGoldPopup", new UseItemCannotGoldPopup.Parameter()
						{
							itemStaticInfo = itemInfo,
							btnText = Utils.XLAT("id_uppercase_get_more"),
							needvalue = heroProfileInfo.costValue,
							contentText = itemInfo.LocDescription,
							titleText = itemInfo.LocName
						});	
					}
				}
			}
		}
	}

    public void OnUploadCustomIconClicked()
    {
        UIManager.inst.OpenPopup("UpLoadCustomIconPopup", null);
    }

    public void OnResetCustomIconClicked()
    {
        string title = I2.Loc.ScriptLocalization.Get("player_profile_avatar_use_default_confirm_title", true);
        string content = I2.Loc.ScriptLocalization.Get("player_profile_avatar_use_default_confirm_description", true);
        MessageBoxWith2Buttons.Parameter msgboxParm = new MessageBoxWith2Buttons.Parameter();
        msgboxParm.title = title;
        msgboxParm.content = content;
        msgboxParm.yes = I2.Loc.ScriptLocalization.Get("id_uppercase_yes", true);
        msgboxParm.no = I2.Loc.ScriptLocalization.Get("id_uppercase_no", true);
        msgboxParm.yesCallback = OnConfirmResetCustomIcon;
        msgboxParm.noCallback = null;
        UIManager.inst.OpenPopup("MessageBoxWith2Buttons", msgboxParm);
    }

    protected void OnConfirmResetCustomIcon()
    {
        // Sends the reset request with no payload. On success only the reset button is hidden, and
        // the per-second tick also re-evaluates it from userData.
        RequestManager.inst.SendRequest("Player:resetIcon", null, OnResetCustomIconResult);
    }

    protected void OnResetCustomIconResult(bool result, object data)
    {
        if (result)
        {
            mButtonResetCustomIcon.gameObject.SetActive(false);
        }
    }

	protected void UnlockHeroPortrait()
	{
		if (currentRender != null)
		{
			// On success, Refresh runs SetDetails again so the buttons reflect the new lock state.
			HeroProfileUtils.UnlockHeroProfile(currentRender.index, (bool ret, object data) => {
                if (ret)
                {
					Refresh();
				}
            });			
		}
	}

    private Color mUnlockButtonTextColor;
	private int _itemsAvailable;
}
