/*
 * Shows a category tab's count badge: hidden below one, capped at "99+" above ninety-nine.
 */
using UnityEngine;

public class MailTabEntry : MonoBehaviour
{
	public MailCategory type;
	public UILabel countLabel;

	public void UpdateUI(int count)
	{
		if (count < 1)
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
            // A count of 150 shows "99+", and 42 shows "42".
            countLabel.text = count > 99 ? "99+" : count.ToString();
		}
	}
}
