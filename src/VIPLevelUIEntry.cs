/*
 * One clickable VIP level cell: it shows its level in two labels, uses the active state to switch
 * between the lock with small text and the large text, can be highlighted, and reports its level
 * to parentDlg when clicked.
 */
using UnityEngine;

public class VIPLevelUIEntry : MonoBehaviour {
	public UISprite lockSprite;
	public UISprite highlightBackground;
	public UILabel levelLabel;
	public UILabel bigLevelLabel;
	public GameObject largeTextContainer;
	public GameObject smallTextContainer;
	public VIPDlg parentDlg;

	private int vipLevel;

	public void SetHighlighted(bool selected)
	{
		highlightBackground.gameObject.SetActive (selected);
	}

	public void SetActiveState(bool active)
	{
		lockSprite.gameObject.SetActive (!active);
		largeTextContainer.SetActive (active);
		smallTextContainer.SetActive (!active);
	}

	public void SetLevel(int level)
	{
		vipLevel = level;
		string levelString = level.ToString ();
		// Both labels always hold the same text; SetActiveState decides which container is
		// visible.
		levelLabel.text = bigLevelLabel.text = levelString;
	}

	public void OnClick()
	{
		parentDlg.OnClickLevelEntry (vipLevel);
	}
}
