// Stand-in for the NGUI interface kit: UIBasicSprite, the base of the image widgets (sprite, texture, 2D sprite).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	/// <summary>How much of a filled image shows, 0 to 1.</summary>
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
