/*
 * Shows an equipment tooltip beside a tapped sprite. The arrow and side are picked from which half
 * of the screen the sprite is on.
 */
using UnityEngine;


public class ReportItemTooltip : MonoBehaviour
{
	/// <summary>
	/// Sprite used when the equipment has no asset file name.
	/// </summary>
	private const string defaultItem = "helmet";

	[SerializeField] public UISprite icon;
	[SerializeField] public UILabel itemLevel;
	[SerializeField] public UILabel description;

	[SerializeField] public UILabel nameBasic;
	[SerializeField] public UILabel nameCommon;
	[SerializeField] public UILabel nameUncommon;
	[SerializeField] public UILabel nameRare;
	[SerializeField] public UILabel nameEpic;
	[SerializeField] public UILabel nameLegendary;

	[SerializeField] public UISprite leftSideArrow;
	[SerializeField] public UISprite rightSideArrow;

	private bool _initialized = false;

	public void Init()
	{
		if(!_initialized)
		{
			_initialized = true;
		}
	}

	/// <summary>
	/// The level label is always "1". To place the tooltip, it is briefly parented to resItem so
	/// localPosition is measured from that sprite. It is then put back under its old parent, and
	/// Unity's parent setter keeps the world position it just got.
	/// </summary>
	public void Show(Hero_EquipmentData item, UISprite resItem)
	{
		ClearData();
		icon.spriteName = !string.IsNullOrEmpty(item.Asset_Filename) ? item.Asset_Filename : defaultItem;
		itemLevel.text = 1.ToString();
		
		description.text = I2.Loc.ScriptLocalization.Get(item.LOC_Description_ID,true);

		

		var parent = this.gameObject.transform.parent;
		var sideArrowWidth = leftSideArrow.width;
		Camera uiCam = NGUITools.FindCameraForLayer(resItem.gameObject.layer);
		// Without a UI camera the world position is compared against the screen width as is.
		Vector3 resTrans = uiCam != null ? uiCam.WorldToScreenPoint(resItem.transform.position) : resItem.transform.position;
		this.gameObject.transform.parent = resItem.gameObject.transform;
		// Example: on a 1080-wide screen a sprite at screen x 300 is in the left half. The left
		// arrow shows, and the tooltip moves right by half the sprite width plus half the arrow
		// width. Otherwise it sits half an arrow width to the left.
		if (resTrans.x < Screen.width / 2)
		{
			rightSideArrow.gameObject.SetActive(false);
			leftSideArrow.gameObject.SetActive(true);
			this.gameObject.transform.localPosition = new Vector3(resItem.width / 2 + sideArrowWidth / 2, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);              
		}
		else
		{
			rightSideArrow.gameObject.SetActive(true);
			leftSideArrow.gameObject.SetActive(false);
			this.gameObject.transform.localPosition = new Vector3(0 - sideArrowWidth / 2, this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
		}
		this.gameObject.transform.parent = parent;
		this.gameObject.SetActive(true);


	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	private void ClearData()
	{

	}
}
