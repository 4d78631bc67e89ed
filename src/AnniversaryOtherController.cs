/*
 * Base for anniversary side pages: shared labels, a shared title text and an action button wired
 * to the subclass's OnBtnClicked.
 */
using UnityEngine;

public abstract class AnniversaryOtherController : MonoBehaviour
{
	public UILabel eventTitle;
	public UILabel eventDescription;
	public UILabel awardsTitle;
	public UILabel buttonLabel;

	public UIButton actionButton;

    /// <summary>
    /// Adding in OnEnable and removing in OnDisable keeps the click handler attached only while the
    /// object is active.
    /// </summary>
    public void OnEnable()
    {
        EventDelegate.Add(actionButton.onClick, OnBtnClicked);
    }

    public void OnDisable()
    {
       EventDelegate.Remove(actionButton.onClick, OnBtnClicked);
    }

    public abstract void OnBtnClicked();
    
    public abstract void UpdateUI();

	public virtual void UpdatePageContent()
	{
		eventTitle.text = Utils.XLAT ("help_event_intro_title");
		awardsTitle.text = Utils.XLAT("id_rewards");
	}
}
