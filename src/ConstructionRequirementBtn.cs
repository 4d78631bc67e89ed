/*
 * Renders one requirement row in the construction dialog: an icon, a value label, an optional
 * name, met and unmet icons and an optional Get More button. SetDetails derives the icons, colors
 * and Get More state from a single met flag, while SetDetails2 lets the caller set each one
 * directly. Item rows also carry shop info and have/need counts set by the dialog, and the
 * dialog's item Get More handler reads them back from the row.
 */
using UnityEngine;

/// <summary>
/// This script is for a construction popup dialog when a player needs to build/upgrade a building.
/// 
/// This has the following items:
///		- Socket for texture
///		- Requirement details label
///		- Requirement name label
///		- Requirement good icon
///		- Requirement bad icon
/// </summary>
public class ConstructionRequirementBtn : MonoBehaviour
{
    public UITexture mIcon;
    public UILabel mRequirementLabel;
    public UILabel mName;
    public GameObject mGoodIcon;
    public GameObject mBadIcon;
    /// <summary>
    /// Optional; SetGetMoreActive skips it when it is unassigned.
    /// </summary>
    public GameObject mGetMoreBtn;
	public UILabel mLabel;
	public UITexture mBackIcon;

	public UILabel getMoreLabel;

    private ItemStaticInfo item;
    private ShopStaticInfo shopInfo;
    private double m_Amount;
    private double m_Needed;
    /// <summary>
    /// Last icon path built, so repeated calls with the same path keep the existing icon.
    /// </summary>
    private string iconName;

    /// <summary>
    /// When bGood is false the row turns red, and Get More shows only if showCheck is also set.
    /// </summary>
    public void SetDetails(string iconName, string reqDetails, string reqName, bool bGood, bool showCheck = false)
    {
        if (iconName != null)
        {
            if (iconName != this.iconName)
            {
                // Children are removed back to front and detached before Destroy, so the old icon
                // leaves mIcon at once even though Destroy is deferred to the end of the frame.
                for (int i = mIcon.transform.childCount - 1; i >= 0; i--)
                {
                    Transform child = mIcon.transform.GetChild(i);
                    child.parent = null;
                    Destroy(child.gameObject);
                }
                mIcon.mainTexture = null;

                // Building prefab paths are instantiated as a child and scaled so the longer side
                // is 150: a 300x200 prefab gets scale 0.5 and shows at 150x100. Other paths are
                // built into the texture.
                if (iconName.Contains("Prefab/UI/BuildingPrefab/ui_"))
                {
                    GameObject clone = GameObject.Instantiate(AssetManager.Instance.HandyLoad(iconName, null) as GameObject) as GameObject;
                    clone.transform.parent = mIcon.transform;
                    clone.transform.localPosition = Vector3.zero;

                    int width = clone.GetComponent<UIWidget>().width;
                    int height = clone.GetComponent<UIWidget>().height;
                    float scale;
                    if (width >= height)
                    {
                        scale = 150f / width;
                    }
                    else
                    {
                        scale = 150f / height;
                    }

                    clone.transform.localScale = new Vector3(scale, scale, 1f);
                }
                else
                {
                    BuilderFactory.Instance.HandyBuild(mIcon, iconName, null);
                }
                this.iconName = iconName;
            }
        }

        mRequirementLabel.text = reqDetails;

        if (reqName != null && mName != null)
        {
            mName.text = reqName;
            
            {
                // Label colors change only when both a name and a name label exist: red (232,18,0)
                // if unmet, light grey (196,196,196) if met.
                if (!bGood)
                {
                    mRequirementLabel.color = new Color(232f / 255f, 18f / 255f, 0f / 255f);
                    mName.color = new Color(232f / 255f, 18f / 255f, 0f / 255f);
                }
                else
                {
                    mRequirementLabel.color = new Color(196f / 255f, 196f / 255f, 196f / 255f);
                    mName.color = new Color(196f / 255f, 196f / 255f, 196f / 255f);
                }
            }
        }
           

        mGoodIcon.SetActive(bGood);
        mBadIcon.SetActive(!bGood);

        // Get More is hidden first, then shown only for an unmet row with showCheck set.
        SetGetMoreActive(false);

        if (!bGood)
        {
            if (showCheck)
            { 
                SetGetMoreActive(true);
            }
        }

		// The caption is set whenever showCheck is true, even on met rows where the button stays
		// hidden.
		if (showCheck && null != mLabel) 
		{
			mLabel.text = Utils.XLAT("construction_requirements_get_more");
		}
    }


