/*
 * Tints a month card tier marker: the active state gives the background a semi-transparent tint
 * (alpha 125/255), and the inactive one a fainter gray (alpha 55/255).
 */
using UnityEngine;

public class MonthCardItem : MonoBehaviour
{
	public UISprite bg;
	public UILabel num;

	public void SetActiveState(bool sts)
	{
		if(sts)
		{
			bg.color = new Color(211.0f/255,1.0f*114/255,1.0f/255,125/255.0f);
			num.color = new Color(211.0f/255,1.0f*114/255,1.0f/255);
		}
		else
		{
            bg.color = new Color(205.0f / 255, 205.0f / 255, 205.0f / 255, 55.0f / 255);
            num.color = new Color(205.0f / 255, 205.0f / 255, 205.0f / 255);
		}
	}
	
}
