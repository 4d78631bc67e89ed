/*
 * Shows the body of one announcement with an optional link button and a background texture.
 * FeedData copies the fields, Show activates the object and refreshes the view, and ClearData
 * blanks the fields between announcements.
 */
using UnityEngine;

/// <summary>
/// Announcement item render.
/// </summary>
public class AnnouncementItemRender : MonoBehaviour
{
	private const string IMAGE_PATH = "Texture/GUI_Textures/Recharge_NPC";

	public UILabel announcement;
	public UITexture bgImage;
	public UILabel goToButton;
	public UIScrollView scrollView;
	public UIButton buttonObj;

	private string content;
	private string buttonDes;
	private string linkUrl;

	public void FeedData(AnnouncementData data)
	{
		// A null item leaves the stored fields as they were.
		if (data != null)
		{
			content = data.content;
			buttonDes = data.buttonDes;
			linkUrl = data.linkUrl;
		}
	}
		
	public void Show()
	{
		NGUITools.SetActive(gameObject, true);
		UpdateUI();
	}

	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}

	public void OnLinkBtnClicked()
	{
		Application.OpenURL (linkUrl);
	}

	public void ClearData()
	{
		content = null;
		buttonDes = null;
		linkUrl = null;
	}
		
	/// <summary>
	/// Updates the UI.
	/// </summary>
	private void UpdateUI()
	{
		announcement.text = content;

		// Null or empty button text hides the whole button object, not just its label.
		if (string.IsNullOrEmpty (buttonDes)) 
		{
			buttonObj.gameObject.SetActive(false);
		} 
		else 
		{
			buttonObj.gameObject.SetActive(true);
			goToButton.text = buttonDes;
		}

		LoadTexture ();

		// Runs after the text changes so a newly shown announcement starts from the beginning of
		// its scroll area.
		scrollView.ResetPosition ();
	}
		
	/// <summary>
	/// Loads the texture.
	/// </summary>
	private void LoadTexture()
	{
		BuilderFactory.Instance.HandyBuild (bgImage, IMAGE_PATH, null, false, true, string.Empty);
	}
}