	/// <summary>
	/// Sets the details2.
	/// </summary>
	/// <param name="iconName">Icon name.</param>
	/// <param name="reqDetails">Req details.</param>
	/// <param name="reqName">Req name.</param>
	/// <param name="showGood">If set to <c>true</c> show good.</param>
	/// <param name="showBad">If set to <c>true</c> show bad.</param>
	/// <param name="showGetMore">If set to <c>true</c> show get more.</param>
	/// <param name="getMoreBtnContent">Get more button content.</param>
	public void SetDetails2(string iconName, string reqDetails, string reqName, bool showGood, bool showBad, bool showGetMore, string getMoreBtnContent)
	{
		if (iconName != null)
		{
			if (iconName != this.iconName)
			{
				for (int i = mIcon.transform.childCount - 1; i >= 0; i--)
				{
					Transform child = mIcon.transform.GetChild(i);
					child.parent = null;
					Destroy(child.gameObject);
				}
				mIcon.mainTexture = null;
				
				if (iconName.Contains("Prefab/UI/BuildingPrefab/ui_"))
				{
					GameObject clone = GameObject.Instantiate(AssetManager.Instance.HandyLoad(iconName, null) as GameObject) as GameObject;
					clone.transform.parent = mIcon.transform;
					clone.transform.localPosition = Vector3.zero;
					
					int width = clone.GetComponent<UIWidget>().width;
					int height = clone.GetComponent<UIWidget>().height;
					float scale;
					if (width >= height)
					{
						scale = 150f / width;
					}
					else
					{
						scale = 150f / height;
					}
					
					clone.transform.localScale = new Vector3(scale, scale, 1f);
				}
				else
				{
					BuilderFactory.Instance.HandyBuild(mIcon, iconName, null);
				}
				this.iconName = iconName;
			}
		}
		
		mRequirementLabel.text = reqDetails;
		
		// Unlike SetDetails this never touches label colors, so a reused row keeps the colors from
		// an earlier SetDetails call.
		if (reqName != null)
		{
			if (mName != null)
				mName.text = reqName;
		}


		mGoodIcon.SetActive(showGood);
		mBadIcon.SetActive(showBad);
		
		// Each icon and the Get More button follow the caller's flags; the caption changes only
		// when Get More is shown.
		SetGetMoreActive(showGetMore);
		
		if (showGetMore && null != mLabel)
		{
			mLabel.text = getMoreBtnContent;
		}
	}


    public void SetGetMoreActive(bool bActive)
    {
        if (mGetMoreBtn != null)
        {
            mGetMoreBtn.SetActive(bActive);
        }
    }

    public void SetShopInfo(ShopStaticInfo shopInfo)
    {
        this.shopInfo = shopInfo;
    }

    public void SetItemInfo(ItemStaticInfo itemInfo)
    {
        item = itemInfo;
    }

    public ShopStaticInfo GetShopInfo()
    {
        return shopInfo;
    }

    public ItemStaticInfo GetItemInfo()
    {
        return item;
    }

    /// <summary>
    /// Stored for the dialog's GetMoreOfItemPressed, which reads them back through GetAmount and
    /// GetNeeded.
    /// </summary>
    public void SetRequirement(double amount, double needed)
    {
        m_Amount = amount;
        m_Needed = needed;
    }

    public double GetAmount()
    {
        return m_Amount;
    }

    public double GetNeeded()
    {
        return m_Needed;
    }

	public void SetLabel(string text)
	{
		mLabel.text = text;
	}

	public void SetBackImage(string path)
	{
		// Does nothing when no background texture is assigned.
		if (mBackIcon != null) 
		{
			BuilderFactory.Instance.HandyBuild(mBackIcon, path, null);
		}
	}
}
